/*
 * Lets a view be shown or hidden by setting IsVisible.
 */
using Xamarin.Forms;

namespace Belroza.Mobile.UI.UI
{
    public static class ViewExtensions
    {
        public static void Visible(this View view, bool visible)
        {
            view.IsVisible = visible;
        }
    }
}
