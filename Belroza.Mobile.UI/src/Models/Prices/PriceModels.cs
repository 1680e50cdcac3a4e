/*
 * Models a price hub quote and the screen model it feeds. Price adds a depth book to the string
 * fields of Stock, nested as StockDepthBox, then PriceDepthBox, then one list of DepthLevel per
 * side, which is the shape PriceHub.Message sends. StockModel holds a quote as decimals along with
 * two OfferBook collections. Each of its setters goes through BindableModel.Set, so bound views
 * are notified only when a value actually changes.
 */
using Belroza.Model.General;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Belroza.Model.Prices;

namespace Belroza.Mobile.UI.Models.Prices
{
    /// <summary>
    /// A quote pushed by the price hub, with its depth book.
    /// </summary>
    public class Price : Stock
    {
        /// <summary>
        /// Read from the message's StockDepthBox object, where PriceHub.Message puts five levels a
        /// side.
        /// </summary>
        public StockDepthBox StockDepthBox { get; set; }
    }

    public class StockDepthBox
    {
        public PriceDepthBox PriceDepthBox { get; set; }
    }

    public class PriceDepthBox
    {
        /// <summary>
        /// Both sides start as empty lists, so a quote without depth gives empty lists rather than
        /// null.
        /// </summary>
        public List<DepthLevel> BuySide { get; set; } = new List<DepthLevel>();
        public List<DepthLevel> SellSide { get; set; } = new List<DepthLevel>();
    }

    public class DepthLevel
    {
        /// <summary>
        /// In PriceHub.Message a BuySide entry fills only Pos, BuyQuantity and BuyPrice, and a
        /// SellSide entry fills only Pos, SellQuantity and SellPrice, so the other pair stays null.
        /// Pos counts from 1. With a last price of 100 the tick is 0.1, so buy level 2 is 99.8 for
        /// 200 and sell level 2 is 100.2 for 180.
        /// </summary>
        public int Pos { get; set; }
        public string BuyQuantity { get; set; }
        public string BuyPrice { get; set; }
        public string SellQuantity { get; set; }
        public string SellPrice { get; set; }
    }

    public class OfferBook
    {
        public int Position { get; set; }
        public string Quantity { get; set; }
        public string Price { get; set; }
    }

    public class PortfolioModel : BaseModel
    {
    }

    /// <summary>
    /// A ticker's live quote as the screens show it.
    /// </summary>
    public class StockModel : BindableModel
    {
        string ticker, term, hour;
        decimal price, variation, buyPrice, sellPrice, buyQuantity, sellQuantity, minPrice, maxPrice, startPrice, close, totalAmountTraded, trades;
        /// <summary>
        /// Both books start empty and non-null. Assigning a new collection notifies only when it is
        /// a different instance, while edits inside a collection notify through
        /// ObservableCollection itself.
        /// </summary>
        ObservableCollection<OfferBook> buyOfferBook = new ObservableCollection<OfferBook>(), sellOfferBook = new ObservableCollection<OfferBook>();

        public string Ticker { get => ticker; set => Set(ref ticker, value); }
        public string Term { get => term; set => Set(ref term, value); }
        public string Hour { get => hour; set => Set(ref hour, value); }
        public decimal Price { get => price; set => Set(ref price, value); }
        public decimal Variation { get => variation; set => Set(ref variation, value); }
        public decimal BuyPrice { get => buyPrice; set => Set(ref buyPrice, value); }
        public decimal SellPrice { get => sellPrice; set => Set(ref sellPrice, value); }
        public decimal BuyQuantity { get => buyQuantity; set => Set(ref buyQuantity, value); }
        public decimal SellQuantity { get => sellQuantity; set => Set(ref sellQuantity, value); }
        public decimal MinPrice { get => minPrice; set => Set(ref minPrice, value); }
        public decimal MaxPrice { get => maxPrice; set => Set(ref maxPrice, value); }
        public decimal StartPrice { get => startPrice; set => Set(ref startPrice, value); }
        public decimal Close { get => close; set => Set(ref close, value); }
        public decimal TotalAmountTraded { get => totalAmountTraded; set => Set(ref totalAmountTraded, value); }
        public decimal Trades { get => trades; set => Set(ref trades, value); }
        public ObservableCollection<OfferBook> BuyOfferBook { get => buyOfferBook; set => Set(ref buyOfferBook, value); }
        public ObservableCollection<OfferBook> SellOfferBook { get => sellOfferBook; set => Set(ref sellOfferBook, value); }
    }
}
