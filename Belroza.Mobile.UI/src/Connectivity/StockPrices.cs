using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Mobile.UI.Models.General;
using Belroza.Mobile.UI.Models.Queries;
using Belroza.Model.Prices;

namespace Belroza.Mobile.UI.Connectivity
{
    /// <summary>
    /// Live results of the account's holdings and the user's favourites (Portfolio): each joins
    /// its ticker's price group, and the quotes the hub pushes update Stocks and Totals.
    /// </summary>
    public static class StockPrices
    {
        /// <summary>
        /// Holdings are valued at the quote of the orders' default term (code 3).
        /// </summary>
        const string HoldingsTerm = "3";
        static readonly Dictionary<string, Holding> holdings = new Dictionary<string, Holding>();

        public static ObservableCollection<DiaryResultModel> Stocks { get; set; } = new ObservableCollection<DiaryResultModel>();
        public static VariationTotals Totals { get; } = new VariationTotals();
        public static List<Holding> Portfolio { get; set; } = new List<Holding>();

        static string Group(string ticker, string term) => $"{ticker.ToUpper()}*{term}";

        public static async Task JoinGroup(Holding holding)
        {
            var stock = Stocks.FirstOrDefault(x => x.Ticker == holding.Ticker);
            if (stock == null)
            {
                stock = new DiaryResultModel { Ticker = holding.Ticker, Price = holding.AlternativePrice };
                Stocks.Add(stock);
            }
            if (holdings.TryGetValue(holding.Ticker, out var known) && holding.BuyPrice == 0)
                holding.BuyPrice = known.BuyPrice;
            holdings[holding.Ticker] = holding;
            stock.Quantity = holding.Quantity ?? 0;
            stock.BuyPrice = holding.BuyPrice;
            await SignalRClient.Invoke("joinGroup", Group(holding.Ticker, HoldingsTerm));
        }

        public static async Task JoinGroup(string ticker)
        {
            if (!Portfolio.Any(x => x.Ticker == ticker))
                Portfolio.Add(new Holding { Ticker = ticker });
            await SignalRClient.Invoke("joinGroup", Group(ticker, App.Term));
        }

        public static async Task RemoveGroup(string ticker)
        {
            Portfolio.RemoveAll(x => x.Ticker == ticker);
            await SignalRClient.Invoke("quitGroup", Group(ticker, App.Term));
        }

        /// <summary>
        /// Leaves the holdings' groups and forgets them, as when another account is chosen.
        /// </summary>
        public static async Task ClearGroups()
        {
            foreach (var ticker in holdings.Keys.ToList())
                await SignalRClient.Invoke("quitGroup", Group(ticker, HoldingsTerm));
            holdings.Clear();
            Stocks.Clear();
            Totals.StockDayTotalVariationAmount = 0;
        }

        /// <summary>
        /// Takes a pushed quote into the holding of that ticker: the day's result against the
        /// previous close and the result against the purchase price.
        /// </summary>
        public static void UpdateStockResult(Stock stock)
        {
            foreach (var item in Stocks.Where(x => string.Equals(x.Ticker, stock.Name, System.StringComparison.OrdinalIgnoreCase)))
            {
                var multiplier = holdings.TryGetValue(item.Ticker, out var holding) && holding.Multiplier != 0 ? holding.Multiplier : 1;
                var close = NumericInvariantCultureHelper.ConvertToDecimal(stock.ClosePrice);
                item.Price = NumericInvariantCultureHelper.ConvertToDecimal(stock.LastPrice);
                item.Variation = NumericInvariantCultureHelper.ConvertToDecimal(stock.VariationRate);
                item.VariationAmount = close == 0 ? 0 : (item.Price - close) * item.Quantity * multiplier;
                item.BuyVariation = item.BuyPrice == 0 ? 0 : (item.Price / item.BuyPrice - 1) * 100;
                item.BuyVariationAmount = item.BuyPrice == 0 ? 0 : (item.Price - item.BuyPrice) * item.Quantity * multiplier;
            }
            CalculateTotals();
        }

        /// <summary>
        /// The total shown with the holdings' results: their result against the purchase price.
        /// </summary>
        public static void CalculateTotals()
        {
            Totals.StockDayTotalVariationAmount = Stocks.Sum(x => x.BuyVariationAmount);
        }
    }
}
