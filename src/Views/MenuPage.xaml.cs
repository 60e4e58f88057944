/*
 * Menu page for a Xamarin.Forms app whose click handlers log out, open the help and shop pages as
 * modals, hand menu choices to the app's root MainPage, or switch the app language. Navigation to
 * menu items goes through RootPage, which is read fresh from Application.Current on every use. A
 * language change calls TranslationManager first and then replaces the whole MainPage.
 */
using JalneVia.Enums;
using JalneVia.Manager;
using JalneVia.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalneVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [DesignTimeVisible(false)]
    public partial class MenuPage : ContentPage
    {
        List<HomeMenuItem> menuItems;

        /// <summary>
        /// Evaluated on each access, so after onChangeLanguage installs a new MainPage, later
        /// handlers reach the new instance.
        /// </summary>
        MainPage RootPage => Application.Current.MainPage as MainPage;

        public MenuPage()
        {
            InitializeComponent();
        }

        #region Events

        void OnLogoutClick(object sender, EventArgs e)
        {
            // Logout runs before the root page is sent to the Init item.
            UserManager.Logout();
            RootPage.NavigateFromMenu(MenuItemType.Init);
        }

        void onHelpClicked(object sender, EventArgs e)
        {
            var helpPage = new Help();

            // Not awaited, so the handler returns before the modal has finished appearing.
            Navigation.PushModalAsync(helpPage);
        }


        void onTokenClicked(object sender, EventArgs e)
        {
            RootPage.NavigateFromMenu(MenuItemType.Token);
        }

        void onStoreClicked(object sender, EventArgs e)
        {
            RootPage.Navigation.PushModalAsync(new Shop());
        }

        void onPlayClicked(object sender, EventArgs e)
        {
            RootPage.NavigateFromMenu(MenuItemType.Game_Selector);
        }

        void onChangeLanguage(object sender, EventArgs e)
        {

            // The language is chosen from the picker's displayed text, so each case label must
            // match an item string exactly.
            var selectedItem = changeLanguage.Items[changeLanguage.SelectedIndex];
            Language language = Language.US; //default
            CultureInfo culture = new CultureInfo("en");

            // Text that matches no case falls back to English, the same as the initial values.
            switch (selectedItem)
            {
                case "Español":
                    language = Language.ES;
                    culture = new CultureInfo("es");
                    break;
                case "English":
                    language = Language.US;
                    culture = new CultureInfo("en");
                    break;
                case "Deutsche":
                    language = Language.DE;
                    culture = new CultureInfo("de");
                    break;
                case "Italiano":
                    language = Language.IT;
                    culture = new CultureInfo("it");
                    break;
                case "Français":
                    language = Language.FR;
                    culture = new CultureInfo("fr");
                    break;
                default:
                    language = Language.US;
                    culture = new CultureInfo("en");
                    break;
            }

            TranslationManager.ChangeLanguage(language, culture);
            // The new MainPage is created only after TranslationManager has switched, so pages
            // built from here on follow the new language.
            App.Current.MainPage = new MainPage();
        }

        #endregion
    }
}
