/*
 * Bold black label built on BaseLabel. The black set here overrides whatever text color the style
 * argument chose in the base constructor.
 */
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Model.UI;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.UI
{
    public class BaseResumeLabel : BaseLabel
    {
        public BaseResumeLabel(string text = null, 
                          UIStyle style = UIStyle.Default, 
                          int fontSize = 16, 
                          string label = null) 
            : base(text, style, fontSize, label)
        {
            this.TextColor = Color.Black;
            this.FontAttributes = FontAttributes.Bold;          
        }
    }
}
