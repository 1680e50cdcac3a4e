/*
 * Shows a decimal in SysVar.DecimalFormat with a trailing "%", and parses it back after removing
 * every "%".
 */
using System;
using System.Globalization;
using Belroza.Mobile.Services.Settings;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.BaseHelpers.Converters
{
    class VariationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((decimal) value).ToString(SysVar.DecimalFormat) + "%";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // decimal.Parse uses the current culture and throws on unreadable text.
            return decimal.Parse((value as string).Replace("%", ""));
        }
    }
}
