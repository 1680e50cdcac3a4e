/*
 * JSON shapes for an investment analysis answer. The model's result object holds a Resultado list
 * of totals, and each total holds a Detalle list of detail rows. Abbreviated server keys are
 * mapped to readable property names, and dates stay strings that are not parsed here.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Belroza.Mobile.UI.Models.Queries
{
    public class InvestmentAnalysisItem    
    {
        [JsonProperty(PropertyName = "Resultado")]
        public List<InvestmentTotals> Totals { get; set; }
    }

    public class InvestmentTotals
    {
        [JsonProperty(PropertyName = "IMPO")]
        public decimal? Amount { get; set; }

        [JsonProperty(PropertyName = "DETA")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "FEC1")]
        public string Date { get; set; }

        /// <summary>
        /// This property has no JsonProperty attribute, so Newtonsoft binds it by its own name when
        /// the JSON has it; otherwise it stays 0.
        /// </summary>
        public int IconNumber { get; set; }

        [JsonProperty(PropertyName = "Detalle")]
        public List<InvestmentDetail> Details { get; set; }
    }

    public class InvestmentDetail
    {
        /// <summary>
        /// Nullable amounts, quantities and prices stay null when the server omits them or sends
        /// null, instead of becoming 0.
        /// </summary>
        [JsonProperty(PropertyName = "IMPO")]
        public decimal? Amount { get; set; }

        [JsonProperty(PropertyName = "ESPE")]
        public string Ticker { get; set; }

        [JsonProperty(PropertyName = "CANT")]
        public decimal? Quantity { get; set; }

        [JsonProperty(PropertyName = "PCIO")]
        public decimal? Price { get; set; }

        [JsonProperty(PropertyName = "DETA")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "FEC1")]
        public string Date { get; set; }

        [JsonProperty(PropertyName = "CPTE")]
        public string Reference { get; set; }

        [JsonProperty(PropertyName = "NUME")]
        public int Number { get; set; }
    }

    public class InvestmentAnalysisModel : BaseModel
    {
        /// <summary>
        /// Cabecera de mi Brief
        /// </summary>
        [JsonProperty(PropertyName = "result")]
        public InvestmentAnalysisItem Header{ get; set; }
    }
}
