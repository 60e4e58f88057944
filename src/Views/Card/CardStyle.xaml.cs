/*
 * Backs a resource dictionary defined in XAML that is compiled at build time; its constructor
 * loads the XAML entries.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalneVia.Views.Card
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CardStyle : ResourceDictionary
    {

        public CardStyle()
        {
            // Without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
