using Belroza.Model.Queries;
using Newtonsoft.Json;
using System.Collections.Generic;
using Belroza.Model.PortfolioAnalysis;

namespace Belroza.Mobile.UI.Models.Queries
{
    /// <summary>
    /// Brief response with its totals and asset list.
    /// </summary>
    public class InvestmentAnalisisBriefHeader : BaseModel
    {

        [JsonProperty(PropertyName = "Totales")]
        public Model.Queries.Totals Totals { get; set; }

        [JsonProperty(PropertyName = "Activos")]
        public List<AccountBriefItem> Assets { get; set; }
    }
}
