/*
 * Button with the app's common look. The constructor applies enabled and visible state, text, a
 * fixed margin, and optional padding, alignment and font size. SetStyle then colors it from the
 * buttons section of the UI settings, and the optional click handler is attached last. SetStyle
 * can be called again later to restyle an existing button.
 */
using System;
using Belroza.Mobile.UI.Connectivity;
using Belroza.Mobile.UI.BaseHelpers;
using Xamarin.Forms;
using Belroza.Model.UI;

namespace Belroza.Mobile.UI.UI
{    
    public class BaseButton : Button
    {
        /// <summary>
        /// Estilo incial del botón
        /// </summary>
        private UIStyle InitialStyle { get; set; }

        /// <summary>
        /// Creates a button form Belroza DP
        /// </summary>
        /// <param name="text">Text</param>
        /// <param name="style">Style</param>
        /// <param name="isEnabled">Enabled</param>
        /// <param name="padding">Padding</param>
        /// <param name="isVisible">Visible</param>
        /// <param name="horizontalOptions">Horizontal options</param>
        /// <param name="fontSize">Font size</param>
        /// <param name="onClick">Event handler</param>
        public BaseButton(string text, UIStyle style = UIStyle.Default, bool isEnabled = true, 
            Thickness? padding = null, bool isVisible = true, LayoutOptions? horizontalOptions = null, 
            int? fontSize = null, EventHandler onClick = null)
        {
            //Tipeo
            this.IsEnabled = isEnabled;
            this.IsVisible = isVisible;

            //Contenido
            this.Text = text;

            //Espaciado
            this.Margin = new Thickness(2);
            // Padding defaults to 2 on every side when not given. Horizontal options and font size
            // are set only when given; otherwise Xamarin's defaults stay.
            this.Padding = padding != null ? (Thickness)padding :  new Thickness(2);
            if(horizontalOptions != null) { this.HorizontalOptions = (LayoutOptions)horizontalOptions; }
            if(fontSize != null) { this.FontSize = (int)fontSize; }

            //Estilo
            SetStyle(style);
            if (onClick != null) { this.Clicked += onClick; }
        }

        public void SetStyle(UIStyle style)
        {
            // The requested style is recorded even for None, before any early return.
            InitialStyle = style;
            // Colors start from the default keys. Danger, Success and Primary swap both keys,
            // while Default or any other value keeps them. For example, Success uses
            // successBackground for the border and successColor for the text.
            var borderColor = UIHelper.GetUIColor("buttons", "defaultBackground");
            var textColor = UIHelper.GetUIColor("buttons", "defaultColor");
            switch (style)
            {
                case UIStyle.Danger:
                    borderColor = UIHelper.GetUIColor("buttons", "dangerBackground");
                    textColor = UIHelper.GetUIColor("buttons", "dangerColor");
                    break;
                case UIStyle.Success:
                    borderColor = UIHelper.GetUIColor("buttons", "successBackground");
                    textColor = UIHelper.GetUIColor("buttons", "successColor");
                    break;
                case UIStyle.Primary:
                    borderColor = UIHelper.GetUIColor("buttons", "primaryBackground");
                    textColor = UIHelper.GetUIColor("buttons", "primaryColor");
                    break;
                case UIStyle.None:
                    // None leaves the border, background and text color untouched, so the button
                    // keeps whatever look it already had.
                    return;
            };

            // The background key colors only the border; the fill is always white, with a border 2
            // wide.
            this.BorderColor = borderColor;
            this.BorderWidth = 2;
            this.BackgroundColor = Color.White;
            this.TextColor = textColor;
        }

    }
}
