/*
 * Chooses a background color from the sign of a decimal variation, looked up through
 * UIHelper.GetUIColor. Zero gives neutralBlue, a positive value gives successGreen and a negative
 * value gives dangerRed.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.BaseHelpers.Converters
{
    class VariationBackgroundColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast sits outside the try, so a non-decimal value throws instead of falling
            // back.
            var val = (decimal) value;
            Color color;

            try
            {
                if (val == 0)
                    color = UIHelper.GetUIColor("neutralBlue");
                else if (val > 0)
                    color = UIHelper.GetUIColor("successGreen");
                else
                    color = UIHelper.GetUIColor("dangerRed");
            }
            catch (Exception)
            {
                // Any exception from the lookup retries with neutralBlue.
                color = UIHelper.GetUIColor("neutralBlue");
            }

            return color;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
