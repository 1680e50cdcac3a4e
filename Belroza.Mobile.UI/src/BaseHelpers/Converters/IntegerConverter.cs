/*
 * Converts a boxed decimal to integer text in SysVar.IntegerFormat, and parses it back. The cast
 * to int truncates toward zero, so 3.9m shows as 3 and -3.9m as -3.
 */
using System;
using System.Globalization;
using Belroza.Mobile.Services.Settings;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.BaseHelpers.Converters
{
    class IntegerConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return ((int)(decimal)value).ToString(SysVar.IntegerFormat);
            }
            catch (Exception)
            {
                return 0.ToString(SysVar.IntegerFormat);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Group separators are removed before parsing; empty or unreadable text reads as 0.
            return int.TryParse((value as string)?.Replace(SysVar.GroupSeparator, ""), out var number) ? number : 0;
        }
    }
}
