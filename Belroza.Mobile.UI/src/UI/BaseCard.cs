/*
 * Card frame that wraps one view or a list of views in a white stack with 5 padding, inside an
 * outer stack, with no frame padding. When createLabels is set, each child that implements
 * ILabeleable may get a caption placed just above it.
 */
using System.Collections.Generic;
using Belroza.Mobile.UI.BaseHelpers;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.UI
{
    public class BaseCard : Frame
    {
        public BaseCard(
                        List<View> childrens, 
                        bool createLabels = false)
        {
            var container = new StackLayout();

            var frame = new StackLayout
            {
                Padding = new Thickness(5),
                BackgroundColor = Color.White
            };

            // childrens must not be null; an empty list gives an empty white stack.
            foreach (var c in childrens)
            {
                // For example, a BaseEntry with placeholder Email gets an Email: label before it.
                // A BaseLabel built without a label returns null, so nothing is added.
                if (createLabels && c is ILabeleable)
                {
                    var label = (c as ILabeleable).CreateLabel(null);
                    if(label != null)
                        frame.Children.Add(label);
                }
                frame.Children.Add(c);
            }
            container.Children.Add(frame);

            this.Padding = new Thickness(0);
            this.Content = container;
        }

        public BaseCard(View children)
        {
            var container = new StackLayout();

            var frame = new StackLayout
            {
                Padding = new Thickness(5),
                BackgroundColor = Color.White
            };

            frame.Children.Add(children);
            container.Children.Add(frame);

            this.Padding = new Thickness(0);
            this.Content = container;
        }

        private void CreateCard()
        {
            // The look depends on the platform: on iOS the frame is flat and transparent, and
            // elsewhere it gets a black outline.
            if (Device.RuntimePlatform == Device.iOS)
            {
                this.HasShadow = false;
                this.BorderColor = Color.Transparent;
                this.BackgroundColor = Color.Transparent;
            }
            else
            {
                this.OutlineColor = Color.Black;
            }
        }
    }
}
