using System.Collections.Generic;
using Belroza.Model.Orders;
using Belroza.Mobile.UI.Models.General;

namespace Belroza.Mobile.UI.Models.Orders
{
    public class OrderModel
    {
        public Order Order { get; set; } = new Order();
    }

    /// <summary>
    /// The answer to an order, a cancel, an alert or a dollar order.
    /// </summary>
    public class ResponseOrden : BaseRequestModel<ResponseOrdenResult>
    {
    }

    public class ResponseOrdenResult
    {
        public bool Accepted { get; set; }
        public string AcceptMessage { get; set; }
        public string ErrorMessage { get; set; }
        public OrdenResult Orden { get; set; }
    }

    /// <summary>
    /// The order as the server priced it.
    /// </summary>
    public class OrdenResult
    {
        public decimal? Importe { get; set; }
        public decimal? Cantidad { get; set; }
    }

    public class StockSearchModel : BaseRequestModel<List<StockSearchItem>>
    {
    }

    public class StockSearchItem
    {
        public string Ticker { get; set; }
        public string Description { get; set; }
    }
}
