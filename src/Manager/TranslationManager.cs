/*
 * Keeps the chosen app language and culture in Preferences, applies the culture to the current
 * thread, and looks up translated strings from the embedded AppResource resources. ChangeLanguage
 * sets the thread culture, clears the two card caches in ApiManager so cards are fetched again in
 * the new language, and saves both values. GetCurrentLanguage restores them, or picks a Language
 * from the device UI culture when nothing was saved. GetTranslation uses the thread's
 * CurrentCulture, so its result depends on one of those two methods having set it.
 */
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Essentials;
using JalneVia.Enums;

namespace JalneVia.Manager
{
    public sealed class TranslationManager
    {

        private const string _resourceId = "JalneVia.Resources.AppResource";
        private static TranslationManager _instance;
        private readonly ResourceManager _resourceManager;

        public static Language GetCurrentLanguage()
        {
            string language = Preferences.Get("language",string.Empty);

            string cultureSerialized = Preferences.Get("culture",string.Empty);

            // Both values must be present; otherwise the saved settings are ignored and the device
            // culture decides.
            if (!string.IsNullOrEmpty(language) && !string.IsNullOrEmpty(cultureSerialized))
            {
                CultureInfo cultureInfo = JsonConvert.DeserializeObject<CultureInfo>(cultureSerialized);

                Thread.CurrentThread.CurrentCulture = cultureInfo;
                Thread.CurrentThread.CurrentUICulture = cultureInfo;

                // Parsing ignores case; a name that matches no Language member throws.
                return (Language)Enum.Parse(typeof(Language), language, true);
            }

            string cultureName = CultureInfo.CurrentUICulture.Name;

            // Checks run in order and are case-sensitive: "ES" matches a Spain region such as
            // "ca-ES", while "es" must start the name, as in "es-MX".
            if (cultureName.Contains("ES") || cultureName.StartsWith("es"))
                return Language.ES;

            if (cultureName.Contains("fr"))
                return Language.FR;

            if (cultureName.Contains("DE") || cultureName.StartsWith("de"))
                return Language.DE;

            if (cultureName.Contains("it"))
                return Language.IT;

            // Only a British region maps to UK; any culture not matched so far, such as "en-AU",
            // falls through to US.
            if (cultureName.Contains("GB"))
                return Language.UK;

            return Language.US;
        }

        public static void ChangeLanguage(Language language, CultureInfo cultureInfo)
        {
            Application.Current.Properties["Language"] = language;

            Thread.CurrentThread.CurrentCulture = cultureInfo;
            Thread.CurrentThread.CurrentUICulture = cultureInfo;

            ApiManager.DeleteCache("cache_getcards");
            ApiManager.DeleteCache("cache_trialcards");

            Preferences.Set("language", language.ToString());

            Preferences.Set("culture", JsonConvert.SerializeObject(cultureInfo));
        }

        private TranslationManager()
        {
            // Created once through Instance and reused for every lookup.
            _resourceManager = new ResourceManager(_resourceId, typeof(TranslationManager).GetTypeInfo().Assembly);
        }

        public static TranslationManager Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new TranslationManager();
                return _instance;
            }
        }

        public string GetTranslation(string text)
        {
            return _resourceManager.GetString(text, CultureInfo.CurrentCulture);
        }
    }
}
