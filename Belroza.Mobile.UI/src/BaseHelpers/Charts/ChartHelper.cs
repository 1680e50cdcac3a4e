/*
 * Declares an empty ChartHelper class inside the OxyPlot-importing charts namespace.
 */
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Xamarin.Forms;

namespace Belroza.Mobile.UI.BaseHelpers.Charts
{
    public class ChartHelper
    {
    }
}
