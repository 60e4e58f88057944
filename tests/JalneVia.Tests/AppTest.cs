using System;
using System.IO;
using JalneVia.Host;
using Xamarin.Essentials;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JalneVia.Tests
{
    // Each test starts the app on a new device, as the host does; Restart() keeps the device's preferences.
    public abstract class AppTest : IDisposable
    {
        protected Session Session;

        protected AppTest()
        {
            File.Delete(Preferences.FilePath);
        }

        protected Session Start(bool firstOpen = false)
        {
            if (!firstOpen)
                Preferences.Set("firstOpen", true);
            return Restart();
        }

        protected Session Restart()
        {
            Session?.Dispose();
            return Session = new Session();
        }

        protected string Do(params string[] commands)
        {
            string screen = null;
            foreach (var command in commands)
                screen = Session.Run(command);
            Assert.DoesNotContain("error:", screen);
            return screen;
        }

        public void Dispose() => Session?.Dispose();
    }
}
