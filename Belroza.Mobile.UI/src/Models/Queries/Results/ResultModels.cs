/*
 * Holds the data for result screens: a day's per-symbol results with their total, an investment
 * analysis over a date range, and per-ticker result rows read from the "result" key. These are
 * plain property bags with no change notification. DailyResultRequestModel.Items starts empty,
 * while ResultsDetailModel.Details and StockResultQueryModel.Items start null.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Belroza.Mobile.UI.Models.Queries.Results
{
    public class DailyResultRequestModel
    {
        public List<DailyResultItem> Items { get; set; } = new List<DailyResultItem>();
        public decimal TotalResult { get; set; }
    }

    public class DailyResultItem
    {
        public string Symbol { get; set; }
        /// <summary>
        /// Nullable, so a row may arrive without a quantity.
        /// </summary>
        public decimal? Quantity { get; set; }
        public decimal Price { get; set; }
        public decimal ClosePrice { get; set; }
        public decimal Variation { get; set; }
        public decimal VariationAmount { get; set; }
    }

    /// <summary>
    /// One line of the investment analysis and the range it covers.
    /// </summary>
    public class ResultsDetailModel
    {
        public List<InvestmentTotals> Details { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }

    public class StockResultQueryModel : BaseModel
    {
        [JsonProperty("result")]
        public List<StockResultItem> Items { get; set; }
    }

    public class StockResultItem
    {
        public string Ticker { get; set; }
        public decimal? Quantity { get; set; }
        public decimal BuyPrice { get; set; }
        public decimal Price { get; set; }
        public decimal Multiplier { get; set; }
        public int Type { get; set; }
    }
}
