using System;
using Belroza.Model.General;

namespace Belroza.Model.Orders
{
	/// <summary>
	/// An order as the order form edits it; the form's fields follow its changes.
	/// </summary>
	public class Order : BindableModel
	{
		string ticker, term;
		int orderNumber, termIndex;
		bool buy;
		decimal quantity, price, import;
		DateTime orderDueDate = DateTime.Today;

		public string Ticker { get => ticker; set => Set(ref ticker, value); }
		public int OrderNumber { get => orderNumber; set => Set(ref orderNumber, value); }
		public bool Buy { get => buy; set => Set(ref buy, value); }
		public decimal Quantity { get => quantity; set => Set(ref quantity, value); }
		public decimal Price { get => price; set => Set(ref price, value); }
		public decimal Import { get => import; set => Set(ref import, value); }
		public string Term { get => term; set => Set(ref term, value); }
		/// <summary>
		/// 0-based index into availableOperationTerms; the server's term code is TermIndex + 1.
		/// </summary>
		public int TermIndex { get => termIndex; set => Set(ref termIndex, value); }
		public DateTime OrderDueDate { get => orderDueDate; set => Set(ref orderDueDate, value); }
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
