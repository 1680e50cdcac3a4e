using System.Collections.Generic;
using Belroza.Model.Enums;
using Belroza.Model.Orders;
using Belroza.Mobile.UI.Models.General;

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

    public class AccountMovementsBankAccountsModel : BaseRequestModel<BankAccountsResult>
    {
    }

    public class BankAccountsResult
    {
        public List<BankAccount> Banks { get; set; } = new List<BankAccount>();
    }
}
