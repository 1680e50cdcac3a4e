/*
 * Colored bar that shows an amount as bold, centered white text, formatted by StringHelper with a
 * dollar sign, and fills the available width.
 */
using Belroza.Mobile.Services.Settings;
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Model.UI;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.UI
{
    public class ResultLabel : StackLayout
    {
        public ResultLabel(decimal amount)
        {
            this.VerticalOptions = LayoutOptions.End;
            this.Padding = new Thickness(20, 10);
            // Zero counts as a gain: 0 and 12.5 get the success green, while -3 gets the danger
            // red.
            this.BackgroundColor = amount >= 0 ?
                UIHelper.GetSuccessGreen() : 
                UIHelper.GetDangerRed();
            this.HorizontalOptions = LayoutOptions.FillAndExpand;
            this.Children.Add(new BaseLabel(StringHelper.Format(amount, "$"))
            {
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontSize = 20,
                FontAttributes = FontAttributes.Bold
            });
        }
    }
}
