using System.Text.RegularExpressions;
using Belroza.Mobile.Services.Settings;

namespace Belroza.Mobile.UI.BaseHelpers
{
    public static class StringHelper
    {
        /// <summary>
        /// A number in the settings' decimal format, after "$" or before "%" when symbol is one of them.
        /// </summary>
        public static string Format(decimal value, string symbol)
        {
            var number = value.ToString(SysVar.DecimalFormat);
            if (symbol == "%") return number + " %";
            return string.IsNullOrEmpty(symbol) ? number : symbol + " " + number;
        }

        /// <summary>
        /// "CajaDeAhorro" gives "Caja De Ahorro".
        /// </summary>
        public static string SplitCamelCase(this string value)
        {
            return Regex.Replace(value, "(?<=[a-z])(?=[A-Z])", " ");
        }
    }
}
