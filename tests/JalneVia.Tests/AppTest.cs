using System;
using System.IO;
using JalneVia.ApiServer;
using JalneVia.Host;
using JalneVia.Manager;
using Xamarin.Essentials;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JalneVia.Tests
{
    // Each test starts the app on a new device, as the host does; Restart() keeps the device's preferences.
    public abstract class AppTest : IDisposable
    {
        // The game's server stand-in, at the address of the app's settings
        static readonly Server Server = new Server(new Uri(App.AppSettings.ApiEndpoint).GetLeftPart(UriPartial.Authority) + "/");

        // Init's animation ends (and its alert or its move to the game selector comes) after 2.5 seconds
        protected const string InitAnimation = "wait 4";

        protected Session Session;

        protected AppTest()
        {
            // Reading the static field makes sure the server is created before the first app
            // starts. With only a field initializer, the runtime may put that off until the field
            // is first read.
            GC.KeepAlive(Server);
            // With no preferences file, each test starts on a new device. File.Delete does nothing
            // when the file is missing.
            File.Delete(Preferences.FilePath);
        }

        // Games that the server keeps for the user, got by gift codes (the app's cache of them is dropped)
        protected static void GiveGames(string email, params string[] giftCodes)
        {
            foreach (var code in giftCodes)
                ApiManager.RedeemToken(email, code);
            ApiManager.DeleteCache("cache_getuser");
        }

        // A user logged as the app logs one, its e-mail in the preferences: the Init page takes it to the game
        // selector by itself.
        protected string StartLogged(string email, params string[] giftCodes)
        {
            GiveGames(email, giftCodes);
            Preferences.Set("ExternalID", email);
            Start();
            return Do(InitAnimation);
        }

        protected Session Start(bool firstOpen = false)
        {
            // Only when firstOpen is false is the "firstOpen" preference set to true. A firstOpen
            // start leaves it unset, as the deleted file left it.
            if (!firstOpen)
                Preferences.Set("firstOpen", true);
            return Restart();
        }

        protected Session Restart()
        {
            // The old app's UI thread stops taking work before a new App starts. The preferences
            // file is kept, so the new app sees what the old one saved.
            Session?.Dispose();
            return Session = new Session();
        }

        protected string Do(params string[] commands)
        {
            string screen = null;
            // Each screen lists and then empties the errors raised since the previous screen. So
            // only errors after the last command's screen was drawn reach this check.
            foreach (var command in commands)
                screen = Session.Run(command);
            Assert.DoesNotContain("error:", screen);
            return screen;
        }

        public void Dispose() => Session?.Dispose();
    }
}
