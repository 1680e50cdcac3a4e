using System;
using System.Globalization;
using Belroza.Mobile.Services.Settings;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.BaseHelpers
{
    /// <summary>
    /// Shows a decimal in the settings' decimal format and reads back what the user typed;
    /// text that is not a number reads as 0.
    /// </summary>
    public class DecimalConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is decimal number ? number.ToString(SysVar.DecimalFormat) : value?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return decimal.TryParse(value as string, NumberStyles.Number, CultureInfo.CurrentCulture, out var number) ? number : 0m;
        }
    }
}
