using System.Collections.Generic;
using System.Linq;
using Belroza.Mobile.Services.Settings;
using Belroza.Model.Orders;
namespace Belroza.Mobile.Services.Orders
{
    /// <summary>
    /// Validates orders and reports each problem as localized text from the "orderService" section
    /// of the settings text. Every validator checks all of its rules instead of stopping at the
    /// first failure, and IsValid is true only when no message was added. SendOrder makes no
    /// request: it stamps a random order number and reports success. IsOption classifies a ticker
    /// by its pattern.
    /// </summary>
    public static class OrderService
    {
        const string ClassName = "orderService";
        public static OrderValidationResult ValidateOrder(Order order)
        {
            var result = new List<string>();
            if (string.IsNullOrEmpty(order.Ticker))
            {
                result.Add(SysVar.GetText(ClassName, "tickerEmpty"));
            }

            // An order passes this rule when either a quantity or an import amount is given. Only
            // both being zero adds "noData".
            if (order.Quantity == 0 && order.Import == 0)
            {
                result.Add(SysVar.GetText(ClassName, "noData"));
            }

            // A zero price adds its own message, so an order with an empty ticker and no price
            // gets two messages.
            if (order.Price == 0)
            {
                result.Add(SysVar.GetText(ClassName, "noPrice"));
            }

            return new OrderValidationResult
            {
                Order = order,
                ErrorMessage = result,
                IsValid = !result.Any()
            };
        }

        public static OrderExchangeValidationResult ValidateExchange(ExchangeOrder order)
        {
            var result = new List<string>();
           
            if (order.Quantity == 0)
            {
                result.Add(SysVar.GetText(ClassName, "noData"));
            }
            return new OrderExchangeValidationResult
            {
                Order = order,
                ErrorMessage = result,
                IsValid = !result.Any()
            };
        }

        public static OrderExchangeValidationResult ValidateFundOrder(FundOrder order)
        {
            var result = new List<string>();

            if (order.Quantity == 0)
            {
                result.Add(SysVar.GetText(ClassName, "noData"));
            }
            return new OrderExchangeValidationResult
            {
                Order = order,
                ErrorMessage = result,
                IsValid = !result.Any()
            };
        }

        public static OrderValidationResult SendOrder(Order order)
        {
            var random = new System.Random();
            // Next(1000, 5000) yields 1000 through 4999. A new Random is created on every call.
            order.OrderNumber = random.Next(1000, 5000);
            return new OrderValidationResult
            {
                IsValid = true,
                Order = order,
                ErrorMessage = null
            };
        }

        public static bool IsOption(string ticker)
        {
            if (string.IsNullOrEmpty(ticker))
                return false;
            try
            {
                // Four characters from A-Z or a dot, then a digit, then anything, ending in an
                // uppercase letter. For example, "ABCD100X" matches, while "ABC1X" fails because
                // only three characters come before the digit.
                return new System.Text.RegularExpressions.Regex("^[A-Z.]{4}\\d.*[A-Z]$").Match(ticker).Success;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }

}
