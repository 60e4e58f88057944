/*
 * Code-behind whose close handler pops the top modal page, which is this page only if it was
 * pushed modally.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalneVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Help : ContentPage
    {
        public Help()
        {
            InitializeComponent();
        }

        async void OnCloseClicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
    }
}
