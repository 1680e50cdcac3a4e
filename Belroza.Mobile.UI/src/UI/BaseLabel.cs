/*
 * Label whose text color comes from a style, with an optional caption that CreateLabel turns into
 * a separate label for BaseCard. The constructor sets size and text, applies the style color and
 * stores the caption with a colon appended. It then applies font attributes and an optional
 * explicit color.
 */
using Belroza.Mobile.Services.Settings;
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Model.UI;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.UI
{
    public class BaseLabel : Label, ILabeleable
    {
        private string Label { get; set; }

        /// <summary>
        /// Primary label
        /// </summary>
        public BaseLabel(string text = null, 
                         UIStyle style = UIStyle.Default, 
                         int fontSize = 16, 
                         string label = null,
                         Color? fontColor = null,
                         FontAttributes fontAttributes = FontAttributes.None)
        {
            this.FontSize = fontSize;
            this.Text = text;
            this.SetStyle(style);
            this.Label = label != null ? label + ":" : null;

            this.FontAttributes = fontAttributes;
            // This is set after SetStyle, so an explicit fontColor overrides the style color.
            if (fontColor != null) { this.TextColor = (Color)fontColor; }

        }

        public void SetStyle(UIStyle style)
        {
            // Danger, Success and Primary reuse the buttons' background colors as text colors, and
            // None keeps the current color.
            switch (style)
            {
                //color del style
                case UIStyle.Danger:
                    this.TextColor = UIHelper.GetUIColor("buttons", "dangerBackground");
                    break;
                case UIStyle.Success:
                    this.TextColor = UIHelper.GetUIColor("buttons", "successBackground");
                    break;
                case UIStyle.Default:
                    this.TextColor = Color.DarkGray;
                    break;
                case UIStyle.Primary:
                    this.TextColor = UIHelper.GetUIColor("buttons", "primaryBackground");
                    break;
                case UIStyle.None:
                    break;
                default:
                    this.TextColor = UIHelper.GetUIColor("buttons", "defaultBackground");
                    break;
            };
        }

        /// <summary>
        /// Returns a label with the stored caption, which already ends in a colon, or null when
        /// none was given; BaseCard treats null as no caption. The argument is not consulted.
        /// </summary>
        public BaseLabel CreateLabel(string placeHolder)
        {
            if (this.Label != null)
                return new BaseLabel(this.Label);

            return null;
        } 
    }
}
