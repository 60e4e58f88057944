/*
 * Runs a shop page that requires a Google or Facebook sign-in before in-app purchases can be made.
 * The constructor wires taps on the sign-in views to the authentication services, passing the page
 * itself as the callback delegate. On a successful callback, UserManager authenticates the token
 * and CheckAnonymous runs again. CheckAnonymous either hides the login panel and attaches the
 * purchase taps, or shows the panel and dims the products. A purchase tap maps the Product value
 * to a store id, connects to billing, skips items already owned, buys, reports the purchase to
 * ApiManager, stores the returned games as JSON and closes the modal page.
 */
using JalneVia.Authentication.Facebook.Entities;
using JalneVia.Authentication.Facebook.Interfaces;
using JalneVia.Authentication.Google.Entities;
using JalneVia.Authentication.Google.Interfaces;
using JalneVia.Entities;
using JalneVia.Enums;
using JalneVia.Manager;
using Newtonsoft.Json;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalneVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Shop : ContentPage, IGoogleAuthenticationDelegate, IFacebookAuthenticationDelegate
    {
        private IGoogleAuthService _googleAuthService;

        private IFacebookAuthService _facebookAuthService;

        /// <summary>
        /// Returns null when the application's main page is not a MainPage, because the cast uses
        /// "as" rather than a direct cast.
        /// </summary>
        private MainPage RootPage { get => Application.Current.MainPage as MainPage; }

        public Shop()
        {
            InitializeComponent();

            // Both services come from DependencyService, so each platform must register its own
            // implementation before this page is built.
            _googleAuthService = DependencyService.Resolve<IGoogleAuthService>();
            _facebookAuthService = DependencyService.Resolve<IFacebookAuthService>();

            var tapGestureRecognizerGoogle = new TapGestureRecognizer();
            tapGestureRecognizerGoogle.Tapped += (sender, e) =>
            {
                // Passing this makes the service report back through the
                // OnAuthenticationCompleted, OnAuthenticationFailed and OnAuthenticationCanceled
                // methods below.
                _googleAuthService.Autheticate(this);
            };

            googleSignIn.GestureRecognizers.Add(tapGestureRecognizerGoogle);

            var tapGestureRecognizerFacebook = new TapGestureRecognizer();
            tapGestureRecognizerFacebook.Tapped += (sender, e) =>
            {
                _facebookAuthService.Autheticate(this);
            };

            facebookSignIn.GestureRecognizers.Add(tapGestureRecognizerFacebook);
        }
        
        /// <summary>
        /// Re-checks the login state each time the page is shown, so a session that already exists
        /// unlocks the products without another sign-in.
        /// </summary>
        protected override void OnAppearing()
        {
            CheckAnonymous();
        }

        private void CheckAnonymous()
        {
            // Purchase taps are attached only in the logged-in branch; when not logged in, the
            // products are dimmed to 0.3 opacity and tapping them does nothing.
            if (UserManager.IsUserLogged())
            {
                SetBtns();
                logginContainer.IsVisible = false;
                productsConainer.Opacity = 1;
            }
            else
            {
                logginContainer.IsVisible = true;
                productsConainer.Opacity = 0.3;
            }
        }

        /// <summary>
        /// Binds one product view to each purchasable Product value; Product.None has no view and
        /// is never sent from here.
        /// </summary>
        private void SetBtns()
        {
            var tapGestureRecognizerUnlock = new TapGestureRecognizer();
            tapGestureRecognizerUnlock.Tapped += (sender, e) =>
            {
                BuyProduct(Product.Unlock);
            };
            unlock.GestureRecognizers.Add(tapGestureRecognizerUnlock);

            var tapGestureRecognizerErotic = new TapGestureRecognizer();
            tapGestureRecognizerErotic.Tapped += (sender, e) =>
            {
                BuyProduct(Product.Alrelin_Erotic);
            }; 
            unlock_erotic.GestureRecognizers.Add(tapGestureRecognizerErotic);

            var tapGestureRecognizerTruth = new TapGestureRecognizer();
            tapGestureRecognizerTruth.Tapped += (sender, e) =>
            {
                BuyProduct(Product.Alrelin_Truth);
            };
            unlock_truth.GestureRecognizers.Add(tapGestureRecognizerTruth);

            var tapGestureRecognizerStrip = new TapGestureRecognizer();
            tapGestureRecognizerStrip.Tapped += (sender, e) =>
            {
                BuyProduct(Product.Alrelin_Strip);
            };
            unlock_strip.GestureRecognizers.Add(tapGestureRecognizerStrip);

            var tapGestureRecognizerNever = new TapGestureRecognizer();
            tapGestureRecognizerNever.Tapped += (sender, e) =>
            {
                BuyProduct(Product.Alrelin_Never_in_my_life);
            };
            unlock_never.GestureRecognizers.Add(tapGestureRecognizerNever);

            var tapGestureRecognizerSuperGame = new TapGestureRecognizer();
            tapGestureRecognizerSuperGame.Tapped += (sender, e) =>
            {
                BuyProduct(Product.Alrelin_Game);
            };
            unlock_game.GestureRecognizers.Add(tapGestureRecognizerSuperGame);
        }

        /// <summary>
        /// Runs after Google sign-in; on success, calling CheckAnonymous straight away unlocks the
        /// products without waiting for the page to reappear.
        /// </summary>
        public async void OnAuthenticationCompleted(GoogleOAuthToken token)
        {
            if (await UserManager.Authenticate(token))
            {
                await DisplayAlert(TranslationManager.Instance.GetTranslation("login_correct"), TranslationManager.Instance.GetTranslation("login_correct_text"), "Ok");
                this.CheckAnonymous();
            }
            else
            {
                await DisplayAlert(TranslationManager.Instance.GetTranslation("error_common_title"), TranslationManager.Instance.GetTranslation("error_common_text"), "Ok");
            }
        }

        /// <summary>
        /// Mirrors the Google callback for a Facebook token, with the same alerts and the same
        /// unlock path.
        /// </summary>
        public async void OnAuthenticationCompleted(FacebookOAuthToken token)
        {
            if (await UserManager.Authenticate(token))
            {
                await DisplayAlert(TranslationManager.Instance.GetTranslation("login_correct"), TranslationManager.Instance.GetTranslation("login_correct_text"), "Ok");
                CheckAnonymous();
            }
            else
            {
                await DisplayAlert(TranslationManager.Instance.GetTranslation("error_common_title"), TranslationManager.Instance.GetTranslation("error_common_text"), "Ok");
            }
        }

        /// <summary>
        /// The message and exception are not shown to the user; failure and cancellation both give
        /// the same translated alert, which is not awaited.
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
        /// Runs as async void from a tap handler, so callers cannot await it; every failure path
        /// ends inside the method.
        /// </summary>
        private async void BuyProduct(Product product)
        {
            // This check comes before the try block, so the finally block's disconnect is not
            // reached when billing is unsupported.
            if (!CrossInAppBilling.IsSupported)
            {
                await DisplayAlert(TranslationManager.Instance.GetTranslation("error_common_title"), TranslationManager.Instance.GetTranslation("error_common_title"), "Ok");
                return;
            }

            // Declared outside the try block so the finally block can disconnect it.
            IInAppBilling billing = null;
            try
            {
                var productToBuy = TransformEnumIntoProduct(product);

                billing = CrossInAppBilling.Current;
                // The connection must be open before purchases are queried or made; a failed
                // connection still reaches the finally block's disconnect.
                var connected = await billing.ConnectAsync(ItemType.InAppPurchase);
                if (!connected)
                {
                    await DisplayAlert(TranslationManager.Instance.GetTranslation("error_common_title"), TranslationManager.Instance.GetTranslation("error_common_title"), "Ok");
                    return;
                }

                // An empty id (Product.None or an unmapped value) ends the method after
                // connecting, so the finally block closes that connection.
                if (string.IsNullOrEmpty(productToBuy))
                {
                    return;
                }

                var purchasesList = await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.InAppPurchase);

                // Comparing with true turns a null purchase list into false, so the item counts as
                // not yet owned.
                bool alreadyBought = purchasesList?.Any(p => p.ProductId == productToBuy) == true;

                if (alreadyBought)
                {
                    await DisplayAlert("Aviso", "Ya tienes este producto comprado", "Ok");
                    return;
                }

                // The product id is also passed as the purchase payload.
                var purchase = await CrossInAppBilling.Current.PurchaseAsync(productToBuy, ItemType.InAppPurchase, productToBuy);

                if (purchase == null)
                {
                    await DisplayAlert(TranslationManager.Instance.GetTranslation("error_common_title"), TranslationManager.Instance.GetTranslation("error_common_title"), "Ok");
                    return;
                }


                // Any purchase state other than Purchased skips the backend call and ends without
                // an alert.
                if (purchase.State == PurchaseState.Purchased)
                {
                    // The backend receives the user's email and the enum value, not the store id;
                    // this call is synchronous.
                    BuyProductResponse response = ApiManager.BuyProduct(UserManager.GetEmail(), product);

                    if (response != null && response.TransactionStatus == TransactionStatusType.Success)
                    {
                        // The games list is kept as JSON under the "gameList" key; PopModalAsync
                        // expects this page to have been pushed modally.
                        Application.Current.Properties["gameList"] = JsonConvert.SerializeObject(response.Games);

                        await Navigation.PopModalAsync();
                    }
                }
            }
            catch (InAppBillingPurchaseException purchaseEx)
            {
                // Maps four known PurchaseError values to English text; for any other error the
                // text stays empty and the method returns. Either way the handler ends without
                // further action.
                string message = string.Empty;
                switch (purchaseEx.PurchaseError)
                {
                    case Plugin.InAppBilling.Abstractions.PurchaseError.AppStoreUnavailable:
                        message = "Currently the app store seems to be unavailble. Try again later.";
                        break;
                    case Plugin.InAppBilling.Abstractions.PurchaseError.BillingUnavailable:
                        message = "Billing seems to be unavailable, please try again later.";
                        break;
                    case Plugin.InAppBilling.Abstractions.PurchaseError.PaymentInvalid:
                        message = "Payment seems to be invalid, please try again.";
                        break;
                    case Plugin.InAppBilling.Abstractions.PurchaseError.PaymentNotAllowed:
                        message = "Payment does not seem to be enabled/allowed, please try again.";
                        break;
                    default:
                        break;
                }
                if (string.IsNullOrWhiteSpace(message))
                    return;
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                // Runs after every return inside the try block, including the early ones, so an
                // opened billing connection is always released.
                await billing.DisconnectAsync();
            }
        }

        /// <summary>
        /// Maps each enum value to its store product id; for example, Product.Alrelin_Truth becomes
        /// "unlock_verdad". None and any unlisted value give an empty string, which BuyProduct
        /// treats as nothing to buy.
        /// </summary>
        private static string TransformEnumIntoProduct(Product product)
        {
            switch (product)
            {
                case Product.None:
                    return string.Empty;
                case Product.Alrelin_Erotic:
                    return "unlock_erotico";
                case Product.Alrelin_Strip:
                    return "unlock_prenda";
                case Product.Alrelin_Truth:
                    return "unlock_verdad";
                case Product.Alrelin_Never_in_my_life:
                    return "unlock_yonunca";
                case Product.Alrelin_Game:
                    return "unlock_game";
                case Product.Unlock:
                    return "unlock_all_products";
                default:
                    return string.Empty;
            }
        }
    }
}
