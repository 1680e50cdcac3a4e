/*
 * Stack with padding and spacing of 5 on the configured background color. AddChild returns the
 * container so calls can chain, as in new BaseContainer().AddChild(a).AddChild(b).
 */
using Belroza.Mobile.UI.BaseHelpers;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.UI
{
    public class BaseContainer : StackLayout
    {
        public BaseContainer()
        {
            this.Padding = new Thickness(5);
            this.Spacing = 5;
            this.BackgroundColor = UIHelper.GetUIColor("backgroundColor");
        }

        public BaseContainer AddChild(View child)
        {
            Children.Add(child);
            return this;
        }
    }
}
