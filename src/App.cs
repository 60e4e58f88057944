/*
 * Lazily loads the app settings from a JSON resource embedded in the assembly, then sets up the
 * Xamarin.Forms app with a mock data store and the main page.
 */
using System.IO;
using System.Reflection;
using JalneVia.Models;
using JalneVia.Services;
using JalneVia.Views;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace JalneVia
{
    public partial class App : Application
    {
        /// <summary>
        /// Stays null until the first read of AppSettings; if the resource is missing it remains
        /// null, so each later read retries the load.
        /// </summary>
        private static AppSettings appSettings;
        public static AppSettings AppSettings
        {
            get
            {
                // Load app settings on demand
                if (appSettings == null)
                {
                    LoadAppSettings();
                }
                return appSettings;
            }
        }
        private static void LoadAppSettings()
        {
            // the app settings are an embedded resource in the solution
            System.Reflection.Assembly assembly = Assembly.GetAssembly(typeof(AppSettings));
            // Null when the assembly has no resource by this exact name.
            Stream stream = assembly.GetManifestResourceStream("JalneVia.Configuration.appsettings.release.json");
            if (stream == null)
            {
                return;
            }
            // now read the JSON settings
            using (var reader = new System.IO.StreamReader(stream))
            {
                // Disposing the reader also closes the resource stream.
                appSettings = JsonConvert.DeserializeObject<AppSettings>(reader.ReadToEnd());
            }
        }

        public App()
        {
            InitializeComponent();

            // Registered before the main page is built, so code it runs can resolve the store.
            DependencyService.Register<MockDataStore>();
            MainPage = new MainPage();
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
