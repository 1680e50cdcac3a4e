/*
 * A modal page that lists the stock accounts in App.AvailableStockAccounts, filtered by the text
 * in the search box. Tapping an account makes it the current account in App.AppInfo, empties the
 * per-account lists App.Holdings and App.Pages, and updates the main page's account number. It
 * then closes itself and calls App.SetAccountBrief. FillList builds the list, both when the page
 * is constructed and on each search click.
 */
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;

using Belroza.Model.UI;
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Mobile.UI.Forms.Main;
using Belroza.Mobile.UI.Connectivity;
using Belroza.Mobile.UI.Models;
using Belroza.Mobile.UI.Models.General;
using Belroza.Mobile.UI.Models.User;
using Belroza.Mobile.UI.UI;

namespace Belroza.Mobile.UI.Forms.User.StockAccount
{
    public class StockAccountChangePage : BaseContentPage
    {
        private readonly Entry textbox;
        internal Label ResultLabel;
        internal Button ReturnButton;
        internal ListView StockAccountListView;

        public StockAccountChangePage()
        {
            this.textbox = new Entry
            {
                Placeholder = "Nombre / Número",
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            this.ResultLabel = new Label();
            this.ReturnButton = new Button { Text = "Volver", IsVisible = false };

            this.StockAccountListView = new ListView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // This app-wide property is reset to 1 every time the page is built.
            Application.Current.Properties["DiaryResultGridRowIndex"] = 1;

            var searchButton = new BaseButton("Buscar", UIStyle.Primary);
            // Cancel is enabled only while the current account number is below 1,000,000. For
            // example, 999999 enables it and 1000000 disables it.
            var cancelButton = new BaseButton("Cancelar", UIStyle.Secondary, isEnabled: App.AppInfo.AccountNumber < 1000000);

            cancelButton.Clicked += (sender, args) => { this.Navigation.PopModalAsync(); };
            searchButton.Clicked += (sender, args) => { this.FillList(); };
            this.StockAccountListView.ItemTapped += async (sender, args) =>
            {
                var listView = (ListView)sender;

                // Nothing happens when the list has no selected item.
                if (listView.SelectedItem == null)
                {
                    return;
                }

                // The new number is stored before the main page is updated and SetAccountBrief
                // runs, since both read App.AppInfo.AccountNumber.
                App.AppInfo.AccountNumber = ((StockAccountChangeModel)args.Item).Number;

                await StockPrices.ClearGroups();

                // Clearing the selection removes the row highlight, so the list shows no choice
                // once it is used again.
                listView.SelectedItem = null;

                // Fresh empty lists keep the previous account's holdings and page history from
                // carrying over to the new account.
                App.Holdings = new List<Holding>();
                App.Pages = new List<PageHistory>();

                (App.Current.MainPage as MainMasterDetailPage).UpdateStockAccountNumber(App.AppInfo.AccountNumber.ToString());

                // The pop is not awaited, so SetAccountBrief starts while the modal is still
                // closing.
                this.Navigation.PopModalAsync();

                App.SetAccountBrief();
            };

            this.StockAccountListView.ItemTemplate = new DataTemplate(typeof(StockAccountChangeCustomCell));
            // The search text is still empty at this point, so the first fill shows every
            // available account.
            this.FillList();

            this.Content = new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    new StackLayout
                    {
                        Padding = new Thickness(5, 5, 5, 5),
                        Children = {
                            UIHelper.CreateLabel("Seleccione una Cuenta Comitente", TextAlignment.Center, bold: true, fontSize: 24)
                        }
                    },
                    new StackLayout
                    {
                        BackgroundColor = UIHelper.GetBackground(),
                        Padding = new Thickness(10, 10, 10, 10),
                        Spacing = 0,
                        Children = {
                            new StackLayout
                            {
                                BackgroundColor = Color.White,
                                Padding = new Thickness(5, 5, 5, 5),
                                Children = {
                                    new StackLayout
                                    {
                                        Orientation = StackOrientation.Horizontal,
                                        Children = { this.textbox, searchButton }
                                    },
                                    this.StockAccountListView,
                                    this.FormActivityIndicator,
                                    cancelButton
                                }
                            }
                        }
                    }
                }
            };
        }

        private void FillList()
        {
            // An empty search matches everything. Otherwise the text must appear in the account
            // number's digits or, ignoring case, in its name. For example, "12" matches number
            // 5120 and name "Cuenta 12". Matches are copied into new StockAccountChangeModel
            // items.
            var accounts = App.AvailableStockAccounts.Where(x => string.IsNullOrEmpty(this.textbox.Text) || x.Number.ToString().Contains(this.textbox.Text) || x.Name.ToLower().Contains(this.textbox.Text.ToLower())).Select(x => new StockAccountChangeModel { Name = x.Name, Number = x.Number, Opera = x.Opera, OperaContado = x.OperaContado }).ToList();
            this.StockAccountListView.ItemsSource = accounts;
        }
    }
}
