/*
 * Checks Google and Facebook sign-in as reached from the init screen, the gift code page and the
 * shop. It also checks the failure alert, and calls the account info service directly. A sign-in
 * page takes a typed account name, and the result is read after a wait step. GiveGames seeds an
 * account's games before Start, so a sign-in can be judged by the games it unlocks. Restart checks
 * that the session is still there on the next launch.
 */
using System.Threading.Tasks;
using JalneVia.Authentication.Google;
using Xunit;

namespace JalneVia.Tests
{
    public class SignInTests : AppTest
    {
        [Fact]
        public void GoogleSignInFromInitLeadsToTheAccountsGamesAndStaysAfterARestart()
        {
            GiveGames("ana@google.test", "ALRELIN-TRUTH");
            Start();
            var screen = Do("tap Sign in with Google");
            Assert.StartsWith("== JalneVia.Host.SignInPage ==", screen);
            // The screen is checked after the wait step, when the selector already lists the
            // seeded game as checkbox 3.
            screen = Do("type account ana@google.test", "tap Sign in", "wait 1");
            Assert.StartsWith("== GameSelector.GameSelectorView ==", screen);
            Assert.Contains("checkbox 3 [ ]", screen);

            // After Restart the app opens on Init and shows the seeded game again once the
            // animation has run, without a new sign-in.
            Restart();
            Assert.StartsWith("== Init.View ==", Do("show"));
            Assert.Contains("checkbox 3 [ ]", Do(InitAnimation));
        }

        [Fact]
        public void FacebookSignInUnlocksTheGiftCodeAndTheShop()
        {
            Start();
            Do(InitAnimation, "tap Play without an account", "menu", "tap Gift code", "tap Sign in with Facebook");
            var screen = Do("type account bob@facebook.test", "tap Sign in", "wait 1");
            Assert.Contains("alert \"Signed in\": You are signed in. [Ok]", screen);
            screen = Do("answer Ok", "wait 1");
            Assert.DoesNotContain("Sign in to redeem a gift code.", screen);
            // The trailing newline checks that the entry line ends without the (dim) marker.
            Assert.Contains("entry #Cod \"\" (Gift code)\n", screen);

            // Logging out and going back to the shop anonymously checks that the shop's own
            // Facebook button leads to the same sign-in flow.
            Do("menu", "tap Log out", "tap Play without an account", "menu", "tap Shop", "tap Sign in with Facebook");
            screen = Do("type account bob@facebook.test", "tap Sign in", "wait 1", "answer Ok", "wait 1");
            Assert.StartsWith("== Shop ==", screen);
            Assert.DoesNotContain("Sign in to buy games.", screen);
            Assert.Contains("label \"Alrelin Truth\"\n", screen);
        }

        [Fact]
        public void ACanceledOrEmptySignInShowsTheError()
        {
            Start();
            // Canceling the Google page, or tapping Sign in on the Facebook page without typing an
            // account, ends in the same error alert.
            Assert.Contains("alert \"Error\": The sign-in did not work. [Ok]", Do("tap Sign in with Google", "tap Cancel"));
            Do("answer Ok");
            Assert.Contains("alert \"Error\": The sign-in did not work. [Ok]", Do("tap Sign in with Facebook", "tap Sign in"));
        }

        [Fact]
        public async Task TheUserInfoServiceRefusesAnUnknownToken()
        {
            // An unknown bearer token makes GetEmailAsync return null instead of an email.
            Assert.Null(await new GoogleAccountInfoService().GetEmailAsync("Bearer", "unknown"));
        }
    }
}
