/*
 * A bank account as a bank name, a CBU and a Currency.
 */
using Belroza.Model.Enums;

namespace Belroza.Model.Orders
{
	public class BankAccount
	{
		public string Bank { get; set; }
		public string CBU { get; set; }
		public Currency Currency { get; set; }
	}
}
