/*
 * Copies a price update into a stock view model when the update's name matches the given value,
 * converting each numeric field with the invariant-culture helper and rebuilding both sides of the
 * order book.
 */
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Mobile.UI.Models.Prices;
using System.Linq;

namespace Belroza.Mobile.Services.Prices
{
    public static class PricesService
    {
        /// <summary>
        /// The match ignores case through ToLower, so "ABC" matches "abc"; when nothing matches,
        /// the model is left unchanged.
        /// </summary>
        public static void UpdateStock(Price stock, ref StockModel model, string checkValue)
        {
            if (stock.Name.ToLower() == checkValue.ToLower())
            {
                model.Price = NumericInvariantCultureHelper.ConvertToDecimal(stock.LastPrice);
                model.Variation = NumericInvariantCultureHelper.ConvertToDecimal(stock.VariationRate);
                model.BuyPrice = NumericInvariantCultureHelper.ConvertToDecimal(stock.BuyPrice);
                model.SellPrice = NumericInvariantCultureHelper.ConvertToDecimal(stock.SellPrice);
                model.BuyQuantity = NumericInvariantCultureHelper.ConvertToDecimal(stock.BuyQuantity);
                model.SellQuantity = NumericInvariantCultureHelper.ConvertToDecimal(stock.SellQuantity);
                // Ticker takes the casing of the incoming name, not of checkValue.
                model.Ticker = stock.Name;
                model.MinPrice = NumericInvariantCultureHelper.ConvertToDecimal(stock.MinPrice);
                model.MaxPrice = NumericInvariantCultureHelper.ConvertToDecimal(stock.MaxPrice);
                model.StartPrice = NumericInvariantCultureHelper.ConvertToDecimal(stock.StartPrice);
                model.Close = NumericInvariantCultureHelper.ConvertToDecimal(stock.ClosePrice);
                model.TotalAmountTraded = NumericInvariantCultureHelper.ConvertToDecimal(stock.TotalAmountTraded);
                model.Trades = NumericInvariantCultureHelper.ConvertToDecimal(stock.Trades);
                model.Hour = stock.Hour;
                // Each book side is replaced by a new ObservableCollection that keeps the depth
                // order and copies each level's Pos into Position; quantity and price are assigned
                // as they come, with no conversion.
                model.BuyOfferBook = new System.Collections.ObjectModel.ObservableCollection<OfferBook>(stock.StockDepthBox.PriceDepthBox.BuySide.Select(buyOffer => new OfferBook { Quantity = buyOffer.BuyQuantity, Price = buyOffer.BuyPrice, Position = buyOffer.Pos }));
                model.SellOfferBook = new System.Collections.ObjectModel.ObservableCollection<OfferBook>(stock.StockDepthBox.PriceDepthBox.SellSide.Select(sellOffer => new OfferBook { Quantity = sellOffer.SellQuantity, Price = sellOffer.SellPrice, Position = sellOffer.Pos }));
            }
        }
    }
}
