// Stand-in for OxyPlot.Xamarin.Forms (not served here): a view that holds a PlotModel and renders nothing.
using OxyPlot;

namespace OxyPlot.Xamarin.Forms
{
    public class PlotView : global::Xamarin.Forms.View
    {
        public PlotModel Model { get; set; }
    }

    public static class ColorExtensions
    {
        public static OxyColor ToOxyColor(this global::Xamarin.Forms.Color color)
        {
            return OxyColor.FromAColor((byte)(color.A * 255), OxyColor.FromRgb((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255)));
        }
    }
}
