/*
 * Spins the loading image in a loop from a background task until Close sets a flag and pops this
 * modal page.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace JalneVia.Views
{
    [Preserve(AllMembers = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Loading : ContentPage
    {
        bool _closed;

        public Loading()
        {
            InitializeComponent();
            Task.Run(() => { return RotateElement(loadingImage); });
        }

        async Task RotateElement(VisualElement element)
        {
            while (!_closed)
            {
                await element.RotateTo(360.0, 2000, Easing.Linear);
                // Resets instantly to 0 so the next 360-degree turn moves again; the element would
                // otherwise already be at 360.
                await element.RotateTo(0, 0);
            }
        }

        public void Close(){
            _closed = true;
            Navigation.PopModalAsync();
        }
    }
}
