/*
 * Results of checking an order or a dollar order: the order checked, whether it passed, and the
 * messages.
 */
using System.Collections.Generic;

namespace Belroza.Model.Orders
{
	public class OrderValidationResult
	{
		public Order Order { get; set; }
		public List<string> ErrorMessage { get; set; }
		public bool IsValid { get; set; }
	}

	public class OrderExchangeValidationResult
	{
		public FundOrder Order { get; set; }
		public List<string> ErrorMessage { get; set; }
		public bool IsValid { get; set; }
	}
}
