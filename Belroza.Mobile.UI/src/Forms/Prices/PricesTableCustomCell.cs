/*
 * Defines the list cell for one StockModel row in the prices table. Across a nine-column grid it
 * shows the ticker over a variation-driven background, then the price, the percent variation, a
 * buy and sell button and a chart icon. The cell reads its data through bindings on the binding
 * context it receives, and both of its interactions take the ticker from that context. Clicking
 * the button opens the order page for that ticker, while tapping the row opens the stock detail
 * modal.
 */
using System;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;
using Xamarin.Forms.Xaml;
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Mobile.UI.Models.Prices;
namespace Belroza.Mobile.UI.Forms.Prices
{
    public class PricesTableCustomCell:ViewCell
    {
        public PricesTableCustomCell()
        {
            // The button text is looked up under pricesPage and buyAndSellButton in the settings
            // text, and its height is fixed at 35 so it fits the row.
            var buyAndSellButton = new Belroza.Mobile.UI.UI.BaseButton(Services.Settings.SysVar.GetText("pricesPage","buyAndSellButton"),Belroza.Model.UI.UIStyle.reverse,true,null,App.Opera(),Xamarin.Forms.LayoutOptions.End,9)
            {
                HeightRequest = 35
            };
            // Binding CommandParameter to Ticker lets the Clicked handler know which row's stock
            // was pressed without holding a reference to the model.
            buyAndSellButton.SetBinding(Button.CommandParameterProperty, new Binding("Ticker"));
            buyAndSellButton.Clicked += (object sender, EventArgs args) =>
            {
                // The parameter is cast with as, so a non-string value arrives as null; the second
                // argument is always 0.
                App.SetOrderPage(((Button)sender).CommandParameter as string, 0);
            };

            // Grid children are given as left, right, top, bottom with exclusive right edges. The
            // ticker spans columns 0 to 2, the price 3 to 4, the variation 5 to 6, the button
            // column 7 and the icon column 8, all in row 0.
            var grid = new Grid
            {
                HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0,
                Padding = new Thickness(2, 0),
                Children =
                {
                    
                    {
                        new StackLayout 
                        {
                            Orientation = StackOrientation.Horizontal,
                            Padding = new Thickness(2, 0),
                            Children =
                            {
                                BaseHelpers.UIHelper.CreateBackgroundLayout<StockModel>(x => x.Variation),
                                BaseHelpers.UIHelper.CreateLabel<StockModel>(x => x.Ticker, FormatType.int_format, Color.Default, TextAlignment.Start),
                            }
                        }, 0, 3, 0, 1
                    },
                    { BaseHelpers.UIHelper.CreateLabel<StockModel>(x => x.Price, FormatType.money_format, Color.Default, TextAlignment.End),3, 5, 0 , 1 },
                    { BaseHelpers.UIHelper.CreateLabel<StockModel>(x => x.Variation, FormatType.percent_format, Color.Default, TextAlignment.End),5, 7, 0 , 1 },
                    { buyAndSellButton, 7, 8, 0, 1 },
                    { new Image
                        {
                            Source = "chartp.png"
                            ,WidthRequest = 10,
                        },8, 9, 0,1  }
                    
                }
            };

            var content = new StackLayout
                {
                    Spacing = 0,
                    Padding = new Thickness(0),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Children =
                    {
                        grid
                    },
                };
            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("Ticker"));
            tap.Tapped += (object s, EventArgs e) =>
            {

                // The row's StockModel comes from the sender's binding context, inherited from the
                // cell, and supplies both the ticker and the model handed to the modal.
                var vm = (s as View).BindingContext as StockModel;

                App.PopStockDetailModal(new Models.General.StockDetailModal
                {
                    Ticker = vm.Ticker,
                    Term = App.Panel != "opciones"?App.Term:string.Empty,
                    Model = vm
                });
            };
            // The recognizer is attached to the outer stack that becomes the cell's view, so the
            // tap covers the row's whole area.
            content.GestureRecognizers.Add(tap);
            View = content;
        }
    }
}
