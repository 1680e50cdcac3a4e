using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Belroza.Mobile.Services.Menu;
using Belroza.Mobile.Services.Prices;
using Belroza.Mobile.Services.Settings;
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Mobile.UI.Connectivity;
using Belroza.Mobile.UI.Forms.Prices.Menu;
using Belroza.Mobile.UI.Models.General;
using Belroza.Mobile.UI.Models.Prices;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.Forms.Prices
{
    /// <summary>
    /// The quotes of one panel of the settings (or of the user's favourites, panel "portfolio")
    /// at one term, live from the price hub: joining the panel's group brings a snapshot of each
    /// ticker, and later quotes update the rows. The header opens the panel selector.
    /// </summary>
    public class PricesPage : BaseContentPage
    {
        const string PortfolioPanel = "portfolio";
        readonly List<string> groups = new List<string>();
        readonly Label panelLabel;
        CustomPricesMenuItem panel;

        public ObservableCollection<StockModel> Stocks { get; } = new ObservableCollection<StockModel>();

        public PricesPage()
        {
            Title = "Precios";
            BackgroundColor = UIHelper.GetBackground();
            var selector = UIHelper.CreatePanelSelector(string.Empty, async (s, e) => await Navigation.PushModalAsync(new PanelSelectorPage(this)), false);
            panelLabel = selector.Children.OfType<Label>().First();
            SignalRClient.On<Price>("sendStartStock", price => TakeQuote(price, true));
            SignalRClient.On<Price>("sendStock", price => TakeQuote(price, false));
            LoadPortfolio().ConfigureAwait(true);
            Content = new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    selector,
                    noConnectionLayout,
                    FormActivityIndicator,
                    new ListView { ItemsSource = Stocks, ItemTemplate = new DataTemplate(typeof(PricesTableCustomCell)), HasUnevenRows = true }
                }
            };
        }

        protected override async void OnAppearing()
        {
            if (panel == null) await ChangePanel(App.lastPanel);
        }

        /// <summary>
        /// Shows a panel, or keeps the panel and changes the term when item is a term; null shows
        /// the first panel of the settings.
        /// </summary>
        public async Task ChangePanel(CustomPricesMenuItem item)
        {
            var firstPanel = MenuService.PricesMenuItems.First(x => !x.IsTerm);
            if (item != null && item.IsTerm) App.Term = item.Value;
            else panel = item ?? firstPanel;
            panel = panel ?? firstPanel;
            App.Term = App.Term ?? MenuService.PricesMenuItems.FirstOrDefault(x => x.IsTerm)?.Value ?? string.Empty;
            App.Panel = panel.Value;
            panelLabel.Text = $"{panel.Name} - {MenuService.PricesMenuItems.FirstOrDefault(x => x.IsTerm && x.Value == App.Term)?.Name}";
            IsBusy = true;

            foreach (var group in groups)
                await SignalRClient.Invoke("quitGroup", group);
            groups.Clear();
            Stocks.Clear();

            if (panel.Value == PortfolioPanel)
            {
                await LoadPortfolio();
                groups.AddRange(StockPrices.Portfolio.Select(x => Group(x.Ticker)));
            }
            else
                groups.Add(Group(panel.Value));
            foreach (var group in groups)
                await SignalRClient.Invoke("joinGroup", group);
            IsBusy = false;
        }

        /// <summary>
        /// A reopened hub connection is in no group: the panel's groups are joined again.
        /// </summary>
        internal override async Task Connection()
        {
            await base.Connection();
            await ChangePanel(panel);
        }

        string Group(string name) => $"{name.ToUpper()}*{(App.Panel == "opciones" ? string.Empty : App.Term)}";

        /// <summary>
        /// Reads the user's favourites from the server (accion 1 lists them).
        /// </summary>
        static async Task LoadPortfolio()
        {
            var form = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("id", App.CurrentUser.IdNumber),
                new KeyValuePair<string, string>("accion", "1"),
                new KeyValuePair<string, string>("datos", "{\"Dni\": " + App.CurrentUser.IdNumber + "}")
            });
            try
            {
                var result = await HttpRequestHelper.PostAsync<BaseRequestModel<List<Holding>>>(SysVar.GetUrl("PortfolioUrl"), form);
                if (result?.Result != null) StockPrices.Portfolio = result.Result;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// A snapshot adds its ticker's row (favourites only add their own tickers); any quote
        /// updates the row of its ticker.
        /// </summary>
        void TakeQuote(Price price, bool snapshot)
        {
            var model = Stocks.FirstOrDefault(x => string.Equals(x.Ticker, price.Name, StringComparison.OrdinalIgnoreCase));
            if (model == null)
            {
                if (!snapshot || panel == null) return;
                if (panel.Value == PortfolioPanel && !StockPrices.Portfolio.Any(x => string.Equals(x.Ticker, price.Name, StringComparison.OrdinalIgnoreCase))) return;
                model = new StockModel { Ticker = price.Name, Term = App.Term };
                Stocks.Add(model);
            }
            PricesService.UpdateStock(price, ref model, price.Name);
        }
    }
}
