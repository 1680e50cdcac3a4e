/*
 * Order status JSON shapes. A header groups the order items for one ticker with four totals, and
 * each item carries its own list of applications. OrderStatusDetail pairs a single item with a
 * ticker for use in code. Server keys are mapped with JsonProperty; OrderStatusDetail has none, so
 * it serializes under its own property names.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Belroza.Mobile.UI.Models.Queries
{
    public class OrderStatusDetail
    {
        public OrderStatusItem Order { get; set; }
        public string Ticker { get; set; }
    }

    public class OrderStatusItem
    {
        [JsonProperty(PropertyName = "CPTE")]
        public string Operation { get; set; }

        [JsonProperty(PropertyName = "IMPO")]
        public decimal Amount { get; set; }

        [JsonProperty(PropertyName = "DETA")]
        public string Detail { get; set; }

        [JsonProperty(PropertyName = "ESTA")]
        public string Status { get; set; }

        /// <summary>
        /// Quantity, term, stock number and balance are nullable and stay null when absent, while
        /// amount, price and id fall back to 0.
        /// </summary>
        [JsonProperty(PropertyName = "CANT")]
        public decimal? Quantity { get; set; }

        [JsonProperty(PropertyName = "PCIO")]
        public decimal Price { get; set; }

        [JsonProperty(PropertyName = "NUME")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "HORA")]
        public string Hour { get; set; }

        [JsonProperty(PropertyName = "FALT")]
        public string StartDate { get; set; }

        [JsonProperty(PropertyName = "FVTO")]
        public string DueDate { get; set; }

        [JsonProperty(PropertyName = "PLAZ")]
        public int? Term { get; set; }

        [JsonProperty(PropertyName = "CESP")]
        public int? StockNumber { get; set; }

        [JsonProperty(PropertyName = "SALD")]
        public decimal? Balance { get; set; }

        /// <summary>
        /// This list is null when the item's JSON has no APLI key, so code iterating it must check
        /// first.
        /// </summary>
        [JsonProperty(PropertyName = "APLI")]
        public List<OrderAplication> OrderAplications { get; set; }

    }

    public class OrderStatusHeader
    {
        [JsonProperty(PropertyName = "ORDE")]
        public List<OrderStatusItem> OrderStatusItems { get; set; }

        [JsonProperty(PropertyName = "ESPE")]
        public string Ticker { get; set; }

        [JsonProperty(PropertyName = "TOT1")]
        public decimal Total1 { get; set; }

        [JsonProperty(PropertyName = "TOT2")]
        public decimal Total2 { get; set; }

        [JsonProperty(PropertyName = "TOT3")]
        public decimal Total3 { get; set; }

        [JsonProperty(PropertyName = "TOT4")]
        public decimal Total4 { get; set; }
    }
}
