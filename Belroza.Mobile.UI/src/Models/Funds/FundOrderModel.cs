/*
 * A fund order: its symbol, the amount and the funds offered, each known only by name.
 */
using System.Collections.Generic;

namespace Belroza.Mobile.UI.Models.Funds
{
    public class FundOrderModel
    {
        public string Symbol { get; set; }
        public decimal Amount { get; set; }
        public List<Fund> Funds { get; set; } = new List<Fund>();
    }

    public class Fund
    {
        public string Name { get; set; }
    }
}
