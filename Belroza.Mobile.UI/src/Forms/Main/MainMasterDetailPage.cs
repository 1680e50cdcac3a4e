#region

using System;
using Belroza.Mobile.Services.Settings;
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Mobile.UI.Connectivity;
using Belroza.Mobile.UI.Forms.Main.Menu;
using Belroza.Mobile.UI.Forms.Prices;
using Belroza.Mobile.UI.Forms.Queries.AccountBrief;
using Belroza.Mobile.UI.Models;
using Belroza.Mobile.UI.Models.General;
using Xamarin.Forms;

#endregion

namespace Belroza.Mobile.UI.Forms.Main
{
    /// <summary>
    /// Root page of the signed-in app: the menu is the master pane, the selected screen is the
    /// detail pane, and it owns the live price subscription.
    /// </summary>
    internal class MainMasterDetailPage : BaseMasterDetailPage
    {
        public MainMasterDetailPage()
        {
            // Other screens ask for a price detail by sending "SetModal" with a StockDetailModal;
            // the page pushes it modally over the whole master-detail.
            MessagingCenter.Subscribe<MainMasterDetailPage, StockDetailModal>(this, "SetModal", (sender, arg) =>
            {
                Navigation.PushModalAsync(new PriceDetailPage(arg.Ticker, arg.Term, arg.Model));
            });

            MessagingCenter.Subscribe<MainMasterDetailPage, string>(this, "SetPriceChart", (sender, arg) =>
            {
                Navigation.PushModalAsync(new PriceChartPage(arg));
            });

            // The connection check keeps a second instance of this page from opening another hub
            // connection and adding duplicate "sendStock" handlers.
            if (!SignalRClient.IsConnected())
            {
                // The returned task is not awaited, so the handlers below are registered while the
                // connection may still be opening.
                SignalRClient.StablishConnection(SysVar.GetUrl("pricesHub"))
                    .ConfigureAwait(true);

                // Both the initial snapshot ("sendStartStock") and later updates ("sendStock") go
                // through the same handler.
                SignalRClient.On<Model.Prices.Stock>("sendStock", StockPrices.UpdateStockResult);
                SignalRClient.On<Model.Prices.Stock>("sendStartStock", StockPrices.UpdateStockResult);
            }

            var menu = new MainMenuPage();


            // All the elements MUST! BE subscribed to ItemTapped for the MainMasterDetaiPage
            // to work as it should, if not you wont be able to access the content page
            // from the menulistview class
            foreach (var listView in menu.Menu)
            {
                // The handler clears the selection so tapping the same entry again raises
                // ItemTapped, and closes the menu pane.
                listView.ItemTapped += (sender, e) =>
                {
                    NavigateTo(e.Item as Belroza.Mobile.Services.Menu.BelrozaMenuItem);
                    ((ListView)sender).SelectedItem = null;
                    IsPresented = false;
                };
            }

            Master = menu;

            // The first detail screen is recorded in App.Pages just like screens opened from the
            // menu.
            var page = new PageHistory("AccountBrief", new AccountBrief());
            App.Pages.Add(page);

            Detail = new NavigationPage(page.Page);
        }

        /// <summary>
        /// "Salir" and the modal screens are handled by name; any other TypeString must resolve
        /// through TypeHelper to a Page type.
        /// </summary>
        private void NavigateTo(Services.Menu.BelrozaMenuItem menuItem)
        {
            if (menuItem.TypeString == "Salir")
            {
                App.LogOut();
                return;
            }

            if (menuItem.TypeString == "PasswordChangePage" || menuItem.TypeString == "ContactInformationPage")
            {
                // The password and contacts screens open modally (their buttons pop them) and are
                // not added to App.Pages, so the current detail stays in place.
                Navigation.PushModalAsync(TypeHelper.CreatePage(menuItem.TypeString));
            }
            else
            {
                var pageInst = TypeHelper.CreatePage(menuItem.TypeString);

                App.Pages.Add(new PageHistory(menuItem.TypeString, pageInst));
                // Each selection builds a new NavigationPage, so the back stack of the previous
                // detail is dropped.
                Detail = new NavigationPage(pageInst);
                IsPresented = false;
            }
        }

        /// <summary>
        /// Assumes Master is still the MainMenuPage set in the constructor; the cast fails
        /// otherwise.
        /// </summary>
        public void UpdateStockAccountNumber(string number)
        {
            ((MainMenuPage) Master).StockAccountNumberLabel.Text = number;
        }
    }
}
