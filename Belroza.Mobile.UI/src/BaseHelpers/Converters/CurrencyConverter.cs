using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.BaseHelpers.Converters
{
    public class CurrencyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return decimal.Parse(value.ToString()).ToString("C");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Every non-digit is dropped and the last two digits are taken as cents: "$12.34"
            // becomes 1234, then 12.34; a minus sign makes it negative.
            var negative = value.ToString().Contains("-");
            var val = Regex.Replace(value.ToString(), @"\D", String.Empty);

            if (val.Length <= 0)
                return 0m;

            long outputNumber;

            // Digit runs too long for a long give 0 instead of throwing.
            if (!long.TryParse(val, out outputNumber))
                return 0m;

            if (outputNumber <= 0)
                return 0m;

            return ((decimal)outputNumber) / 100 * (negative ? -1 : 1);
        }
    }
}
