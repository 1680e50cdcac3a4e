/*
 * Builds a selector page with one tappable row per entry of MenuService.PricesMenuItems, and each
 * row shows a list icon, the item name and an arrow. Tapping a row asks the owning PricesPage to
 * switch to that panel. Once that await finishes, the row pops the top modal page so the selector
 * closes. The PricesPage given to the constructor is the only state the rows share.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.Forms.Prices.Menu
{
    public class PanelSelectorPage:BaseContentPage
    { 
        /// <summary>
        /// Kept so every row's tap handler can call ChangePanel on the page that opened this
        /// selector.
        /// </summary>
        private PricesPage PricesPage;

		public PanelSelectorPage(PricesPage pricesPage)
        {
            PricesPage = pricesPage;

            BackgroundColor = Belroza.Mobile.UI.BaseHelpers.UIHelper.GetUIColor("backgroundColor");

            var stack = new StackLayout { Padding = new Thickness(5) };
            // Rows are added in the order CreateChildren returns them, which follows the menu item
            // order; with no menu items the page shows only an empty padded stack.
            foreach(var child in CreateChildren())
            {
                stack.Children.Add(child);
            }

            Content = stack;
		}

        /// <summary>
        /// Returns one styled horizontal row per menu item, each with its own tap handler, leaving
        /// the caller to place them in a layout.
        /// </summary>
        private List<View> CreateChildren()
        {
            var listChildren = new List<View>();
            foreach(var item  in Services.Menu.MenuService.PricesMenuItems)
            {
                var box = new StackLayout
                {
                    Spacing = 5,
                    Padding = new Thickness(20,10),
                    BackgroundColor = Color.White,
                    Orientation =  StackOrientation.Horizontal,
                    Children =
                    {
                        new Image
                        {
                            Source = "list.png",
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Center,
                            WidthRequest = 25
                        },
                        new Label {
                            TextColor = Belroza.Mobile.UI.BaseHelpers.UIHelper.GetSubHeaderBackColor(),
                            Text = item.Name,
                            FontAttributes = FontAttributes.Bold,
                            FontSize = 20,
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            VerticalOptions = LayoutOptions.Center
                        },
                        new Image
                        {
                            Source = "flecha_vin.png",
                            HorizontalOptions = LayoutOptions.End,
                            VerticalOptions = LayoutOptions.Center,
                            WidthRequest = 25
                        }
                    }
                };

                var tap = new TapGestureRecognizer();
                // Each foreach iteration gets its own item variable, so every handler switches to
                // the item of its own row rather than the last one in the list.
                tap.Tapped += async(object s,EventArgs e) =>
                {
                    // The panel change is awaited first, so the selector is dismissed only after
                    // PricesPage has finished switching.
                    await PricesPage.ChangePanel(item);

                    this.Navigation.PopModalAsync();
                };

                box.GestureRecognizers.Add(tap);

                listChildren.Add(box);

            }

            return listChildren;
        }

    }
}
