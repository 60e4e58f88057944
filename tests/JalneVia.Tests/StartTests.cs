/*
 * Covers the app's first screens: the Init view's texts and one-time welcome alert, and anonymous
 * play into the game selector. It also covers the help page, language choice, logout and the
 * website link. Each test starts the app, drives it with text commands and asserts on the screen
 * text. Restart shows what carries over between launches, such as the welcome alert already seen
 * and the chosen language. Preferences is read directly to check the stored external ID after
 * logout.
 */
using System.Linq;
using JalneVia.Views.Init;
using Xamarin.Essentials;
using Xunit;

namespace JalneVia.Tests
{
    public class StartTests : AppTest
    {
        [Fact]
        public void InitShowsItsTextsAndTheWelcomeAlertOnTheFirstOpenOnly()
        {
            // Starting with firstOpen: true shows the welcome alert. The Restart below checks that
            // it appears only on that first open.
            Start(firstOpen: true);
            var screen = Do(InitAnimation);
            Assert.StartsWith("== Init.View ==", screen);
            Assert.Contains("label \"The drinking card game\"", screen);
            Assert.Contains("label \"Sign in with Google\"", screen);
            Assert.Contains("alert \"Alrelin Game\": Drink responsibly. For adults only. [Ok]", screen);
            Do("answer Ok");

            Restart();
            Assert.DoesNotContain("alert", Do(InitAnimation));
        }

        [Fact]
        public void AnonymousPlayGoesToTheSelectorWithTheTrialAndTheLockedGames()
        {
            Start();
            var screen = Do("tap Play without an account");
            Assert.StartsWith("== GameSelector.GameSelectorView ==", screen);
            Assert.Contains("checkbox 0 [ ]", screen);
            Assert.Contains("button [UNLOCK]", screen);
            Assert.Contains("label \"Alrelin Erotic\" (dim)", screen);
            // Only one line starts with checkbox, so anonymous play offers a single selectable
            // game, the trial at index 0. Locked games appear as dimmed labels.
            Assert.Equal(1, screen.Split('\n').Count(l => l.StartsWith("checkbox")));
            // Tapping Play with nothing checked gives the Attention alert, which also shows that
            // checkbox 0 starts unchecked.
            Assert.Contains("alert \"Attention\": Select at least one game. [Ok]", Do("tap Play"));
        }

        [Fact]
        public void HelpOpensFromTheMenuAndItsCloseButtonClosesIt()
        {
            Start();
            var screen = Do("menu", "tap How to play");
            Assert.StartsWith("== Help ==", screen);
            Assert.Contains("label \"Never have I ever\"", screen);
            Assert.StartsWith("== MenuPage ==", Do("tap closeButton"));
        }

        [Fact]
        public void SpanishStaysAfterARestart()
        {
            Start();
            // Picking index 0 of changeLanguage switches the texts to Spanish at once, on the init
            // screen and in the menu.
            var screen = Do("menu", "pick changeLanguage 0");
            Assert.Contains("label \"Jugar sin cuenta\"", screen);
            Assert.Contains("label \"Tienda\"", Do("menu"));

            Restart();
            Assert.Contains("label \"El juego de cartas para beber\"", Do("show"));
        }

        [Fact]
        public void LogoutGoesBackToInitWithItsSignInButtons()
        {
            Start();
            var screen = Do("tap Play without an account", "menu", "tap Log out");
            Assert.StartsWith("== Init.View ==", screen);
            Assert.Contains("label \"Sign in with Facebook\"", screen);
            // Logout leaves ExternalID stored as an empty string. The default "none" would come
            // back only if the key were absent.
            Assert.Equal(string.Empty, Preferences.Get("ExternalID", "none"));
        }

        [Fact]
        public void TheWebsiteLinkOpensTheSiteInTheBrowser()
        {
            Start();
            // Tapping the labelGlopgame label shows up in the screen text as a browser line with
            // the site address.
            Assert.Contains("browser: https://glopgame.example/", Do("tap labelGlopgame"));
        }
    }
}
