/*
 * Builds the login screen and runs the sign-in: saved credentials from ISaveAndLoad prefill the
 * entries, and the login button disables itself, sets IsBusy and awaits OnLoginButtonClicked. That
 * method calls App.LogInAsync; a non-empty token replaces the stored credentials, resets holdings
 * and stock prices and installs MainMasterDetailPage, and SetError then shows the user's Error
 * text and re-enables the button. The demo button skips login by filling App state for a demo
 * user, and further buttons open the contact form, a phone URI, a photo page or an onboarding
 * link. Both constructors call CreatePage, which reads DisconectError, so that field must be set
 * first.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Belroza.Model.General;
using Belroza.Model.UI;
using Belroza.Mobile.Services.Security;
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Mobile.UI.Connectivity;
using Belroza.Mobile.UI.CustomControls;
using Belroza.Mobile.UI.Forms.Main;
using Belroza.Mobile.UI.Forms.Test;
using Belroza.Mobile.UI.UI;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.Forms.User
{
	public class LoginPage : BaseContentPage
    {
        /// <summary>
        /// Hidden until SetError or the disconnected constructor gives it text.
        /// </summary>
        Label _errorLabel;
        /// <summary>
        /// Read only by LoadPassword, which looks up a saved password by username in its records.
        /// </summary>
        PasswordModel _passwords;
        Switch _rememberPassword;

        CustomEntry _username;
        CustomEntry _password;
        CustomEntry _idNumber;

		/// <summary>
		/// Read by CreatePage to show the "sessionEnd" text when the page is built.
		/// </summary>
		public bool DisconectError;

        Button loginButton;

		public LoginPage()
		{
			// Only this constructor clears App.Demo; the disconnected overload leaves it as it is.
			App.Demo = false;
			CreatePage();
			BackgroundColor = Color.Red;
		}

		/// <summary>
		/// Sets DisconectError before CreatePage runs, because CreatePage reads it while building
		/// the error label.
		/// </summary>
		public LoginPage(bool disconected)
		{
			DisconectError = true;
			CreatePage();
			BackgroundColor = Color.Red;
		}

        public void CreatePage()
		{
            // A missing setting converts to false, which hides the id number entry below.
            var newLogin = Convert.ToBoolean(Services.Settings.SysVar.GetClient("newLogin"));

            loginButton = new Button
            {
                Text = GetText("logInButton"),
                TextColor = GetUIColor("logInButtonTextColor"),
                BackgroundColor = GetUIColor("logInButtonBackColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            _username = new CustomEntry(GetUIProperty("fontColor"))
            {
                Placeholder = GetText("userLabel"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = GetUIColor("fontColor"),
            };
            _idNumber = new CustomEntry(GetUIProperty("fontColor"))
            {
                Placeholder = GetText("idNumber"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = GetUIColor("fontColor"),
                Keyboard = Keyboard.Numeric
            };

            // The hidden entry still receives any saved id number, and its text is still passed to
            // App.LogInAsync.
            if (!newLogin) _idNumber.IsVisible = false;

            _password = new CustomEntry(GetUIProperty("fontColor"))
            {
                Placeholder = "Contraseña",
				IsPassword = true,
                TextColor = Color.FromHex(GetUIProperty("fontColor"))
            };

            _errorLabel = new Label
			{
				TextColor = Color.Red,
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				IsVisible = false
			};

			if (DisconectError)
			{
				_errorLabel.Text = GetText("sessionEnd");
                _errorLabel.IsVisible = true;
			}

			// Its state decides in OnLoginButtonClicked whether credentials are saved after a
			// successful login.
			_rememberPassword = new Switch
			{
				HorizontalOptions = LayoutOptions.End
			};

            //Login Options
            Button demoButton = new Button
            {
                Text = "Ver Demo",
                TextColor = GetUIColor("logInButtonTextColor"),
                BackgroundColor = GetUIColor("logInButtonBackColor"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            demoButton.Clicked += (sender, args) => {
                try
                {
                    // Demo mode uses a fixed account number and a user with an empty token and no
                    // stock accounts; nothing of an earlier session is kept.
                    App.AppInfo.AccountNumber = 999999;
                    App.Demo = true;
                    App.CurrentUser = new Services.Security.User
                    {
                        Token = string.Empty,
                        Opera = true,
                        AvailableStockAccounts = new System.Collections.Generic.List<StockAccountInformation>()
                    };
                    App.Token = App.CurrentUser.Token;
                    App.AvailableStockAccounts = App.CurrentUser.AvailableStockAccounts;
                    App.Contacts = new Models.User.ContactsModel { Result = new Models.User.Contacts() };
                    App.Holdings = new System.Collections.Generic.List<Models.General.Holding>();
                    StockPrices.Stocks = new System.Collections.ObjectModel.ObservableCollection<Models.Queries.DiaryResultModel>();

                    // Setting MainPage replaces the whole page tree, so the login page is dropped
                    // rather than left underneath.
                    Xamarin.Forms.Application.Current.MainPage = new MainMasterDetailPage();
                }
                catch (Exception ex)
                { }
            };

            // Shown only when a "ContactUrl" is configured, since the Contact page sends to that
            // URL.
            Button contactButton = new Button
            {
                Text = "Contacto",
                TextColor = GetUIColor("logInButtonTextColor"),
                BackgroundColor = GetUIColor("logInButtonBackColor"),
                IsVisible = !string.IsNullOrEmpty(Services.Settings.SysVar.GetUrl("ContactUrl")),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            contactButton.Clicked += (sender, args) => {
                Navigation.PushModalAsync(new Contact());
            };

            // Shown only when "CallPhone" is set; the click passes that value to new Uri, so it
            // must parse as an absolute URI.
            Button phoneButton = new Button
            {
                Text = "Teléfono",
                TextColor = GetUIColor("logInButtonTextColor"),
                BackgroundColor = GetUIColor("logInButtonBackColor"),
                IsVisible = !string.IsNullOrEmpty(Services.Settings.SysVar.GetUrl("CallPhone")),
                HorizontalOptions = LayoutOptions.EndAndExpand
            };

            phoneButton.Clicked += (sender, args) => {
                Device.OpenUri(new Uri(Services.Settings.SysVar.GetUrl("CallPhone")));
            };
            
            loginButton.Clicked += async (s, e) =>
			{
                // Disabling first blocks repeated clicks; SetError is what enables the button
                // again.
                loginButton.IsEnabled = false;
                IsBusy = true;
				// OnLoginButtonClicked is awaited, so a failure of the login call is shown here
				// and the button comes back.
				try { await OnLoginButtonClicked(); }
                catch (Exception exc)
                {
                    // Reached when App.LogInAsync or anything else before navigation throws;
                    // SetError also re-enables the button.
                    IsBusy = false;
                    SetError("Ha ocurrido un error, por favor intente nuevamente.");
                }
			};

			BaseButton scanButton = new BaseButton("Scan", UIStyle.File, true)
			{
			};

			scanButton.Clicked += async (s, e) => {
                // Pushes the TakePhoto page modally on top of the login page.
                await Navigation.PushModalAsync(new TakePhoto());
			};

            // Both values come from the platform service registered for ISaveAndLoad and prefill
            // the entries below.
            var password = DependencyService.Get<ISaveAndLoad>().Password;
            var userName = DependencyService.Get<ISaveAndLoad>().UserName;
            var idNumber = string.Empty;

            // Reading the id number is wrapped separately, so a failure there leaves it empty
            // without losing the username and password.
            try
            {
                idNumber = DependencyService.Get<ISaveAndLoad>().IdNumber;
            }
            catch (Exception ex) { }

            _password.Text = password;
            _username.Text = userName;
            _idNumber.Text = idNumber;

            // A stored password means the user chose to be remembered last time, so the switch
            // starts on and the next login saves again.
            if (!string.IsNullOrEmpty(password)) _rememberPassword.IsToggled = true;

			Image image = new Image
			{
                Source = "login_back.png",
				Aspect = Aspect.Fill
			};

			StackLayout buttonSection = new StackLayout();

			// The onboarding link is added only when its text is configured; clicking opens the
			// "Onboarding" URL.
			if (!string.IsNullOrEmpty(GetText("Onboarding")))
			{
                BaseButton onboardingButton = new BaseButton(GetText("Onboarding"), UIStyle.Link, true)
                {
                    BackgroundColor = Color.FromHex(GetUIProperty("backgroundColor")),
                    TextColor = Color.FromHex(GetUIProperty("fontColor"))
                };
				onboardingButton.Clicked += (sender, args) =>
				{
					Device.OpenUri(new Uri(Services.Settings.SysVar.GetUrl("Onboarding")));
				};
				buttonSection.Children.Add(onboardingButton);
			}

			AbsoluteLayout layout = new AbsoluteLayout
			{
			};
			// Proportional bounds (0, 0, 1, 1) with AbsoluteLayoutFlags.All stretch the background
			// image over the whole layout; the form added next uses the same bounds and is drawn
			// above it.
			layout.Children.Add(image, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

			layout.Children.Add(new StackLayout
			{
				Padding = new Thickness(5, 2, 5, 2),
				BackgroundColor = string.IsNullOrEmpty(GetUIProperty("backgroundColor")) ? Color.Transparent : Xamarin.Forms.Color.FromHex(GetUIProperty("backgroundColor")),
				Children =
				{
					new StackLayout
					{
						VerticalOptions = new LayoutOptions (LayoutAlignment.Center, true),
						Children =
						{
							new Image
							{
                                Source = "logo.png",
							},
							new StackLayout
							{
								HorizontalOptions = new LayoutOptions(LayoutAlignment.Fill, true),
								Padding = new Thickness (Convert.ToInt16(GetUIProperty("logBoxHorizontalPadding")),0),
								Children =
								{
									noConnectionLayout,
									_idNumber,
									_username,
									_password,
									loginButton,
									_errorLabel,
									new StackLayout
									{
										Orientation = StackOrientation.Horizontal,
										HorizontalOptions = LayoutOptions.CenterAndExpand,
										Children =
										{
											new Label
											{
												Text = GetText("keepLogIn"),
												FontSize = UIHelper.GetFontSize(),
												TextColor = Color.FromHex(GetUIProperty("fontColor")),
												HorizontalOptions = LayoutOptions.Start
											},
											_rememberPassword
										}
									},
									buttonSection
								}
							}
						}
					},
					new StackLayout
					{
						VerticalOptions = LayoutOptions.End,
						Margin = new Thickness(0, 2),
						HorizontalOptions = LayoutOptions.CenterAndExpand,
						Children =
						{
							new StackLayout
							{
								// Demo, contact, phone and scan share one horizontal row; buttons
								// hidden by their IsVisible settings take no space.
								Orientation = StackOrientation.Horizontal,
								HorizontalOptions = LayoutOptions.FillAndExpand,
								Children = { demoButton, contactButton, phoneButton, scanButton }
							}
						}
					},
					new Label
					{
						Text = GetText("bottomLegend"),
						HorizontalTextAlignment = TextAlignment.Center,
						TextColor = GetUIColor("fontColor"),
						FontSize = 10
					},
					new Label
					{
						Text = BaseHelpers.Const.Version,
						TextColor = UIHelper.GetDisabledColor(),
						FontSize = 10,
						HorizontalTextAlignment = TextAlignment.End,
						HorizontalOptions = LayoutOptions.End
					}
				}
            }, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            
            Content = layout;
		}

        /// <summary>
        /// Each null argument falls back to the matching control, so the click handler can call it
        /// with no arguments while another caller may pass values directly.
        /// </summary>
        async Task OnLoginButtonClicked(string username = null, string pass = null, bool? toggled = null, string idNumber = null)
        {
            if (username == null) {
                username = _username.Text;
            }

            if (pass == null) {
                pass = _password.Text;
            }

            if (idNumber == null) {
                idNumber = _idNumber.Text;
            }

            if (toggled == null) {
                toggled = _rememberPassword.IsToggled;
            }

            // Shows the error and sends nothing with empty values.
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(pass)) {
                IsBusy = false;
                SetError("Usuario y/o contraseña incorrecto.");
                return;
            }

            // The returned user's Token decides success below and its Error text is shown at the
            // end; idNumber is passed even when empty.
            Services.Security.User user = await App.LogInAsync(username, pass, idNumber);

			var credentials = DependencyService.Get<ISaveAndLoad>();
            
            if (!string.IsNullOrEmpty(user.Token))
			{
				// Stored credentials are deleted on every successful login and saved again only
				// when the switch is on, so turning it off forgets them.
				credentials.DeleteCredentials();
                if(toggled.Value)
				{
                    // Saves the entries' current text together with idNumber.
                    credentials.SaveCredentials(_username.Text, _password.Text, idNumber);
				}

                try
                {
                    App.Holdings = new System.Collections.Generic.List<Models.General.Holding>();
                    StockPrices.Stocks = new System.Collections.ObjectModel.ObservableCollection<Models.Queries.DiaryResultModel>();
					// The assignment's value is the new MainMasterDetailPage, so the same instance
					// becomes MainPage and is also pushed modally.
					await Navigation.PushModalAsync(Xamarin.Forms.Application.Current.MainPage = new MainMasterDetailPage());
				}
                catch (Exception ex)
                {
                    IsBusy = false;
                    SetError("Ha ocurrido un error, por favor intente nuevamente.");
                    // Returns before SetError(user.Error), so the generic message stays visible.
                    return;
                }

                IsBusy = false;
			}
            else
			{
                // A failed login only re-enables the button here; the reason comes from user.Error
                // below.
                IsBusy = false;
                loginButton.IsEnabled = true;
			}

			// After a success an empty Error hides the label, otherwise its text is shown; in both
			// cases SetError enables the login button.
			SetError(user.Error);
        }

		void LoadPassword(object sender, EventArgs e)
		{
            // Matches each record's Number against the typed username; no match leaves the
            // password and switch unchanged.
            var credential = _passwords.PasswordRecords.FirstOrDefault(x => x.Number == _username.Text);
			if (credential != null)
			{
				_password.Text = credential.Password;
				_rememberPassword.IsToggled = true;
			}
		}

		/// <summary>
		/// Null or empty text hides the label and any other text shows it; the login button is
		/// enabled again on every call, which is how the failure paths hand control back.
		/// </summary>
		void SetError(string error)
		{
			_errorLabel.Text = error;
            _errorLabel.IsVisible = !string.IsNullOrEmpty(error);

            loginButton.IsEnabled = true;
		}
    }
}
