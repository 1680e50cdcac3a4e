using System;

namespace Belroza.Model.Orders
{
	public class Order
	{
		public string Ticker { get; set; }
		public int OrderNumber { get; set; }
		public bool Buy { get; set; }
		public decimal Quantity { get; set; }
		public decimal Price { get; set; }
		public decimal Import { get; set; }
		public string Term { get; set; }
		/// <summary>
		/// 0-based index into availableOperationTerms; the server's term code is TermIndex + 1.
		/// </summary>
		public int TermIndex { get; set; }
		public DateTime OrderDueDate { get; set; } = DateTime.Today;
	}

	public class FundOrder
	{
		public decimal Quantity { get; set; }
	}

	/// <summary>
	/// A dollar purchase or sale: Operacion 1 sells and 2 buys; IsDolar tells whether Quantity is in dollars.
	/// </summary>
	public class ExchangeOrder : FundOrder
	{
		public int Operacion { get; set; }
		public bool IsDolar { get; set; }
		public decimal Cotizacion { get; set; }
		public decimal ImporteEnPesos { get; set; }
		public decimal ImporteEnDolares { get; set; }
	}
}
