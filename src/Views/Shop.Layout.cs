/*
 * Builds the shop page's whole view tree in code: a branded title bar, a sign-in panel with Google
 * and Facebook frames, and a scrolling list of six priced product rows. The sign-in panel starts
 * hidden and sits in the grid's auto-sized first row, so it takes no space until shown; the
 * product list fills the second, star-sized row. Fields keep references to the sign-in frames and
 * product rows after construction.
 */
using JalneVia.Authentication.Google.Interfaces;
using JalneVia.Controls;
using Xamarin.Forms;
using JalneVia.Authentication.Facebook.Interfaces;

namespace JalneVia.Views
{
	public partial class Shop : ContentPage, IGoogleAuthenticationDelegate , IFacebookAuthenticationDelegate
	{
        private StackLayout logginContainer;
        private Frame googleSignIn;
        private Frame facebookSignIn;
        private StackLayout productsConainer;
        private StackLayout unlock;
        private StackLayout unlock_game;
        private StackLayout unlock_erotic;
        private StackLayout unlock_never;
        private StackLayout unlock_truth;
        private StackLayout unlock_strip;

        /// <summary>
        /// Must run only once Application.Current holds its resources, because the title labels and
        /// every price row read the Orange and Simpsons-Font entries through GetResource.
        /// </summary>
        private void InitializeComponent()
        {
            Title = "Game Selector";

            NavigationPage.SetTitleView(this, new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            new Label
                            {
                                Text = "ALRELIN",
                                TextColor = Color.White,
                                FontSize = 17,
                                FontFamily = GetResource<string>("Simpsons-Font"),
                                HorizontalOptions = LayoutOptions.Start
                            },
                            new Label
                            {
                                Text = "GAME",
                                TextColor = GetResource<Color>("Orange"),
                                FontSize = 17,
                                FontFamily = GetResource<string>("Simpsons-Font"),
                                HorizontalOptions = LayoutOptions.Start
                            }
                        }
                    }
                }
            });

            googleSignIn = new Frame
            {
                Padding = new Thickness(15),
                Margin = new Thickness(0, 10, 0, 0),
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children =
                    {
                        new Image { Source = "google_icon", HeightRequest = 30 },
                        new Label
                        {
                            Text = Translate("sign_google"),
                            FontAttributes = FontAttributes.Bold,
                            FontSize = 16,
                            HorizontalTextAlignment = TextAlignment.Center,
                            VerticalTextAlignment = TextAlignment.Center,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand
                        }
                    }
                }
            };

            facebookSignIn = new Frame
            {
                Padding = new Thickness(15),
                Margin = new Thickness(0, 10, 0, 0),
                BackgroundColor = Color.FromHex("#3F5A99"),
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children =
                    {
                        new Image { Source = "facebook_icon", HeightRequest = 30 },
                        new Label
                        {
                            Text = Translate("sign_facebook"),
                            TextColor = Color.White,
                            FontAttributes = FontAttributes.Bold,
                            FontSize = 16,
                            HorizontalTextAlignment = TextAlignment.Center,
                            VerticalTextAlignment = TextAlignment.Center,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand
                        }
                    }
                }
            };

            logginContainer = new StackLayout
            {
                BackgroundColor = Color.White,
                IsVisible = false,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                Children =
                {
                    new StackLayout
                    {
                        Padding = new Thickness(10),
                        Children =
                        {
                            new Label
                            {
                                Text = Translate("need_authentication_shop"),
                                FontAttributes = FontAttributes.Bold,
                                HorizontalOptions = LayoutOptions.Center
                            },
                            googleSignIn,
                            facebookSignIn
                        }
                    }
                }
            };

            unlock = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                Children =
                {
                    new Image { Source = "game_unlock", HeightRequest = 100 },
                    new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Children =
                        {
                            new StackLayout
                            {
                                Orientation = StackOrientation.Horizontal,
                                HorizontalOptions = LayoutOptions.Fill,
                                Children =
                                {
                                    new Label
                                    {
                                        TextColor = Color.Black,
                                        FontAttributes = FontAttributes.Bold,
                                        FontSize = 16,
                                        Text = Translate("unlock_name")
                                    }
                                }
                            },
                            new Label { FontSize = 13, Text = Translate("unlock_text") },
                            CreatePriceRow("500_cards", "9.99 €", 20)
                        }
                    }
                }
            };

            unlock_game = CreateGameProduct("game_5", new Thickness(0), "game_5_name", "game_5_info");
            unlock_erotic = CreateGameProduct("game_1", new Thickness(5, 0, 0, 0), "game_1_name", "game_1_info");
            unlock_never = CreateGameProduct("game_4", new Thickness(5, 0, 0, 0), "game_4_name", "game_4_info");
            unlock_truth = CreateGameProduct("game_3", new Thickness(5, 0, 0, 0), "game_3_name", "game_3_info");
            unlock_strip = CreateGameProduct("game_2", new Thickness(5, 0, 0, 0), "game_2_name", "game_2_info");

            productsConainer = new StackLayout
            {
                Children =
                {
                    new Frame { Padding = new Thickness(0), Margin = new Thickness(0, 5, 0, 0), Content = unlock },
                    new Frame { Padding = new Thickness(0), Content = unlock_game },
                    new Frame { Padding = new Thickness(0), Content = unlock_erotic },
                    new Frame { Padding = new Thickness(0), Content = unlock_never },
                    new Frame { Padding = new Thickness(0), Content = unlock_truth },
                    new Frame { Padding = new Thickness(0), Margin = new Thickness(0, 0, 0, 10), Content = unlock_strip }
                }
            };

            var scroll = new ScrollView
            {
                Margin = new Thickness(0),
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Children =
                    {
                        new StackLayout
                        {
                            BackgroundColor = Color.FromHex("#DDDDDD"),
                            Padding = new Thickness(10, 5),
                            Children = { productsConainer }
                        }
                    }
                }
            };
            Grid.SetRow(scroll, 1);

            var grid = new Grid { BackgroundColor = Color.FromHex("#DDDDDD") };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.Children.Add(logginContainer);
            grid.Children.Add(scroll);

            Content = grid;
        }

        /// <summary>
        /// All five game rows share this layout and always show the 100-card price at default font
        /// size; only the image, its left margin and the translated name and info differ.
        /// </summary>
        private static StackLayout CreateGameProduct(string imageSource, Thickness imageMargin, string nameKey, string infoKey)
        {
            return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.White,
                Padding = new Thickness(10),
                Children =
                {
                    new Image { Source = imageSource, HeightRequest = 100, Margin = imageMargin },
                    new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Children =
                        {
                            new Label { TextColor = Color.Black, FontSize = 18, Text = Translate(nameKey) },
                            new Label { FontSize = 13, Text = Translate(infoKey) },
                            CreatePriceRow("100_cards", "3.99 €", null)
                        }
                    }
                }
            };
        }

        private static StackLayout CreatePriceRow(string cardsKey, string price, double? fontSize)
        {
            var cardsLabel = new Label
            {
                TextColor = GetResource<Color>("Orange"),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = Translate(cardsKey)
            };
            var priceLabel = new Label
            {
                TextColor = Color.Green,
                HorizontalOptions = LayoutOptions.End,
                Text = price
            };

            // Null keeps the labels' default size: the unlock row passes 20, so both its labels
            // render at 20, while game rows pass null.
            if (fontSize.HasValue)
            {
                cardsLabel.FontSize = fontSize.Value;
                priceLabel.FontSize = fontSize.Value;
            }

            return new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children = { cardsLabel, priceLabel }
            };
        }

        private static string Translate(string key)
        {
            // Resolves the key through the markup extension directly, passing no service provider.
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        private static T GetResource<T>(string key)
        {
            // A type argument that doesn't match the stored value makes the cast throw
            // InvalidCastException.
            return (T)Application.Current.Resources[key];
        }
    }
}
