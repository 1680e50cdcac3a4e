using System.Collections.Generic;
using Belroza.Model.Enums;
using Belroza.Model.Orders;
using Newtonsoft.Json;

namespace Belroza.Mobile.UI.Models.AccountMovements
{
    /// <summary>
    /// A withdrawal: amount, currency and the bank account it goes to.
    /// </summary>
    public class AccountMovementModel
    {
        public decimal Amount { get; set; }
        public Currency Currency { get; set; } = Currency.ARS;
        public bool IsDollar { get; set; }
        /// <summary>
        /// The picker's text for the chosen account: "{Bank} {CBU}".
        /// </summary>
        public string BankAccountSelector { get; set; }
        public BankAccount BankAccount { get; set; }
    }

    public class AccountMovementsBankAccountsModel : BaseModel
    {
        [JsonProperty("result")]
        public BankAccountsResult Result { get; set; }
    }

    public class BankAccountsResult
    {
        public List<BankAccount> Banks { get; set; } = new List<BankAccount>();
    }
}
