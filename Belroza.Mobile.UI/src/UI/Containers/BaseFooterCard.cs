/*
 * Two footer containers, both pinned to the bottom with the same padding and full width.
 * BaseFooterCard extends BaseCard around one view. BaseFooter is a plain StackLayout that adds its
 * view only when one is given.
 */
using Xamarin.Forms;

namespace Belroza.Mobile.UI.UI.Containers
{
    public class BaseFooterCard : BaseCard
    {
        public BaseFooterCard(View view) : base(view)
        {
            VerticalOptions = LayoutOptions.End;
            Padding = new Thickness(20, 10);
            HorizontalOptions = LayoutOptions.FillAndExpand;
        }
    }

    public class BaseFooter : StackLayout
    {
        public BaseFooter(View view = null) 
        {
            
            VerticalOptions = LayoutOptions.End;
            Padding = new Thickness(20, 10);
            HorizontalOptions = LayoutOptions.FillAndExpand;


            if (view != null)
            {
                Children.Add(view);
            }
        }
    }
}
