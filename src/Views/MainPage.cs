/*
 * The root page: a menu sits in Master, and Detail is replaced by a fresh NavigationPage for each
 * menu choice or started game.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using JalneVia.Manager;
using JalneVia.Models;
using JalneVia.Views.Cards;
using JalneVia.Views.GameSelector;
using Xamarin.Forms;

namespace JalneVia.Views
{
    public class MainPage : MasterDetailPage
    {
        public MainPage()
        {
            // Its result is discarded; the call runs before the menu and start page are built.
            TranslationManager.GetCurrentLanguage();

            Master = new MenuPage();
            Detail = new NavigationPage(new Init.View());
        }

        public Task NavigateFromMenu(MenuItemType id)
        {
            switch (id)
            {
                case MenuItemType.Token:
                    Detail = new NavigationPage(new Token());
                    break;
                case MenuItemType.Game_Selector:
                    Detail = new NavigationPage(new GameSelectorView());
                    break;
                default:
                    Detail = new NavigationPage(new Init.View());
                    break;
            }

            IsPresented = false;

            return Task.CompletedTask;
        }

        public async void PlayGame(List<int> games)
        {
            UserManager.SetPlaying(true);

            var loading = new Loading();
            await Navigation.PushModalAsync(loading);

            // A 0 among the games sets CardsView's second argument: [0, 3] passes true, and [3]
            // passes false.
            Detail = new NavigationPage(new CardsView(games, games.Contains(0)));

            // The loading page covers the swap and is closed only after the new Detail is set.
            loading.Close();
        }
    }
}
