using System;
using System.Globalization;
using Belroza.Mobile.Services.Settings;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.BaseHelpers
{
    /// <summary>
    /// Shows a decimal in the settings' decimal format and reads back what the user typed; text
    /// that is not a number reads as 0. While the user types, the value read back is shown as it
    /// was typed, so "1." stays "1." instead of turning into "1.00".
    /// </summary>
    public class DecimalConverter : IValueConverter
    {
        string typed;
        decimal typedValue;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is decimal number)) return value?.ToString();
            return typed != null && number == typedValue ? typed : number.ToString(SysVar.DecimalFormat);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            typed = value as string;
            typedValue = decimal.TryParse(typed, NumberStyles.Number, CultureInfo.CurrentCulture, out var number) ? number : 0m;
            return typedValue;
        }
    }
}
