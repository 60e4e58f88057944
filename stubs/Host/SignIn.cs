// Stand-ins for the Android head's Google and Facebook sign-in (IGoogleAuthService, IFacebookAuthService): a modal
// sign-in page asks the stand-in sign-in service (stubs/ApiServer) for an access token of the account typed.
using System;
using System.Net.Http;
using JalneVia.Authentication.Facebook.Entities;
using JalneVia.Authentication.Facebook.Interfaces;
using JalneVia.Authentication.Google.Entities;
using JalneVia.Authentication.Google.Interfaces;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace JalneVia.Host
{
    public class SignInPage : ContentPage
    {
        public SignInPage(string service, string userInfoEndpoint, Action<JObject> completed, Action<string, Exception> failed, Action canceled)
        {
            var account = new Entry { StyleId = "account", Placeholder = "account" };
            var signIn = new Button { Text = "Sign in" };
            var cancel = new Button { Text = "Cancel" };
            cancel.Clicked += async (s, e) =>
            {
                await Navigation.PopModalAsync();
                canceled();
            };
            // No password is asked, and the typed account is taken as it stands. An empty one
            // counts as a cancel, and any failed request reaches failed with the exception's
            // message.
            signIn.Clicked += async (s, e) =>
            {
                await Navigation.PopModalAsync();
                if (string.IsNullOrEmpty(account.Text))
                {
                    canceled();
                    return;
                }
                JObject token;
                try
                {
                    using var http = new HttpClient();
                    var response = await http.GetAsync(new Uri(new Uri(userInfoEndpoint), "token?account=" + Uri.EscapeDataString(account.Text)));
                    response.EnsureSuccessStatusCode();
                    token = JObject.Parse(await response.Content.ReadAsStringAsync());
                }
                catch (Exception exception)
                {
                    failed(exception.Message, exception);
                    return;
                }
                completed(token);
            };
            Content = new StackLayout { Children = { new Label { Text = "Sign in with " + service }, account, signIn, cancel } };
        }
    }

    public class GoogleAuthService : IGoogleAuthService
    {
        public void Autheticate(IGoogleAuthenticationDelegate authenticationDelegate) =>
            Application.Current.MainPage.Navigation.PushModalAsync(new SignInPage("Google", App.AppSettings.GoogleUserInfoEndpoint,
                token => authenticationDelegate.OnAuthenticationCompleted(new GoogleOAuthToken { TokenType = (string)token["token_type"], AccessToken = (string)token["access_token"] }),
                authenticationDelegate.OnAuthenticationFailed, authenticationDelegate.OnAuthenticationCanceled));
    }

    public class FacebookAuthService : IFacebookAuthService
    {
        public void Autheticate(IFacebookAuthenticationDelegate authenticationDelegate) =>
            Application.Current.MainPage.Navigation.PushModalAsync(new SignInPage("Facebook", App.AppSettings.FacebookUserInfoEndpoint,
                token => authenticationDelegate.OnAuthenticationCompleted(new FacebookOAuthToken { AccessToken = (string)token["access_token"] }),
                authenticationDelegate.OnAuthenticationFailed, authenticationDelegate.OnAuthenticationCanceled));
    }
}
