/*
 * Entry that takes a placeholder plus an optional keyboard and maximum length, each applied only
 * when given, and can produce its own caption.
 */
using Belroza.Mobile.UI.Connectivity;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.UI
{
    public class BaseEntry : Entry, ILabeleable
    {
        public BaseEntry(string placeHolder, Keyboard keyboard = null, int? maxLength = null)
        {
            this.Placeholder = placeHolder;
            if (keyboard != null)
            {
                this.Keyboard = keyboard;
            }
            if(maxLength != null) { this.MaxLength = (int)maxLength; }
        }

        public BaseLabel CreateLabel(string text = null)
        {
            // Placeholder Email gives Email:, and with no text and no placeholder the caption is
            // just a colon.
            return new BaseLabel((text ?? this.Placeholder) + ":");
        }
    }
}
