/*
 * Runs the startup sign-in page. It plays an intro animation and then sends the user to the game
 * selector after a Google, Facebook or anonymous sign-in. The constructor first checks for an
 * existing authentication; when one exists, it hides the sign-in buttons and skips all setup.
 * Otherwise it wires up tap handlers and resolves the auth services. The Google and Facebook taps
 * pass this page as the delegate, so the results come back through the OnAuthentication callbacks.
 * Each time the page appears, it clears the playing state and reruns the animation, which ends by
 * navigating on if a user is logged.
 */
using JalneVia.Authentication.Facebook.Entities;
using JalneVia.Authentication.Facebook.Interfaces;
using JalneVia.Authentication.Google.Entities;
using JalneVia.Authentication.Google.Interfaces;
using JalneVia.Manager;
using JalneVia.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalneVia.Views.Init
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class View : ContentPage, IGoogleAuthenticationDelegate, IFacebookAuthenticationDelegate
    {
        /// <summary>
        /// Assigned only when the constructor does not return early; the Google and Facebook tap
        /// handlers depend on them.
        /// </summary>
        IGoogleAuthService _googleAuthService;
        IFacebookAuthService _facebookAuthService;

        /// <summary>
        /// Evaluated on each access; because of the as cast, it yields null when the current main
        /// page is not a MainPage.
        /// </summary>
        private MainPage RootPage => Application.Current.MainPage as MainPage;

        public View()
        {
            InitializeComponent();

            #region Skip login if already logged
            // Reads Result so that the constructor can decide synchronously whether to show the
            // sign-in options.
            if (UserManager.Authenticate().Result)
            {
                googleSignIn.IsVisible = false;
                facebookSignIn.IsVisible = false;
                anonymousSignIn.IsVisible = false;
                return;
            }
            #endregion

            initLink();
            initBtns();

            _googleAuthService = DependencyService.Resolve<IGoogleAuthService>();
            _facebookAuthService = DependencyService.Resolve<IFacebookAuthService>();
        }

        protected override void OnAppearing()
        {
            UserManager.SetPlaying(false);
            animationBackgroundAndCheck();
        }

        #region buttons actions

        void initBtns()
        {
            var googleGesture = new TapGestureRecognizer();
            googleGesture.Tapped += (sender, e) =>
            {
                // The service reports back later through OnAuthenticationCompleted,
                // OnAuthenticationFailed or OnAuthenticationCanceled on this page.
                _googleAuthService.Autheticate(this);
            };

            googleSignIn.GestureRecognizers.Add(googleGesture);

            var facebookGesture = new TapGestureRecognizer();
            facebookGesture.Tapped += (sender, e) =>
            {
                _facebookAuthService.Autheticate(this);
            };

            facebookSignIn.GestureRecognizers.Add(facebookGesture);

            var anonymousGesture = new TapGestureRecognizer();
            anonymousGesture.Tapped += (sender, e) =>
            {
                // The anonymous path exchanges no token and goes straight to the game selector.
                UserManager.SetAnonymousUser();
                RootPage.NavigateFromMenu(MenuItemType.Game_Selector);
            };

            anonymousSignIn.GestureRecognizers.Add(anonymousGesture);
        }

        void initLink()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) =>
            {
                Browser.OpenAsync(new Uri("https://glopgame.example/"));
            };
            labelGlopgame.GestureRecognizers.Add(tap);
        }

        #endregion

        #region action callback: Google and Facebook login

        /// <summary>
        /// Swaps the buttons for the loading view while UserManager validates the token; on
        /// failure, it restores the buttons and shows a translated generic error.
        /// </summary>
        public async void OnAuthenticationCompleted(GoogleOAuthToken token)
        {
            buttonsContent.IsVisible = false;
            loadingContent.IsVisible = true;

            if (await UserManager.Authenticate(token))
            {
                await RootPage.NavigateFromMenu(MenuItemType.Game_Selector);
            }
            else
            {
                loadingContent.IsVisible = false;
                buttonsContent.IsVisible = true;

                await DisplayAlert(TranslationManager
                                .Instance
                                .GetTranslation("error_common_title"),
                               TranslationManager
                                .Instance
                                .GetTranslation("error_common_text"), "Ok");
            }
        }

        /// <summary>
        /// Follows the same flow as the Google callback but leaves the visibility of the buttons
        /// and the loading view untouched.
        /// </summary>
        public async void OnAuthenticationCompleted(FacebookOAuthToken token)
        {
            if (await UserManager.Authenticate(token))
            {
                await RootPage.NavigateFromMenu(MenuItemType.Game_Selector);
            }
            else
            {
                await DisplayAlert(TranslationManager
                                .Instance
                                .GetTranslation("error_common_title"),
                               TranslationManager
                                .Instance
                                .GetTranslation("error_common_text"), "Ok");
            }
        }

        /// <summary>
        /// The message and exception are not shown; the user gets the same translated
        /// authentication error as on cancel.
        /// </summary>
        public void OnAuthenticationFailed(string message, Exception exception)
        {
            // Not awaited, so the callback returns while the alert is still open.
            DisplayAlert(
                TranslationManager.Instance.GetTranslation("error_common_title"),
                TranslationManager.Instance.GetTranslation("error_authentication_text"), "Ok");
        }

        public void OnAuthenticationCanceled()
        {
            DisplayAlert(
                TranslationManager.Instance.GetTranslation("error_common_title"),
                TranslationManager.Instance.GetTranslation("error_authentication_text"), "Ok");
        }

        #endregion

        #region animation.

        async void animationBackgroundAndCheck()
        {
            await Task.Delay(1000);

            // Sets a base duration in milliseconds; the fades and the scale below use twice this
            // value, 500 ms.
            uint animationDuration = 250;

            animaton_green.Rotation = -5;
            // These animations are not awaited, so the rotation and the three translations run at
            // the same time, and the 500 ms delay below outlasts their 250 ms.
            animaton_green.RotateTo(-15, animationDuration);
            animaton_green.TranslateTo(-50, 50, animationDuration);

            animaton_red.TranslateTo(200, 0, animationDuration);
            animaton_blue.TranslateTo(0, -200, animationDuration);

            await Task.Delay(500);

            animation_all.FadeTo(1, animationDuration * 2);
            animation_logo.FadeTo(1, animationDuration * 2);
            // Only the scale is awaited; the two fades have the same duration, so all three finish
            // together.
            await animation_logo.ScaleTo(1, animationDuration * 2);

            await Task.Delay(500);

            if (UserManager.IsFirstOpen())
            {
                // Awaited, so any navigation below waits until the user dismisses the first-open
                // message.
                await DisplayAlert("Alrelin Game", TranslationManager.Instance.GetTranslation("init_msn"), "Ok");
            }

            // Covers the already-authenticated case from the constructor, in which the sign-in
            // buttons were hidden.
            if (UserManager.IsUserLogged())
            {
                await RootPage.NavigateFromMenu(MenuItemType.Game_Selector);
            }
        }

        #endregion
    }
}
