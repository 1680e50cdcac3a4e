/*
 * Holds the query answers the server sends and the live models for a holding's results. The JSON
 * classes take their payload from the "result" key and, for an account statement, from its
 * "Movimientos" and "Resumen" lists. Every list here starts empty, so a list absent from the JSON
 * reads as empty. DiaryResultModel and VariationTotals derive from BindableModel, so their setters
 * raise PropertyChanged only when a value changes.
 */
using Belroza.Model.General;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Belroza.Mobile.UI.Models.Queries
{
    public class AccountStatementModel : BaseModel
    {
        /// <summary>
        /// Stays null when the answer has no "result" object, unlike the lists, which start empty.
        /// </summary>
        [JsonProperty("result")]
        public AccountStatementDetailModel AccountStatementDetail { get; set; }
    }

    public class AccountStatementDetailModel
    {
        /// <summary>
        /// The attribute text must match the server's keys; the property itself can be renamed
        /// without affecting reading.
        /// </summary>
        [JsonProperty("Movimientos")]
        public List<AccountStatementItem> AccountStatementItems { get; set; } = new List<AccountStatementItem>();

        [JsonProperty("Resumen")]
        public List<BriefItem> Brief { get; set; } = new List<BriefItem>();
    }

    public class BriefItem
    {
        public string Name { get; set; }
        public decimal Amount { get; set; }
    }

    public class OrderStatusModel : BaseModel
    {
        /// <summary>
        /// Here "result" holds a list, not an object as in AccountStatementModel.
        /// </summary>
        [JsonProperty("result")]
        public List<OrderStatusHeader> OrderStatusHeaders { get; set; } = new List<OrderStatusHeader>();
    }

    public class StopLossHeaderModel : BaseModel
    {
        [JsonProperty("result")]
        public List<StopLossHeader> StopLossHeaders { get; set; } = new List<StopLossHeader>();
    }

    /// <summary>
    /// A price alert: it fires when the price falls to EndPrice or rises to StartPrice.
    /// </summary>
    public class StopLossHeader
    {
        public string Ticker { get; set; }
        public decimal EndPrice { get; set; }
        public decimal StartPrice { get; set; }
        /// <summary>
        /// Kept as the server's text; nothing here parses it into a date.
        /// </summary>
        public string EndDate { get; set; }
    }

    /// <summary>
    /// A holding's result, kept up to date by the price hub: for the day (against the previous
    /// close) and against its purchase price.
    /// </summary>
    public class DiaryResultModel : BindableModel
    {
        string ticker;
        /// <summary>
        /// Variation and VariationAmount hold the day's result, and BuyVariation and
        /// BuyVariationAmount the result against BuyPrice. This class only stores them and notifies
        /// on change.
        /// </summary>
        decimal price, variation, variationAmount, buyPrice, buyVariation, buyVariationAmount, quantity;

        public string Ticker { get => ticker; set => Set(ref ticker, value); }
        public decimal Price { get => price; set => Set(ref price, value); }
        public decimal Variation { get => variation; set => Set(ref variation, value); }
        public decimal VariationAmount { get => variationAmount; set => Set(ref variationAmount, value); }
        public decimal BuyPrice { get => buyPrice; set => Set(ref buyPrice, value); }
        public decimal BuyVariation { get => buyVariation; set => Set(ref buyVariation, value); }
        public decimal BuyVariationAmount { get => buyVariationAmount; set => Set(ref buyVariationAmount, value); }
        public decimal Quantity { get => quantity; set => Set(ref quantity, value); }
    }

    public class VariationTotals : BindableModel
    {
        /// <summary>
        /// A single bindable total, so a shown sum follows each update of it.
        /// </summary>
        decimal stockDayTotalVariationAmount;
        public decimal StockDayTotalVariationAmount { get => stockDayTotalVariationAmount; set => Set(ref stockDayTotalVariationAmount, value); }
    }
}
