/*
 * Places a Switch between two labels in a horizontal row and reports which side's text is
 * selected. IsToggled returns the switch state, flipped when inverted is set. GetSelectedValue
 * maps false to the left text and true to the right text. CreateLabel builds a caption ending in a
 * colon.
 */
using System;
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Model.UI;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.UI
{
    public class BaseSwitch : StackLayout, ILabeleable
    {
        string Label { get; set; }

        string _left { get; set; }

        string _right { get; set; }

        string _placeHolder { get; set; }
        Switch _switch { get; set; }

        /// <summary>
        /// Flips the logical reading of the switch. For example, with inverted true and the switch
        /// on, IsToggled returns false and GetSelectedValue returns the left text.
        /// </summary>
        bool _inverted { get; set; }
        public BaseSwitch(string placeHolder, string left, string right, int fontSize = 16, bool inverted = false, EventHandler<ToggledEventArgs> onToggle = null)
        {
            _placeHolder = placeHolder;
            _left = left;
            _right = right;
            _switch = new Switch { OnColor = UIHelper.GetPrimaryColor() };

            HorizontalOptions = LayoutOptions.CenterAndExpand;
            Orientation = StackOrientation.Horizontal;

            Children.Add(new BaseLabel(_left, UIStyle.NORMAL, fontSize));
            Children.Add(_switch);
            Children.Add(new BaseLabel(_right, UIStyle.NORMAL, fontSize));

            if (onToggle != null)
            {
                // The handler is attached straight to the inner Switch, so its event args carry
                // the raw switch state, not the inverted one.
                _switch.Toggled += onToggle;
            }

            _inverted = inverted;
        }

        public string GetSelectedValue()
        {
            if (!IsToggled())
            {
                return _left;
            }
            else
            {
                return _right;
            }
        }

        public bool IsToggled()
        {
            if (!_inverted)
            {
                return _switch.IsToggled;
            }
            else
            {
                return !_switch.IsToggled;
            }
            
        }

        public BaseLabel CreateLabel(string text = null)
        {
            // A given text such as "Tipo" becomes "Tipo:"; when the text is null, the placeholder
            // is used instead.
            return new BaseLabel((text ?? _placeHolder) + ":", UIStyle.NORMAL);
        }

    }
}
