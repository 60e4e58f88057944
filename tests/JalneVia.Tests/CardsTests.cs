using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using JalneVia.Entities;
using JalneVia.Enums;
using JalneVia.Manager;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace JalneVia.Tests
{
    public class CardsTests : AppTest
    {
        [Fact]
        public void AUserWithGamesChecksThemAndOnlyTheOthersAreLocked()
        {
            // The code gives game 3 (CardGame.Truth), so only box 3 is drawn, unchecked, while the
            // games the user lacks stay dimmed.
            var screen = StartLogged("selector@test", "ALRELIN-TRUTH");
            Assert.StartsWith("== GameSelector.GameSelectorView ==", screen);
            Assert.Contains("checkbox 3 [ ]", screen);
            Assert.DoesNotContain("checkbox 0", screen);
            // The newline right after the closing quote proves that this label carries neither a
            // #name nor the (dim) mark.
            Assert.Contains("label \"Alrelin Truth\"\n", screen);
            Assert.Contains("label \"Alrelin Erotic\" (dim)", screen);
            Assert.DoesNotContain("label \"Alrelin Truth\" (dim)", screen);
            Assert.Contains("checkbox 3 [x]", Do("tap Alrelin Truth"));
            Assert.StartsWith("== Shop ==", Do("tap UNLOCK"));
        }

        [Fact]
        public void TheTrialDeckIsPlayedCardByCardToItsEnd()
        {
            Start();
            // A device without an account gets the trial deck of three cards. The counter shows 2
            // left while the first card is up, then 1, and a tap on the third card ends the deck.
            var screen = Do("tap Play without an account", "tap Trial", "tap Play");
            Assert.StartsWith("== Cards.CardsView ==", screen);
            Assert.Contains("label \"2\" #cardnumberleft", screen);
            // Game, type and text are adjacent labels in the tree, so one Contains checks all
            // three in order.
            Assert.Contains("label \"#Alrelin Game\" #game\nlabel \"Action\"\nlabel \"Drink one sip with the player on your left.\"", screen);
            AssertCups(1, screen);
            screen = Do("tap game");
            Assert.Contains("label \"1\" #cardnumberleft", screen);
            AssertCups(2, screen);
            screen = Do("tap game");
            Assert.Contains("label \"Truth\"\nlabel \"What is your worst habit?\\n\\nAnswer or drink.\"", screen);
            AssertCups(3, screen);
            // Tapping past the last card returns to the selector and opens the deck-over alert.
            screen = Do("tap game");
            Assert.StartsWith("== GameSelector.GameSelectorView ==", screen);
            Assert.Contains("alert \"No more cards\": The deck is over. Choose another game! [Yes]", screen);
        }

        // The card's colour image, and as many cups not dimmed as its colour (green 1 to black 4)
        static void AssertCups(int color, string screen)
        {
            Assert.Contains($"image \"color_{color}\" #colorImage\n", screen);
            // The first color cups are shown plain and the rest dimmed. For example, color 2
            // expects #Copa1 and #Copa2 plain, and #Copa3 and #Copa4 followed by (dim).
            for (int cup = 1; cup <= 4; cup++)
                Assert.Contains($" #Copa{cup}" + (cup <= color ? "\n" : " (dim)\n"), screen);
        }

        [Fact]
        public void TheTrialDeckComesInTheDevicesSpanishThenInTheLanguageChosen()
        {
            // a device in Spanish outside Spain
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("es-MX");
            try
            {
                // Under the es-MX culture, the buttons and the trial card are in Spanish.
                Start();
                Assert.Contains("Bebe un trago con quien esté a tu izquierda.", Do("tap Jugar sin cuenta", "tap Prueba", "tap Jugar"));
                // The English deck that follows shows that picker item 1 chose English over the
                // device's culture.
                Do("menu", "pick changeLanguage 1");
                Assert.Contains("Drink one sip with the player on your left.", Do("tap Play without an account", "tap Trial", "tap Play"));
            }
            finally
            {
                // The culture is reset so that later tests, which run one at a time, do not start
                // in Spanish.
                CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = null;
            }
        }

        [Fact]
        public void TheLoadingPageStopsTurningItsImageWhenClosed()
        {
            Start();
            Image image = null;
            Session.Ui.Invoke(() =>
            {
                var loading = new Views.Loading();
                // The image is the first child of the content's second layout, so this index path
                // breaks if the Loading page's layout changes.
                image = (Image)((StackLayout)((StackLayout)loading.Content).Children[1]).Children[0];
                loading.Close();
            });
            // A Rotation still at 0 after 2.5 s shows that no turn ran after Close.
            Thread.Sleep(2500);
            Assert.Equal(0, image.Rotation);
        }

        [Fact]
        public void BackAsksBeforeLeavingTheGame()
        {
            Start();
            var screen = Do("tap Play without an account", "tap Trial", "tap Play", "back");
            // Back on the card page only asks first: No keeps the deck on screen, and Yes returns
            // to the selector.
            Assert.Contains("alert \"End game\": Do you want to leave this game? [Yes] [No]", screen);
            Assert.StartsWith("== Cards.CardsView ==", Do("answer No"));
            Do("back");
            Assert.StartsWith("== GameSelector.GameSelectorView ==", Do("answer Yes"));
        }

        [Fact]
        public void ChosenGamesAreDealtInTheLanguageChosenEvenAfterACachedDeck()
        {
            // The party code includes game 4, whose English first card leaves 1 more.
            StartLogged("party@test", "ALRELIN-PARTY");
            var screen = Do("tap Never in my life", "tap Play");
            Assert.Contains("label \"1\" #cardnumberleft", screen);
            Assert.Contains("label \"#Never in my life\" #game", screen);
            Assert.Contains("Never have I ever", screen);

            // Item 0 switches to Spanish (the next screens read Yo nunca and Jugar). The wait
            // covers Init's animation, after which the selector is back.
            Do("menu", "pick changeLanguage 0", InitAnimation);
            screen = Do("tap Yo nunca", "tap Jugar");
            Assert.Contains("label \"#Yo nunca\" #game", screen);
            // The last label is the card text, and it must be Spanish even though an English deck
            // was dealt and cached just before.
            Assert.Contains("Yo nunca", screen.Split('\n').Last(l => l.StartsWith("label")));
        }

        [Fact]
        public void CardsComeFromTheCacheForSevenDaysFilteredByTheChosenGames()
        {
            // With no session, the server's full deck is filtered to games 4 and 5, giving 6 US
            // cards, and the deck is stored under cache_getcards.
            var cards = ApiManager.GetCards("cache@test", new[] { 4, 5 }.ToList(), (int)Language.US).Cards;
            Assert.Equal(6, cards.Count);
            Assert.All(cards, c => Assert.Contains((int)c.CardGame, new[] { 4, 5 }));

            // the cached deck, here without game 1, is dealt instead of the server's
            var cache = JsonConvert.DeserializeObject<CacheItem>(Preferences.Get("cache_getcards", ""));
            var deck = JsonConvert.DeserializeObject<GetCardsResponse>(cache.Data);
            deck.Cards.RemoveAll(c => (int)c.CardGame == 1);
            cache.Data = JsonConvert.SerializeObject(deck);
            Preferences.Set("cache_getcards", JsonConvert.SerializeObject(cache));
            // The rewritten cache has no game-1 cards, and asking for game 1 gives none, which
            // proves that the cached deck was used rather than the server's.
            Assert.Empty(ApiManager.GetCards("cache@test", new[] { 1 }.ToList(), (int)Language.US).Cards);

            // A deck dated seven days back counts as stale, so the server is asked again and its 2
            // game-1 cards return.
            cache.CreationDate = DateTime.Now.AddDays(-7);
            Preferences.Set("cache_getcards", JsonConvert.SerializeObject(cache));
            Assert.Equal(2, ApiManager.GetCards("cache@test", new[] { 1 }.ToList(), (int)Language.US).Cards.Count);
        }
    }
}
