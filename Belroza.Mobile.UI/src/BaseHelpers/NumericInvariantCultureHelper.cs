using System.Globalization;

namespace Belroza.Mobile.UI.BaseHelpers
{
    public static class NumericInvariantCultureHelper
    {
        /// <summary>
        /// Reads a number sent in invariant format ("1234.5"); an empty or unreadable value is 0.
        /// </summary>
        public static decimal ConvertToDecimal(string value)
        {
            return decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number : 0m;
        }
    }
}
