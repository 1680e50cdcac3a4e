/*
 * Stack with horizontal padding of 5, vertical padding of 2 and spacing of 5.
 */
using Xamarin.Forms;

namespace Belroza.Mobile.UI.UI
{
    public class BaseContentLayout : StackLayout
    {
        public BaseContentLayout()
        {
            this.Padding = new Thickness(5,2);
            this.Spacing = 5;
        }
    }
}
