/*
 * Formats a decimal as "$" plus SysVar.DecimalFormat text. It parses such text back by stripping
 * minus signs, group separators and "$", then reapplying the sign if any minus was present.
 */
using System;
using System.Globalization;
using Belroza.Mobile.Services.Settings;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.BaseHelpers.Converters
{
    class MoneyDecimalConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            decimal val = (decimal)value;
            return "$" + val.ToString(SysVar.DecimalFormat);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string val = value as string;
            bool isNegative = val.IndexOf("-") > -1;

            decimal returnValue;
            // When the parse fails, returnValue is left at 0, so unreadable text converts back as
            // 0.
            decimal.TryParse(val.Replace("-", "").Replace(SysVar.GroupSeparator, "").Replace("$", ""), out returnValue);

            return isNegative ? returnValue * (-1) : returnValue;
        }
    }
}
