/*
 * Request models for account movement calls. AddBankAccountRequest carries the data to register a
 * bank account, and Newtonsoft.Json writes each property under the key given in its JsonProperty
 * attribute. GetBankAccountsRequest carries no data.
 */
using Belroza.Model.Enums;
using Newtonsoft.Json;

namespace Belroza.Model.AccountMovements
{

	#region Requests

	public class AddBankAccountRequest
	{
		[JsonProperty(PropertyName = "Id")]
		public string IdNumber { get; set; }
		[JsonProperty(PropertyName = "comitente")]
		public int AccountNumber { get; set; }
		/// <summary>
		/// Cbu has no JsonProperty attribute, so it is written under its own name, "Cbu".
		/// </summary>
		public string Cbu { get; set; }
		/// <summary>
		/// With default Newtonsoft settings the enum is written as its number, 0 or 9000.
		/// </summary>
		[JsonProperty(PropertyName = "moneda")]
		public Currency Currency { get; set; }
		/// <summary>
		/// This is a free string, not the BankAccountType enum, so any value passes.
		/// </summary>
		[JsonProperty(PropertyName = "tipoCuenta")]
		public string BankAccountType { get; set; }
		[JsonProperty(PropertyName = "nombreTitular")]
		public string AccountHolderName { get; set; }
		[JsonProperty(PropertyName = "cuitTitular")]
		public string AccountHolderCuit { get; set; }
		[JsonProperty(PropertyName = "cuenta")]
		public string BankAccountNumber { get; set; }
		/// <summary>
		/// The bank account number is the fourth argument, before currency, which does not follow
		/// the property order; swapping string arguments here compiles without error.
		/// </summary>
		public AddBankAccountRequest(string idNumber, int accountNumber, string cbu, string bankAccountNumber, Currency currency, string bankAccountType, string accountHolderName, string accountHolderCuit)
		{
			IdNumber = idNumber;
			AccountNumber = accountNumber;
			Cbu = cbu;
			Currency = currency;
			BankAccountType = bankAccountType;
			AccountHolderName = accountHolderName;
			AccountHolderCuit = accountHolderCuit;
			BankAccountNumber = bankAccountNumber;
		}
	}

	/// <summary>
	/// Serializes as an empty JSON object.
	/// </summary>
	public class GetBankAccountsRequest
	{
	}

	#endregion
}
