/*
 * A page where a user signs in with Google or Facebook and then redeems a code typed into Cod.
 * Taps on two views start the platform auth services with this page as their delegate. The
 * callbacks log the user in through UserManager, show a translated alert and refresh the login and
 * token panels. Redeeming sends the stored ExternalID and the code to ApiManager. It then saves
 * the returned games as JSON under "gameList" and replaces the application's main page.
 */
using JalneVia.Authentication.Facebook.Entities;
using JalneVia.Authentication.Facebook.Interfaces;
using JalneVia.Authentication.Google.Entities;
using JalneVia.Authentication.Google.Interfaces;
using JalneVia.Manager;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalneVia.Views
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Token : ContentPage, IGoogleAuthenticationDelegate, IFacebookAuthenticationDelegate
    {
        private MainPage RootPage { get => Application.Current.MainPage as MainPage; }
        IGoogleAuthService _googleAuthService;
        IFacebookAuthService _facebookAuthService;

        public Token()
        {
            InitializeComponent();

            // Each page instance resolves the services once, from implementations registered with
            // DependencyService.
            _googleAuthService = DependencyService.Resolve<IGoogleAuthService>();
            _facebookAuthService = DependencyService.Resolve<IFacebookAuthService>();

            var googleSignInTap = new TapGestureRecognizer();
            googleSignInTap.Tapped += (sender, e) =>
            {
                // Passing this makes the service report back through this page's
                // OnAuthenticationCompleted, OnAuthenticationFailed or OnAuthenticationCanceled.
                _googleAuthService.Autheticate(this);
            };
            this.googleSignIn.GestureRecognizers.Add(googleSignInTap);

            var facebookSignInTap = new TapGestureRecognizer();
            facebookSignInTap.Tapped += (sender, e) =>
            {
                _facebookAuthService.Autheticate(this);
            };
            this.facebookSignIn.GestureRecognizers.Add(facebookSignInTap);

        }

        /// <summary>
        /// The panels are recomputed every time the page is shown, not only when it is built.
        /// </summary>
        protected override void OnAppearing()
        {
            CheckAnonymous();
        }

        /// <summary>
        /// A logged-in user sees the token panel at full opacity with the login panel hidden.
        /// Otherwise the login panel shows and the token panel is dimmed to 0.3.
        /// </summary>
        private void CheckAnonymous()
        {
            if (UserManager.IsUserLogged())
            {
                logginContainer.IsVisible = false;
                tokenContainer.Opacity = 1;                
            }
            else
            {
                logginContainer.IsVisible = true;
                tokenContainer.Opacity = 0.3;
            }
        }

        /// <summary>
        /// Being async void, exceptions thrown here cannot be awaited by the service that calls it.
        /// On success, CheckAnonymous updates the panels at once instead of waiting for the next
        /// OnAppearing.
        /// </summary>
        public async void OnAuthenticationCompleted(GoogleOAuthToken token)
        {
            if (await UserManager.Authenticate(token)) { 
                await DisplayAlert(TranslationManager.Instance.GetTranslation("login_correct"), TranslationManager.Instance.GetTranslation("login_correct_text"), "Ok");
                CheckAnonymous();            
            }
            else
            {
                await DisplayAlert(TranslationManager.Instance.GetTranslation("error_common_title"), TranslationManager.Instance.GetTranslation("error_common_text"), "Ok");
            }
        }

        public async void OnAuthenticationCompleted(FacebookOAuthToken token)
        {
            if (await UserManager.Authenticate(token)) { 
                await DisplayAlert(TranslationManager.Instance.GetTranslation("login_correct"), TranslationManager.Instance.GetTranslation("login_correct_text"), "Ok");
                CheckAnonymous();            
            }
            else
            {
                await DisplayAlert(TranslationManager.Instance.GetTranslation("error_common_title"), TranslationManager.Instance.GetTranslation("error_common_text"), "Ok");
            }
        }

        /// <summary>
        /// The message and exception are not shown to the user. Failure and cancellation show the
        /// same alert, and it is not awaited.
        /// </summary>
        public void OnAuthenticationFailed(string message, Exception exception)
        {
            DisplayAlert(TranslationManager.Instance.GetTranslation("error_common_title"), TranslationManager.Instance.GetTranslation("error_authentication_text"), "Ok");
        }

        public void OnAuthenticationCanceled()
        {
            DisplayAlert(TranslationManager.Instance.GetTranslation("error_common_title"), TranslationManager.Instance.GetTranslation("error_authentication_text"), "Ok");
        }

        /// <summary>
        /// Nothing happens and no alert appears when no user is logged in.
        /// </summary>
        async void onAcceptToken(object sender, EventArgs args)
        {
         
            if (UserManager.IsUserLogged())
            {
                var tokenId = Cod.Text;
                // Expects the ExternalID key to be present in the application properties already.
                var externalId = Application.Current.Properties["ExternalID"].ToString();

                var response = ApiManager.RedeemToken(externalId, tokenId);

                // A null response and any status other than Success are both reported as an
                // invalid code.
                if(response == null || (response != null && response.TransactionStatus != Enums.TransactionStatusType.Success)){
                    await DisplayAlert(TranslationManager.Instance.GetTranslation("error_common_title"), TranslationManager.Instance.GetTranslation("token_invalid"), "Ok");
                }
                else
                {
                    Application.Current.Properties["gameList"] = Newtonsoft.Json.JsonConvert.SerializeObject(response.Games);
                    await DisplayAlert(TranslationManager.Instance.GetTranslation("correct"), TranslationManager.Instance.GetTranslation("token_valid"), "Ok");
                    // A new MainPage replaces the whole page stack once the games are saved.
                    Application.Current.MainPage = new MainPage();
                }

            }
        }
    }
}
