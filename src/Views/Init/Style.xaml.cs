/*
 * Code-behind for a XAML resource dictionary whose entries are compiled at build time and loaded
 * when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalneVia.Views.Init
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Style : ResourceDictionary
    {
        #region Constructors and Destructors

        public Style()
        {
            // Loads the entries declared in the XAML markup; without this call none of them are
            // added.
            InitializeComponent();
        }

        #endregion
    }
}
