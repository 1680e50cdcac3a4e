namespace Belroza.Model.Prices
{
	/// <summary>
	/// A quote pushed by the price hub ("sendStock" / "sendStartStock"); the numbers travel as invariant strings.
	/// </summary>
	public class Stock
	{
		public string Name { get; set; }
		public string LastPrice { get; set; }
		public string VariationRate { get; set; }
		public string BuyPrice { get; set; }
		public string SellPrice { get; set; }
		public string BuyQuantity { get; set; }
		public string SellQuantity { get; set; }
		public string MinPrice { get; set; }
		public string MaxPrice { get; set; }
		public string StartPrice { get; set; }
		public string ClosePrice { get; set; }
		public string TotalAmountTraded { get; set; }
		public string Trades { get; set; }
		public string Hour { get; set; }
	}
}
