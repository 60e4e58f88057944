/*
 * Fetches the e-mail of the account behind a Google token with one GET to the configured user-info
 * endpoint, reading the email field of the JSON reply.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace JalneVia.Authentication.Google
{
    public class GoogleAccountInfoService
    {
        // the e-mail of the token's account, from Google's user-info endpoint; null when refused
        public async Task<string> GetEmailAsync(string tokenType, string accessToken)
        {
            using (HttpClient httpClient = new HttpClient())
            {
                // The token type becomes the scheme, so type Bearer with token abc sends
                // "Authorization: Bearer abc".
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(tokenType, accessToken);

                HttpResponseMessage httpResponse = await httpClient.GetAsync(App.AppSettings.GoogleUserInfoEndpoint).ConfigureAwait(false);

                if (!httpResponse.IsSuccessStatusCode)
                {
                    return null;
                }

                // A reply without an email field also gives null.
                return (string)JObject.Parse(await httpResponse.Content.ReadAsStringAsync().ConfigureAwait(false))["email"];
            }
        }
    }
}
