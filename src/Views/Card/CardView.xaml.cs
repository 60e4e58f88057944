/*
 * Turns a card view model into a view. The card text is reformatted and the view model is bound.
 * One to four cup images are lit according to the card color. A color image is set, and a
 * translated game name is shown after a '#'.
 */
using System;
using System.Text.RegularExpressions;
using JalneVia.ViewModels.Card;
using JalneVia.Manager;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using JalneVia.Enums;

namespace JalneVia.Views.Card {
	[XamlCompilation (XamlCompilationOptions.Compile)]
	[Preserve (AllMembers = true)]
	public partial class CardView : ContentView {

		CardViewModel _viewModel;

		public CardView (CardViewModel viewModel) {
			InitializeComponent ();
			// The text is rewritten on the view model before binding, so bound controls show the
			// reformatted text.
			viewModel.Text = TransformText (viewModel.Text);
			BindingContext = this._viewModel = viewModel;
			this.SetColorAndCups ();
            // The translation key uses the game enum's numeric value; for example, value 3 gives
            // key game_3_name.
            game.Text = $"#{TranslationManager.Instance.GetTranslation($"game_{(int)_viewModel.Game}_name")}";
		}

        private String TransformText(String text) {
			text = text.Replace ("##", "\n\r\n\r");
			// Inserts a blank line before each " a)"-style marker, so "Pick a) one" becomes
			// "Pick\r\n\r\n a) one".
			text = Regex.Replace (text, " [a-z][)]", "\r\n\r\n$0");
			return text;
        }

        private void SetColorAndCups() {
            // Colors not matched here leave every cup at its initial opacity.
            switch (_viewModel.Color) {
                case CardColor.Green: 
                    Copa1.Opacity = 1;
                    break;
                case CardColor.Blue:
                    Copa1.Opacity = 1;
                    Copa2.Opacity = 1;
                    break;
                case CardColor.Red:
                    Copa1.Opacity = 1;
                    Copa2.Opacity = 1;
                    Copa3.Opacity = 1;
                    break;
                case CardColor.Black:
                    Copa1.Opacity = 1;
                    Copa2.Opacity = 1;
                    Copa3.Opacity = 1;
                    Copa4.Opacity = 1;
                break;
            }
            colorImage.Source = "color_" + (int)_viewModel.Color;
        }
	}
}
