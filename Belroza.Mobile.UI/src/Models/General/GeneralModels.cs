using System.Collections.Generic;
using Belroza.Mobile.UI.Models.Prices;
using Newtonsoft.Json;

namespace Belroza.Mobile.UI.Models.General
{
    /// <summary>
    /// A response whose payload sits under "result".
    /// </summary>
    public class BaseRequestModel<T> : BaseModel
    {
        [JsonProperty("result")]
        public T Result { get; set; }
    }

    public class ChartData
    {
        public string Name { get; set; }
        public decimal Value { get; set; }
        public string Color { get; set; }
    }

    /// <summary>
    /// A position of the account whose quote the price hub keeps up to date.
    /// </summary>
    public class Holding
    {
        public string Ticker { get; set; }
        public decimal? Quantity { get; set; }
        public decimal BuyPrice { get; set; }
        public decimal Multiplier { get; set; } = 1;
        public int Type { get; set; }
        /// <summary>
        /// The price the query gave, shown until the hub sends a quote.
        /// </summary>
        public decimal AlternativePrice { get; set; }
    }

    public static class OperationType
    {
        public const int BUY = 0;
    }

    /// <summary>
    /// What the price detail modal opens on: the row's ticker, term and live quote.
    /// </summary>
    public class StockDetailModal
    {
        public string Ticker { get; set; }
        public string Term { get; set; }
        public StockModel Model { get; set; }
    }
}
