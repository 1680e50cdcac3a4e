/*
 * Plain data classes that Newtonsoft.Json fills from account responses by mapping short JSON keys
 * onto readable property names. AccountBriefModel is the top-level brief response: its "result"
 * object becomes an AccountBriefHeader, which holds Totals (with TotalDetail rows) and a list of
 * AccountBriefItem assets, each with its own AccountBriefItemDetail rows. AccountStatementItem is
 * a separate, self-nesting shape for statement movements.
 */
using Belroza.Model.General;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;


namespace Belroza.Mobile.UI.Models.Queries
{
    /// <summary>
    /// A statement node holds its own movement rows as AccountStatementItem instances under
    /// "Movimientos", so nesting depth is set by the JSON. Items stays null when the key is absent.
    /// </summary>
    public class AccountStatementItem
    {
        [JsonProperty(PropertyName = "Movimientos")]
        public List<AccountStatementItem> Items { get; set; }

        [JsonProperty(PropertyName = "MONE")]
        public string Currency { get; set; }

        [JsonProperty(PropertyName = "ESPE")]
        public string Ticker { get; set; }
        
        [JsonProperty(PropertyName = "CANT")]
        public Decimal? Quantity { get; set; }

        [JsonProperty(PropertyName = "IMPO")]
        public Decimal? Amount { get; set; }

        [JsonProperty(PropertyName = "DETA")]
        public string Detail { get; set; }

        [JsonProperty(PropertyName = "PCIO")]
        public Decimal? Price { get; set; }

        [JsonProperty(PropertyName = "NUME")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "CPTE")]
        public string Reference { get; set; }

        /// <summary>
        /// Unlike the nullable amounts above, a JSON null here makes Newtonsoft throw under default
        /// settings. A missing key leaves it at 0.
        /// </summary>
        [JsonProperty(PropertyName = "ACUM")]
        public Decimal Total { get; set; }

        /// <summary>
        /// Both dates stay as raw strings with no parsing or format check, so any code that
        /// compares or sorts them must parse them first.
        /// </summary>
        [JsonProperty(PropertyName = "FEC1")]
        public String ExecutionDate { get; set; }

        [JsonProperty(PropertyName = "FEC2")]
        public String OperationDate { get; set; }
    }

    public class AccountBriefHeader
    {
        [JsonProperty(PropertyName = "Totales")]
        public Totals Totals { get; set; }

        [JsonProperty(PropertyName = "Activos")]
        public List<AccountBriefItem> Assets { get; set; }
    }

    public class AccountBriefItem
    {
        [JsonProperty(PropertyName = "MONE")]
        public String Currency { get; set; }

        /// <summary>
        /// The same "ESPE" key maps to a string in AccountStatementItem but to an int here, so a
        /// non-numeric value fails deserialization of the brief.
        /// </summary>
        [JsonProperty(PropertyName = "ESPE")]
        public int? Number { get; set; }

        [JsonProperty(PropertyName = "CANT")]
        public Decimal? Quantity { get; set; }

        [JsonProperty(PropertyName = "IMPO")]
        public Decimal? Amount { get; set; }

        [JsonProperty(PropertyName = "PCIO")]
        public Decimal Price { get; set; }

        [JsonProperty(PropertyName = "TICK")]
        public string Ticker { get; set; }

        /// <summary>
        /// Kept as an int, not a bool, so it takes whatever number the JSON carries.
        /// </summary>
        [JsonProperty(PropertyName = "TESP")]
        public int Tradeable { get; set; }

        [JsonProperty(PropertyName = "TIPOACTIVO")]
        public string AssetType { get; set; }

        [JsonProperty(PropertyName = "NERE")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "DIVI")]
        public Decimal Multiplier { get; set; }

        [JsonProperty(PropertyName = "Detalle")]
        public List<AccountBriefItemDetail> Details { get; set; }
    }

    public class AccountBriefItemDetail
    {
        [JsonProperty(PropertyName = "DETA")]
        public String Name { get; set; }

        [JsonProperty(PropertyName = "CANT")]
        public Decimal? Quantity { get; set; }

        [JsonProperty(PropertyName = "IMPO")]
        public Decimal? Amount { get; set; }

        [JsonProperty(PropertyName = "PCIO")]
        public Decimal Price { get; set; }
    }

    public class Totals
    {
        [JsonProperty(PropertyName = "TotalPosicion")]
        public Decimal Total { get; set; }

        [JsonProperty(PropertyName = "Detalle")]
        public List<TotalDetail> Details { get; set; }
    }

    public class TotalDetail
    {
        [JsonProperty(PropertyName = "IMPO")]
        public Decimal? Amount { get; set; }

        [JsonProperty(PropertyName = "DETA")]
        public String Name { get; set; }

        [JsonProperty(PropertyName = "MONE")]
        public String Currency { get; set; }

        [JsonProperty(PropertyName = "TIPO")]
        public int Type { get; set; }
    }

    /// <summary>
    /// Adds only the "result" payload to the members it inherits from BaseModel.
    /// </summary>
    public class AccountBriefModel : BaseModel, IHttpRequestBase
    {
        [JsonProperty(PropertyName = "result")]
        public AccountBriefHeader Header { get; set; }
    }

}
