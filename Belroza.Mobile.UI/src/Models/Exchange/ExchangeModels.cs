using Belroza.Mobile.UI.Models.General;

namespace Belroza.Mobile.UI.Models.Exchange
{
    public class ExchangePriceResponse : BaseRequestModel<ExchangeResult>
    {
    }

    /// <summary>
    /// The dollar quote: BuyPrice is what the broker pays for a dollar, SellPrice what it charges.
    /// </summary>
    public class ExchangeResult
    {
        public decimal BuyPrice { get; set; }
        public decimal SellPrice { get; set; }
    }

    public class ResponseExchangeOrder : BaseRequestModel<ResponseExchangeOrderResult>
    {
    }

    public class ResponseExchangeOrderResult
    {
        public string ErrorMessage { get; set; }
        public string AcceptMessage { get; set; }
        public ExchangeOrderResult Orden { get; set; }
    }

    public class ExchangeOrderResult
    {
        public decimal ImportePesos { get; set; }
        public decimal ImporteDolares { get; set; }
        public decimal Cotizacion { get; set; }
    }
}
