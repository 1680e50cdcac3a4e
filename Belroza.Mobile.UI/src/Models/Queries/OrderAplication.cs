/*
 * One execution applied to an order, read from the APLI list of an order status item. Its numeric
 * fields are non-nullable, and hour and date stay strings.
 */
using Newtonsoft.Json;

namespace Belroza.Mobile.UI.Models.Queries
{
    public class OrderAplication
    {
        [JsonProperty(PropertyName = "IMPO")]
        public decimal Amount { get; set; }

        [JsonProperty(PropertyName = "HORA")]
        public string Hour { get; set; }

        [JsonProperty(PropertyName = "FALT")]
        public string ExecutionDate { get; set; }

        [JsonProperty(PropertyName = "CANT")]
        public decimal Quantity { get; set; }

        [JsonProperty(PropertyName = "PCIO")]
        public decimal Price { get; set; }
    }
}
