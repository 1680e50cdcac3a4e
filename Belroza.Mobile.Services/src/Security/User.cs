/*
 * Holds the user returned by login. Json.NET maps the "Asociados" key to AvailableStockAccounts
 * and "Dni" to IdNumber, and the other properties bind by name. Error is also filled locally when
 * login fails.
 */
using Belroza.Model.General;
using System.Collections.Generic;
using Belroza.Model.Orders;
using Newtonsoft.Json;

namespace Belroza.Mobile.Services.Security
{
    public class User
    {
        [JsonProperty(PropertyName = "Asociados")]
        public List<StockAccountInformation> AvailableStockAccounts
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, so a reply without this key leaves it null instead of false.
        /// </summary>
        public bool? Opera
        {
            get;
            set;
        }

        public string Token
        {
            get;
            set;
        }

        public string Error
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "Dni")]
        public string IdNumber
        {
            get;
            set;
        }

        public List<BankAccount> BankAccounts
        {
            get;
            set;
        }

        public User()
        {
            // A reply without bank accounts leaves this as an empty list instead of null.
            BankAccounts = new List<BankAccount>();
        }
    }
}
