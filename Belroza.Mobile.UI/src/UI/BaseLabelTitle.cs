/*
 * Centered, full-width title label with a default font size of 30. Its text color is set to the
 * primary color after the base constructor runs, so it replaces the color the style chose.
 */
using Belroza.Mobile.Services.Settings;
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Model.UI;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.UI
{
    public class BaseLabelTitle : BaseLabel, ILabeleable
    {
        private string Label { get; set; }               

        public BaseLabelTitle(string text = null,
                              UIStyle style = UIStyle.Default,
                              int fontSize = 30,
                              string label = null) 
            : base(text, style, fontSize, label)
        {
            this.HorizontalOptions = LayoutOptions.FillAndExpand;
            this.HorizontalTextAlignment = TextAlignment.Center;          
            this.TextColor = UIHelper.GetPrimaryColor();
        }
    }
}
