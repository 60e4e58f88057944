/*
 * Tracks the signed-in user by keeping an email under "ExternalID" in both persistent Preferences
 * and the in-memory Application.Current.Properties, plus the user's game ids as a JSON string
 * under "gameList". The Google and Facebook overloads get the email from an account-info service,
 * and the parameterless overload reuses the stored email; all three pass it to
 * SetAuthenticateProperties, which looks the user up through ApiManager and caches the games. The
 * value "-1" marks an anonymous user and an empty string marks a logged-out one. It also holds an
 * in-session Playing flag and a persisted first-launch flag.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using JalneVia.Authentication.Facebook.Entities;
using JalneVia.Authentication.Facebook;
using JalneVia.Authentication.Google;
using JalneVia.Authentication.Google.Entities;
using JalneVia.Entities;

namespace JalneVia.Manager
{
    public class UserManager
    {
        public static async Task<bool> Authenticate(GoogleOAuthToken token)
        {
            GoogleAccountInfoService service = new GoogleAccountInfoService();

            return await SetAuthenticateProperties(await service.GetEmailAsync(token.TokenType, token.AccessToken));
        }

        public static async Task<bool> Authenticate(FacebookOAuthToken token)
        {
            FacebookAccountInfoService service = new FacebookAccountInfoService();

            return await SetAuthenticateProperties(await service.GetEmailAsync(token.AccessToken));
        }

        /// <summary>
        /// Re-authenticates with the email saved by an earlier login; an empty or "-1" value
        /// returns false without calling the API.
        /// </summary>
        public static async Task<bool> Authenticate()
        {
            return await SetAuthenticateProperties(Preferences.Get("ExternalID", string.Empty));
        }

        /// <summary>
        /// Writes "-1" to both stores, so IsUserLogged is false even though ExternalID is not
        /// empty, and clears gameList so GetUserGameList returns an empty list.
        /// </summary>
        public static void SetAnonymousUser()
        {
            Application.Current.Properties["Language"] = TranslationManager.GetCurrentLanguage();

            Preferences.Set("ExternalID", "-1");

            Application.Current.Properties["ExternalID"] = "-1";

            Application.Current.Properties["gameList"] = string.Empty;
        }

        /// <summary>
        /// Expects gameList to have been set by a login, SetAnonymousUser or Logout, since the
        /// Properties indexer throws on a missing key; an empty string becomes an empty list
        /// instead of going to the deserializer.
        /// </summary>
        public static List<int> GetUserGameList()
        {
            if (string.IsNullOrEmpty(Application.Current.Properties["gameList"].ToString()))
                return new List<int>();

            return JsonConvert.DeserializeObject<List<int>>(Application.Current.Properties["gameList"].ToString());
        }

        /// <summary>
        /// The email is saved before the API lookup, so when the lookup returns no user the result
        /// is false but the email stays stored and IsUserLogged reports true.
        /// </summary>
        private static async Task<bool> SetAuthenticateProperties(string email)
        {
            if (!string.IsNullOrEmpty(email) && email != "-1")
            {
                Preferences.Set("ExternalID", email);

                Application.Current.Properties["ExternalID"] = email;

                Application.Current.Properties["Language"] = TranslationManager.GetCurrentLanguage();

                GetUserResponse user = ApiManager.GetUser(Application.Current.Properties["ExternalID"].ToString());

                if (user != null)
                {
                    // Games is stored as JSON text, for example ids 3 and 7 become "[3,7]", which
                    // GetUserGameList parses back into a list.
                    Application.Current.Properties["gameList"] = JsonConvert.SerializeObject(user.Games);

                    return await Task.FromResult(true);
                }

                return await Task.FromResult(false);
            }

            return await Task.FromResult(false);
        }

        public static void Logout()
        {
            Preferences.Set("ExternalID", string.Empty);

            Application.Current.Properties["ExternalID"] = string.Empty;

            Application.Current.Properties["gameList"] = string.Empty;
        }

        public static bool IsUserLogged()
        {
            return !string.IsNullOrEmpty(Preferences.Get("ExternalID", string.Empty)) && Preferences.Get("ExternalID", string.Empty) != "-1";
        }

        public static string GetEmail()
        {
            return Preferences.Get("ExternalID", string.Empty);
        }

        public static void SetPlaying(bool playing)
        {
            Application.Current.Properties["Playing"] = playing;
        }

        /// <summary>
        /// The null and empty checks run before the cast, which assumes the value is the bool
        /// written by SetPlaying.
        /// </summary>
        public static bool IsUserPlaying()
        {
            return Application.Current.Properties["Playing"] != null && !string.IsNullOrEmpty(Application.Current.Properties["Playing"].ToString()) && (bool)Application.Current.Properties["Playing"];
        }

        /// <summary>
        /// Returns true only on the first call; the flag then stays in Preferences, so later calls,
        /// including in later sessions, return false.
        /// </summary>
        public static bool IsFirstOpen()
        {
            if (Preferences.Get("firstOpen",false))
            {
                return false;
            }

            Preferences.Set("firstOpen",true);

            return true;
        }
    }
}
