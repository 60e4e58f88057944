/*
 * Runs a card game page that fetches one deck of cards from the API and shows them one at a time.
 * The constructor loads the trial deck or the deck for the selected games, using the ExternalID
 * and Language values kept in the application properties. It then queues the cards in order and
 * shows the first. Each tap on CardContent swaps in the next card. When the queue runs out, or the
 * user confirms leaving with the back button, playing is switched off and the menu goes back to
 * the game selector.
 */
using JalneVia.Entities;
using JalneVia.Enums;
using JalneVia.Manager;
using JalneVia.Models;
using JalneVia.ViewModels.Card;
using JalneVia.ViewModels.Cards;
using JalneVia.Views.Card;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalneVia.Views.Cards
{
    using Card = JalneVia.Entities.Card;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CardsView : ContentPage
    {
        private CardsViewModel _viewModel;
        /// <summary>
        /// Filled only after a successful load, and it is shared by every AddCard call, so each
        /// card is dequeued exactly once.
        /// </summary>
        private Queue<Card> _CardQueue;
        /// <summary>
        /// Kept so the next AddCard call can remove it from CardContent before it adds the
        /// following card.
        /// </summary>
        private CardView _CurrentCard;

        private MainPage RootPage => Application.Current.MainPage as MainPage;

        public CardsView(List<int> selectedGames, bool isTrial)
        {
            InitializeComponent();
            GetCardsResponse response;
            if (isTrial)
            {
                response = ApiManager.GetTrialCards(Application.Current.Properties["ExternalID"].ToString(), (int)Application.Current.Properties["Language"]);
            } else
            {
                response = ApiManager.GetCards(Application.Current.Properties["ExternalID"].ToString(), selectedGames, (int)Application.Current.Properties["Language"]);
            }
           
            // A missing response or any non-success status shows the generic error and returns
            // early, so no tap listener is attached and no card is shown.
            if (response == null || response != null && response.TransactionStatus != TransactionStatusType.Success)
            {
                DisplayAlert(TranslationManager.Instance.GetTranslation("error_common_title"), TranslationManager.Instance.GetTranslation("error_common_text"), "Ok");
                return;
            }

            _CardQueue = SetCardsQueue(response.Cards);
            InitializeNextCardListener();
            AddCard();
        }

        private void InitializeNextCardListener()
        {
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (sender, e) =>
            {
                AddCard();
            };
            
            CardContent.GestureRecognizers.Add(tapGestureRecognizer);
        }

        /// <summary>
        /// Returning true blocks the default back navigation. Leaving happens only if the user
        /// answers yes in the dialog, which runs on the main thread.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert(TranslationManager.Instance.GetTranslation("endGame"),
                TranslationManager.Instance.GetTranslation("endGame_info"),
                TranslationManager.Instance.GetTranslation("yes"), TranslationManager.Instance.GetTranslation("no")))
                {

                    UserManager.SetPlaying(false);
                    await RootPage.NavigateFromMenu(MenuItemType.Game_Selector);
                }
            });
            return true;
        }

        /// <summary>
        /// Keeps the API's order, so list[0] is the first card shown.
        /// </summary>
        private Queue<Card> SetCardsQueue(List<Card> list)
        {
            var queue = new Queue<Card>();
            foreach(var card in list)
            {
                queue.Enqueue(card);
            }

            return queue;
        }


        private void AddCard()
        {
            if(_CurrentCard != null)
            {
                CardContent.Children.Remove(_CurrentCard);
            }
            
            if (_CardQueue.Any())
            {
                var card = _CardQueue.Dequeue();
                // The counter is set after dequeuing, so it shows the cards still waiting. With 5
                // cards, the first card displays 4.
                cardnumberleft.Text = _CardQueue.Count().ToString();
                _CurrentCard = new CardView(new CardViewModel()
                {
                    Color = card.Color,
                    Title = TranslationManager.Instance.GetTranslation("card_type_" + ((int)card.CardType).ToString()),
                    Text = card.Text,
                    Game = card.CardGame,
                });

                CardContent.Children.Add(_CurrentCard);
            }
            else
            {
                // The alert is not awaited, so ending play and navigating start right away.
                DisplayAlert(TranslationManager.Instance.GetTranslation("endGame_alert"), 
                    TranslationManager.Instance.GetTranslation("endGame_alert_info"), 
                    TranslationManager.Instance.GetTranslation("yes"));
                UserManager.SetPlaying(false);
                RootPage.NavigateFromMenu(MenuItemType.Game_Selector);
            }

        }
    }
}
