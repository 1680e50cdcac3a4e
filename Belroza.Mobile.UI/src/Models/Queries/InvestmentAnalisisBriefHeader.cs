/*
 * Brief header response that maps the JSON keys Totales and Activos onto a totals object and a
 * list of asset items.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Belroza.Mobile.UI.Models.Queries
{
    public class InvestmentAnalisisBriefHeader : BaseModel
    {

        [JsonProperty(PropertyName = "Totales")]
        public Totals Totals { get; set; }

        [JsonProperty(PropertyName = "Activos")]
        public List<AccountBriefItem> Assets { get; set; }
    }
}
