/*
 * Fetches the e-mail of the account behind a Facebook access token with a single GET to the
 * configured user-info endpoint, requesting only the email field.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace JalneVia.Authentication.Facebook
{
    public class FacebookAccountInfoService
    {
        // the e-mail of the token's account, from Facebook's user-info endpoint; null when refused
        public async Task<string> GetEmailAsync(string accessToken)
        {
            using (HttpClient httpClient = new HttpClient())
            {
                // The token is URL-escaped because it travels in the query string after the
                // appended '?'.
                string url = App.AppSettings.FacebookUserInfoEndpoint + "?fields=email&access_token=" + Uri.EscapeDataString(accessToken);

                HttpResponseMessage httpResponse = await httpClient.GetAsync(url).ConfigureAwait(false);

                if (!httpResponse.IsSuccessStatusCode)
                {
                    return null;
                }

                // A JSON reply without an email field also gives null; a body that is not JSON
                // throws.
                return (string)JObject.Parse(await httpResponse.Content.ReadAsStringAsync().ConfigureAwait(false))["email"];
            }
        }
    }
}
