/*
 * Builds a game picker page: owned games appear as checkable rows, and games listed in the app
 * settings but not owned appear dimmed inside a grey box that opens the Shop modal. Each time the
 * page appears, DrawGames rebuilds every row and refills _checkBoxList, then ClearChecked unchecks
 * that fresh list. Tapping a row toggles the checkbox whose ClassId equals the row's id.
 * OnButtonClicked gathers the checked ids and hands them to RootPage.PlayGame, or shows an alert
 * when none are checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using JalneVia.Controls;
using JalneVia.Manager;

namespace JalneVia.Views.GameSelector
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GameSelectorView : ContentPage
	{
		/// <summary>
		/// Holds only the checkboxes of the trial row and of owned games, since locked rows get no
		/// checkbox and so can never be selected; DrawGames replaces it on every appearance.
		/// </summary>
		List<CheckBox> _checkBoxList;

		/// <summary>
		/// Cast with as, so this is null when the application's MainPage is of another type.
		/// </summary>
		MainPage RootPage => Application.Current.MainPage as MainPage;

		public GameSelectorView ()
		{
			InitializeComponent();
		}

		protected override void OnAppearing()
		{
			DrawGames();

			// Must follow DrawGames so it walks the newly built checkboxes rather than the
			// previous appearance's list.
			ClearChecked();
		}

		private void DrawGames()
		{
			_checkBoxList = new List<CheckBox>();

			gamesContent.Children.Clear();

			var userGamesIds = UserManager.GetUserGameList();

			if (userGamesIds == null || !userGamesIds.Any())
			{
				gamesContent.Children.Add(GetTrialButton());
				// A null list is turned into an empty one because the owned ids are enumerated
				// below and passed to Except.
				userGamesIds = userGamesIds ?? new List<int>();
			}

			//get user games
			foreach (var userGameId in userGamesIds.OrderByDescending(o => o == 5))
			{
				// The ordering key is o == 5, and descending puts true first while the stable sort
				// keeps the rest in order, so owned ids [3,5,7] render as 5, 3, 7.
				gamesContent.Children.Add(GetGameLayout(userGameId.ToString(), true));
			}

			// Each comma-separated entry goes through int.Parse, which throws on a blank or
			// non-numeric entry such as one left by a trailing comma; parsing runs lazily when Any
			// or Except enumerates it.
			var availableGames = App.AppSettings.AvailGamesId.Split(',').Select((string s) => int.Parse(s));

			//get available show cases
			if (availableGames != null && availableGames.Any())
			{
				// Except yields distinct ids that are not owned; for settings "1,2,5" and owned
				// [2] it gives 1 and 5, which render as 5, 1.
				var gamesToUnlock = availableGames.Except(userGamesIds);

				//Box to Shop in case exists blocked games
				if (gamesToUnlock.Any())
				{
					var layoutGames = new StackLayout();
					
					layoutGames.BackgroundColor = Color.FromHex("#ddd");
					layoutGames.Padding = 10;
					layoutGames.Margin = new Thickness(){ Top = 10 };

					layoutGames.Children.Add(GetButtonUnlock());

					foreach (var gameId in gamesToUnlock.OrderByDescending(o => o == 5))
					{
						layoutGames.Children.Add(GetGameLayout(gameId.ToString(), false));
					}

					gamesContent.Children.Add(layoutGames);
					
					// A tap anywhere on the grey box opens the shop, in addition to the unlock
					// button at its top.
					var TapGestureRecognizer = new TapGestureRecognizer();
					TapGestureRecognizer.Tapped += (sender, e) =>
					{
						onStoreClicked();
					};
					layoutGames.GestureRecognizers.Add(TapGestureRecognizer);
				}
			}
		}

		private async void onStoreClicked()
		{
			await Navigation.PushModalAsync(new Shop());
		}

		private Button GetButtonUnlock()
		{
			//Button Unlock 
			var btn = new Button
			{
				Text = TranslationManager.Instance.GetTranslation("unlock").ToUpper(),
				TextColor = Color.FromHex("#555"),
				BackgroundColor = Color.FromHex("#a5cb8f")
			};

			// The handler calls onStoreClicked without awaiting it; onStoreClicked awaits the
			// modal push itself.
			btn.Clicked += async (sender, args) =>
			{
				onStoreClicked();
			};

			return btn;
		}

		#region Game Layout

		private StackLayout GetTrialButton()
		{
			StackLayout layout = new StackLayout();
			layout.Orientation = StackOrientation.Horizontal;
			layout.Padding = 10;
			layout.BackgroundColor = Color.FromHex("#ffffff");
			var TapGestureRecognizer = new TapGestureRecognizer();
			TapGestureRecognizer.Tapped += (sender, e) =>
			{
				selectCheckGame("0");
			};
			layout.GestureRecognizers.Add(TapGestureRecognizer);

			// ClassId "0" matches the selectCheckGame("0") tap above, and GetCheckedGames parses
			// it to 0, so a checked trial row reaches PlayGame as game 0.
			var chkBox = new CheckBox() { Color = (Color)Application.Current.Resources["Orange"], ClassId = "0" };
			_checkBoxList.Add(chkBox);
			layout.Children.Add(chkBox);

			StackLayout layout2 = new StackLayout();
			layout2.Orientation = StackOrientation.Vertical;

			var lblname = new Label()
			{
				FontSize = 18,
				Text = string.Format(TranslationManager.Instance.GetTranslation("trial_name")),
				TextColor = (Color)Application.Current.Resources["PrimaryDarkColor"]

			};

			var lblInfo = new Label()
			{
				Text = string.Format(TranslationManager.Instance.GetTranslation("trial_info")),
			};

			layout2.Children.Add(lblname);
			layout2.Children.Add(lblInfo);

			var image = new Image()
			{
				Source = "copa_1",
				VerticalOptions = new LayoutOptions()
				{
					Alignment = LayoutAlignment.Center
				},
				HeightRequest = 100
			};

			layout.Children.Add(layout2);
			layout.Children.Add(image);

			return layout;
		}

		/// <summary>
		/// The id builds the translation keys game_{id}_name and game_{id}_info and the image
		/// source game_{id}. Active rows get a checkbox; inactive rows get a lock icon and 0.3
		/// opacity, and their tap finds no checkbox, so it does nothing.
		/// </summary>
		private Frame GetGameLayout(string id, bool active)
		{
			StackLayout layout = new StackLayout();
			layout.Orientation = StackOrientation.Horizontal;
			layout.Padding = 10;
			layout.BackgroundColor = Color.FromHex("#ffffff");
			layout.HorizontalOptions = new LayoutOptions()
			{
				Expands = true,
				Alignment = LayoutAlignment.Fill
			};

			var TapGestureRecognizer = new TapGestureRecognizer();
			TapGestureRecognizer.Tapped += (sender, e) =>
			{
				selectCheckGame(id);
			};

			layout.GestureRecognizers.Add(TapGestureRecognizer);

			if (!active)
			{
				layout.Opacity = 0.3;
			}

			if (active)
			{
				var chkBox = new CheckBox() { Color = (Color)Application.Current.Resources["Orange"], ClassId = id };
				_checkBoxList.Add(chkBox);
				layout.Children.Add(chkBox);
			}
			else
			{
				var lockImg = new Image()
				{
					Source = "lock",
					HeightRequest = 20,
					Margin = new Thickness() { Right = 10 }
				};

				layout.Children.Add(lockImg);
			}

			//definicao do layout
			StackLayout gameLayout = new StackLayout()
			{
				Orientation = StackOrientation.Vertical,
				HorizontalOptions = new LayoutOptions()
				{
					Expands = true,
					Alignment = LayoutAlignment.Fill
				}
			};

			var lblName = new Label()
			{
				FontSize = 18,
				Text = string.Format(TranslationManager.Instance.GetTranslation("game_" + id + "_name")),
				TextColor = (Color)Application.Current.Resources["PrimaryDarkColor"]

			};

			var lblInfo = new Label()
			{
				Text = string.Format(TranslationManager.Instance.GetTranslation("game_" + id + "_info")),
			};

			gameLayout.Children.Add(lblName);
			gameLayout.Children.Add(lblInfo);

			var image = new Image()
			{
				Source = "game_" + id,
				VerticalOptions = new LayoutOptions()
				{
					Alignment = LayoutAlignment.Center
				},
				HorizontalOptions = new LayoutOptions()
				{
					Alignment = LayoutAlignment.End
				},
				HeightRequest = 100
			};

			layout.Children.Add(gameLayout);
			layout.Children.Add(image);

			return new Frame { Padding = 0, Content = layout };
		}

		#endregion

		private void selectCheckGame(string id)
		{
			// Find returns the first checkbox with this ClassId, or null for an id with no
			// checkbox, in which case the tap is ignored.
			var chk = _checkBoxList.Find(x => x.ClassId == id);

			if (chk != null) {
				if(chk.IsChecked)
				{
					chk.IsChecked = false;
				}
				else
				{
					chk.IsChecked = true;
				}
			}
		}
		
		public async void OnButtonClicked(object sender, EventArgs e)
		{
			// The checked ids come out in display order: the trial row first, then owned games
			// with 5 leading.
			var checkedGames = GetCheckedGames();

			if (checkedGames.Any())
			{
				RootPage.PlayGame(checkedGames);
			}
			else
			{
				await DisplayAlert(TranslationManager.Instance.GetTranslation("attention"), TranslationManager.Instance.GetTranslation("select_game"), "Ok");
			}
		}

		/// <summary>
		/// Clears all Content selection
		/// </summary>
		private void ClearChecked()
		{
			foreach (CheckBox cb in _checkBoxList)
				cb.IsChecked = false;
		}

		private List<int> GetCheckedGames()
		{
			var lsChecked = new List<int>();

			foreach (CheckBox cb in _checkBoxList)
			{
				int i;

				// TryParse skips any checked box whose ClassId is not an integer instead of
				// throwing.
				if (cb.IsChecked && int.TryParse(cb.ClassId, out i))
				{
					lsChecked.Add(i);
				}
			}

			return lsChecked;
		}
	}
}
