/*
 * Drives the app with text commands to check gift-code redemption and store purchases. Each test
 * starts the app signed in or anonymous, sends taps and typed text through Do, and asserts on the
 * screen text Do returns. Redeeming and buying are checked both with an account and without one.
 * Without an account the controls are dimmed and nothing happens. A purchase depends on the
 * billing plugin's state, so the same tap fails before Approve and succeeds after it.
 */
using Plugin.InAppBilling;
using Xunit;

namespace JalneVia.Tests
{
    public class ShopTests : AppTest
    {
        [Fact]
        public void AValidGiftCodeUnlocksItsGamesAndRestartsTheApp()
        {
            StartLogged("gift@test");
            var screen = Do("menu", "tap Gift code");
            Assert.StartsWith("== Token ==", screen);
            Assert.DoesNotContain("Sign in to redeem a gift code.", screen);
            screen = Do("type Cod ALRELIN-TRUTH", "tap Accept");
            // Accepting this alert goes back to Init. The redeemed game shows as checkbox 3 only
            // after the init animation has run.
            Assert.Contains("alert \"Correct\": Code redeemed: your games are unlocked. [Ok]", screen);
            Assert.StartsWith("== Init.View ==", Do("answer Ok"));
            Assert.Contains("checkbox 3 [ ]", Do(InitAnimation));
        }

        [Fact]
        public void AWrongOrEmptyGiftCodeIsInvalid()
        {
            StartLogged("wrong@test");
            Do("menu", "tap Gift code");
            Assert.Contains("alert \"Error\": The code is not valid. [Ok]", Do("type Cod NOT-A-CODE", "tap Accept"));
            Do("answer Ok");
            // Typing into Cod with no text submits an empty code, which gets the same error as a
            // wrong one.
            Assert.Contains("alert \"Error\": The code is not valid. [Ok]", Do("type Cod", "tap Accept"));
        }

        [Fact]
        public void GiftCodeAndShopAskAnAnonymousUserToSignIn()
        {
            Start();
            var screen = Do("tap Play without an account", "menu", "tap Gift code");
            Assert.Contains("label \"Sign in to redeem a gift code.\"", screen);
            Assert.Contains("entry #Cod \"\" (Gift code) (dim)", screen);
            // With the entry dimmed, accepting even a valid code shows no alert at all.
            Assert.DoesNotContain("alert", Do("type Cod ALRELIN-TRUTH", "tap Accept"));

            screen = Do("menu", "tap Shop");
            Assert.StartsWith("== Shop ==", screen);
            Assert.Contains("label \"Sign in to buy games.\"", screen);
            Assert.Contains("label \"Alrelin Truth\" (dim)", screen);
        }

        [Fact]
        public void AProductIsUnlockedOnlyWhenTheStoreIsPaid()
        {
            StartLogged("buyer@test");
            var screen = Do("menu", "tap Shop");
            Assert.DoesNotContain("Sign in to buy games.", screen);
            // Before the store has approved the product, the purchase ends in a generic Error
            // alert.
            Assert.Contains("alert \"Error\": Error [Ok]", Do("tap Alrelin Truth"));
            Do("answer Ok");

            // Approve marks this product as paid on the plugin's current instance. The second tap
            // then returns to MenuPage, and Play lists the game as checkbox 3.
            CrossInAppBilling.Current.Approve("unlock_verdad");
            Assert.StartsWith("== MenuPage ==", Do("tap Alrelin Truth"));
            Assert.Contains("checkbox 3 [ ]", Do("tap Play"));
        }
    }
}
