/*
 * Wraps an ExchangeOrder, created empty by the constructor so Order starts non-null.
 */
using Belroza.Model.Orders;

namespace Belroza.Mobile.UI.Models.Exchange
{
    public class ExchangeOrderModel
    {
        public ExchangeOrder Order { get; set; }
        public ExchangeOrderModel()
        {
            Order = new ExchangeOrder();
        }
    }
}
