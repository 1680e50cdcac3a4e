/*
 * Acts as the application root: it keeps the session in static fields, chooses the first page at
 * start-up and swaps the detail pane of the master-detail page as the user navigates. The
 * constructor registers a connectivity handler and runs StartApplication. StartApplication loads
 * settings from the server or from a saved copy, then tries an automatic login with stored
 * credentials, and shows the main page, the login page or the no-connection page. The navigation
 * helpers cast Current.MainPage to MainMasterDetailPage and record visited pages in Pages, which
 * GoBack pops. LogIn and LogInAsync fill the static user state through LoadUserData, and LogOut
 * and SessionEnd reset the history and return to a login page.
 */
using Belroza.Model.General;
using Belroza.Mobile.Services.Connectivity;
using Belroza.Mobile.Services.Menu;
using Belroza.Mobile.Services.Orders;
using Belroza.Mobile.Services.Security;
using Belroza.Mobile.Services.Settings;
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Mobile.UI.Forms.Main;
using Belroza.Mobile.UI.Forms.Orders;
using Belroza.Mobile.UI.Forms.Prices;
using Belroza.Mobile.UI.Forms.Queries.AccountBrief;
using Belroza.Mobile.UI.Forms.Test;
using Belroza.Mobile.UI.Forms.User;
using Belroza.Mobile.UI.Models;
using Belroza.Mobile.UI.Models.Auth;
using Belroza.Mobile.UI.Models.General;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Belroza.Mobile.UI
{
	public class App:Application
	{
        /// <summary>
        /// Replaced with the logged-in user's accounts by LoadUserData, which also resets Holdings
        /// to an empty list at each login.
        /// </summary>
        public static List<StockAccountInformation> AvailableStockAccounts = new List<StockAccountInformation>();
        public static List<Holding> Holdings = new List<Holding>();

        /// <summary>
        /// Navigation history with the newest entry last; SetPageHistory skips names already
        /// present, while SetOrderPage and SetPricePage append directly.
        /// </summary>
        public static List<PageHistory> Pages { get; set; }
        public static string Term { get; set; }
        /// <summary>
        /// Assigned in the constructor so that static helpers can reach MainPage and the instance
        /// methods.
        /// </summary>
        public static App Current;
        public static User CurrentUser { get; set; }
        public static string Panel { get; set; }
        /// <summary>
        /// Remembered by SetPricePage so that a call with a null menu item reopens the panel shown
        /// last.
        /// </summary>
        public static CustomPricesMenuItem lastPanel = null;
        /// <summary>
        /// Copied from the user by LoadUserData; it stays empty until a login has run.
        /// </summary>
        public static string Token = string.Empty;
        public static AppModel AppInfo = new AppModel();
        /// <summary>
        /// Starts with an empty Contacts result so readers get an object before login; LoadUserData
        /// keeps the current value when the contacts response deserializes to null.
        /// </summary>
        public static Models.User.ContactsModel Contacts { get; set; } = new Models.User.ContactsModel { Result = new Models.User.Contacts() };
        

        public static bool Demo = false;

        public App()
        {

            
            Current = this;
            
            // History starts empty; GoBack with no entries offers to close the app instead of
            // navigating.
            Pages = new List<PageHistory>();

            // Connectivity changes are shown on the current MainPage when it is a BaseContentPage;
            // otherwise on the last page in the history, if there is one.
            CrossConnectivity.Current.ConnectivityChanged += (sender, args) =>
            {
                Page page = this.MainPage;
                BaseContentPage contentPage = null;
                if (page is BaseContentPage) contentPage = (BaseContentPage)page;
                else
                {
                    contentPage = Pages.LastOrDefault()?.Page as BaseContentPage;
                }
                if (contentPage == null) return;
                // Going offline shows the page's no-connection layout and calls its NoConnection
                // hook; reconnecting hides the layout and starts Connection without awaiting it.
                if (!args.IsConnected)
                {
                    contentPage.noConnectionLayout.IsVisible = true;
                    contentPage.NoConnection();
                }
                else
                {
                    contentPage.noConnectionLayout.IsVisible = false;
                    contentPage.Connection().ConfigureAwait(continueOnCapturedContext: true);

                }
            };
            // The task is not awaited; StartApplication awaits nothing, so its body runs while the
            // constructor is still executing.
            StartApplication().ConfigureAwait(continueOnCapturedContext: true);
        }
        /// <summary>
        /// Requests settings from Const.SettingsUrl followed by company and version, and returns
        /// true only when some settings text is found and passed to ApplicationSetup.Bootstrap.
        /// </summary>
        public static bool GetSettings(string company, string version)
        {
            var json = JsonConvert.DeserializeObject<dynamic>(ConnectionService.Get(Const.SettingsUrl + company + version));
            var result = string.Empty;

            //si el cliente no tiene acceso a internet verifico si me guardo alguna configuracion previa y los datos de usuario
            if (json == null)
            {
                result = DependencyService.Get<ISaveAndLoad>().LoadText("Settings");
                
            }
            else
            {
                // The settings string sits at fields.S.stringValue in the response; it is saved
                // under "Settings" so that a later start without a response can reuse it.
                result = json.fields.S.stringValue.ToString();
                DependencyService.Get<ISaveAndLoad>().SaveText("Settings", result);
            }


            // Neither a response nor a saved copy means there are no settings, and
            // StartApplication then shows NoConnectionPage.
            if (string.IsNullOrEmpty(result)) return false;

            ApplicationSetup.Bootstrap(result);
            return true;
        }

        async Task StartApplication()
        {
            try
            {
                if (!GetSettings(Const.Company, Const.Version))
                    Device.BeginInvokeOnMainThread(() =>
                   {
                       MainPage = new NoConnectionPage();
                   });
                else
                {
                    // Automatic login needs all three stored values; if reading IdNumber throws,
                    // it stays empty and the user lands on the login page.
                    var password = DependencyService.Get<ISaveAndLoad>().Password;
                    var username = DependencyService.Get<ISaveAndLoad>().UserName;
                    var idNumber = string.Empty;

                    try
                    {
                        idNumber = DependencyService.Get<ISaveAndLoad>().IdNumber;
                    }
                    catch (Exception ex)
                    {
                    }

                    if (!string.IsNullOrEmpty(password) && !string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(idNumber))
                    {
                        // A login that returns an empty token counts as failed.
                        if (!string.IsNullOrEmpty(LogIn(username, password, idNumber).Token))
                        {
                            MainPage = new MainMasterDetailPage();
                        }
                        else
                        {
                            MainPage = new LoginPage();
                        }
                    }
                    else
                    {
                        MainPage = new LoginPage();
                    }
                }
               

            }
            catch (Exception ex)
            {
                // Settings that can't be read or a failed login leave the retry page on screen.
                MainPage = new NoConnectionPage();
            }
        }

        protected override void OnStart()
		{
		}

		protected override void OnSleep()
		{
		}

		protected override void OnResume()
		{
		}

		public void SetLoginPage()
		{
			MainPage = new LoginPage();
		}

		/// <summary>
		/// Opens a new OrdersPage in the detail pane and prefills its order; optional arguments
		/// left null keep the page's own defaults.
		/// </summary>
		public static void SetOrderPage(string ticker, int orderNumber = 0, decimal? quantity = null, decimal? price = null, decimal? amount = null, bool? buy = null, int? term = null)
		{
			var master = App.Current.MainPage as MainMasterDetailPage;
			var page = new PageHistory("OrdersPage", new OrdersPage());
			App.Pages.Add(page);
			master.Detail = new NavigationPage(page.Page);
			var model = page.Page as OrdersPage;

			model.Model.Order.Ticker = ticker;
			model.Model.Order.OrderNumber = orderNumber;
			if (quantity.HasValue) model.Model.Order.Quantity = quantity.Value;
			if (price.HasValue) model.Model.Order.Price = price.Value;
			if (amount.HasValue) model.Model.Order.Import = amount.Value;
			// SetOperation receives the negation of buy, so buy = true passes false.
			if (buy.HasValue) model.SetOperation(!buy.Value);
			if (term.HasValue)
			{
				// term is one-based while TermIndex and SelectedIndex are zero-based, so term 2
				// selects index 1.
				model.Model.Order.TermIndex = term.Value - 1;
				model.termDropDown.SelectedIndex = term.Value - 1;
			}

			// For an option ticker the term is forced to index 1, overriding any term argument.
			if (OrderService.IsOption(ticker))
			{
				model.Model.Order.TermIndex = 1;
				model.termDropDown.SelectedIndex = 1;
			}
		}

		public static async Task SetPricePage(CustomPricesMenuItem item)
		{
			// If both item and lastPanel are null, ChangePanel receives null.
			if (item == null && lastPanel != null) item = lastPanel;
			var master = App.Current.MainPage as MainMasterDetailPage;
			var page = new PageHistory("PricesPage", new PricesPage());
			App.Pages.Add(page);
			master.Detail = new NavigationPage(page.Page);
			var prices = page.Page as PricesPage;
			prices.Stocks.Clear();
			lastPanel = item;
			await prices.ChangePanel(item);

		}

		public static void SetAccountBrief()
		{
			var master = App.Current.MainPage as MainMasterDetailPage;
			var page = new AccountBrief();
			App.SetPageHistory("AccountBrief", page);
			master.Detail = new NavigationPage(page);
		}

		/// <summary>
		/// Creates the page from its type name through TypeHelper; the same name serves as the
		/// history key that GoBack passes back here.
		/// </summary>
		public static void SetPage(string typeString)
		{
			var master = App.Current.MainPage as MainMasterDetailPage;
			var page = TypeHelper.CreatePage(typeString);
			App.SetPageHistory(typeString, page);
			master.Detail = new NavigationPage(page);
		}

        /// <summary>
        /// Sets Detail as given, with no NavigationPage wrapper and no history entry.
        /// </summary>
        public static void ActivatePage(Page page)
        {
            var master = App.Current.MainPage as MainMasterDetailPage;
            master.Detail = page;
        }


        public static void SetPage<T>(string typeString, T model)
		{
			var master = App.Current.MainPage as MainMasterDetailPage;
			// The model is passed as the constructor argument, so the named type needs a public
			// constructor that accepts it.
			var page = (Page)Activator.CreateInstance(TypeHelper.GetType(typeString), model);
			App.SetPageHistory(typeString, page);
			master.Detail = new NavigationPage(page);
		}

		/// <summary>
		/// Example: with three entries the last is removed and a fresh instance of the new last
		/// page is built by name, and SetPage adds no duplicate; with one entry the user is asked
		/// to log out and the entry stays until they accept.
		/// </summary>
		public static void GoBack()
		{
			var count = App.Pages.Count();

            if(count == 0)
            {
                CloseApp();
            }
            else {
                if (count == 1)
                {
                    LogOut();
                    return;
                }

                App.Pages.RemoveAt(count - 1);
                App.SetPage(App.Pages.Last().Name);
            }

		}

		/// <summary>
		/// Cerrar aplicacion
		/// </summary>
		public static void CloseApp()
		{
            // The confirmation is shown on MainPage cast to LoginPage; the platform ICloseApp
            // service shuts down only when the user accepts.
            var page = App.Current.MainPage as LoginPage;
            page.DisplayAlert("Salir", "Esta seguro que desea cerrar la aplicación?", "Aceptar", "Cancelar").ContinueWith
                (
               r =>
               {
                   if (r.Result)
                   {
                       Device.BeginInvokeOnMainThread((() =>
                       {
                           DependencyService.Get<ICloseApp>().ShutDown();
                       }));
                   }
               }
            );

        }
		/// <summary>
		/// Cerrar sesion
		/// </summary>
		public static void LogOut()
		{
			var page = App.Current.MainPage as MainMasterDetailPage;

			// The continuation may run off the UI thread, so the switch to the login page is
			// posted back to the main thread.
			page.DisplayAlert("Salir", "Esta seguro que desea salir de la aplicación?", "Aceptar", "Cancelar").ContinueWith(r =>
			{
				if (r.Result)
				{
					// Accepting clears the selected account number and the history before the
					// login page appears.
					AppInfo.AccountNumber = 0;
					App.Pages = new List<PageHistory>();
					Device.BeginInvokeOnMainThread((() =>
					{
						Current.SetLoginPage();
					}));
				}
			});
		}

		/// <summary>
		/// Callable from any thread, because the page change is posted to the main thread.
		/// </summary>
		public static void SessionEnd()
		{
			Device.BeginInvokeOnMainThread((() =>
			{
				Current.SetSessionEnd();
			}));
		}

		public void SetSessionEnd()
		{
			// As after "Salir", the next login starts with an empty history.
			App.Pages = new List<PageHistory>();
			MainPage = new LoginPage(true);
		}

		public static async Task<User> LogInAsync(string username, string password, string idNumber)
		{
			return LoadUserData(await Security.LoginAsync(username, password, idNumber));
		}

		public static User LogIn(string username, string password, string idNumber)
		{
			return LoadUserData(Security.Login(username, password, idNumber));
		}

		/// <summary>
		/// Publishes the user into static state: the token, the accounts, the first account's
		/// number as the current account, empty holdings, and contacts fetched with the token. An
		/// exception inside the try, such as First on an empty account list, stops the remaining
		/// steps, but the user is still returned.
		/// </summary>
		private static User LoadUserData(User user)
		{
            CurrentUser = user;
            Token = user.Token;
            AvailableStockAccounts = user.AvailableStockAccounts;
            try
            {
                AppInfo.AccountNumber = user.AvailableStockAccounts.First().Number;
                Holdings = new List<Holding>();
                if (!string.IsNullOrEmpty(user.Token))
                    Contacts = JsonConvert.DeserializeObject<Models.User.ContactsModel>(ConnectionService.Post(SysVar.GetUrl("Contactos"), user.Token,
                        new System.Net.Http.FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("id", user.IdNumber) }))) ?? Contacts;

                DependencyService.Get<ISaveAndLoad>().LoadText(Const.RegistrationToken);
            }
            catch (Exception ex)
            {
            }
            
			return user;
		}

        /// <summary>
        /// A null Opera flag counts as true.
        /// </summary>
        public static bool Opera()
        {
            
            if (CurrentUser.Opera == null) return true;
            else { return (bool)CurrentUser.Opera; }

        }

        /// <summary>
        /// Sent through MessagingCenter under "SetModal" with the master-detail page as sender;
        /// PopStockChartModal does the same under "SetPriceChart".
        /// </summary>
        public static void PopStockDetailModal(StockDetailModal arg)
		{
			MessagingCenter.Send(App.Current.MainPage as MainMasterDetailPage, "SetModal", arg);
		}

        public static void PopStockChartModal(string arg)
        {
            MessagingCenter.Send(App.Current.MainPage as MainMasterDetailPage, "SetPriceChart", arg);
        }

		/// <summary>
		/// Names already in history and the two detail pages listed are not recorded, so those
		/// detail screens never become targets for GoBack.
		/// </summary>
		public static void SetPageHistory(string typeString, Page displayPage)
		{
			if (App.Pages.Any(x => x.Name == typeString)) return;
			if (typeString == "AccountBriefDetail" || typeString == "OrderStatusDetails") return;
			App.Pages.Add(new PageHistory(typeString, displayPage));
		}

		private void SetNoConnectionPage()
		{
			MainPage = new NoConnectionPage();
		}

		/// <summary>
		/// Looks the code up in SysVar's client or ui values depending on parent; any other parent
		/// yields an empty string.
		/// </summary>
		public static string GetSysVarValues (string parent, string code)
		{
			if (parent == "client")
			{
				return SysVar.GetClient(code);
			}
			else if (parent == "ui")
			{
				return SysVar.GetUI(code);
			}
			return "";
		}

	}
}
