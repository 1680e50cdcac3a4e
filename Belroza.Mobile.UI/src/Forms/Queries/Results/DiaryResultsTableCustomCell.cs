/*
 * Builds one row of a diary results list as a Xamarin.Forms ViewCell: a header line with the
 * ticker on the left and the variation on the right, above a one-row grid of quantity, price and
 * variation amount, all bound to DiaryResultModel properties through UIHelper. Row shading comes
 * from an int counter under "DiaryResultGridRowIndex" in Application.Current.Properties. Each cell
 * reads that counter when it is built and then advances it by one, so the key must be set before
 * the first cell is created.
 */
using System;
using System.Linq.Expressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Mobile.UI.Models.Queries;
using Belroza.Mobile.UI.Models.Prices;

namespace Belroza.Mobile.UI.Forms.Queries.Results
{
    public class DiaryResultsTableCustomCell : ViewCell
    {
        public DiaryResultsTableCustomCell()
        {
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0,
                Padding = new Thickness(1, 1)
            };

            // The unboxing cast throws if the key is absent or holds something other than an int;
            // the value counts cells constructed so far.
            int rowIndex = (int)Xamarin.Forms.Application.Current.Properties["DiaryResultGridRowIndex"];

            int FontSize = 12;

            var price = UIHelper.CreateLabel<DiaryResultModel>(x => x.Price, FormatType.MoneyDecimal, Color.Default, TextAlignment.Center, fontSize: FontSize, thickness: new Thickness(5, 5));
            var ticker = UIHelper.CreateLabel<DiaryResultModel>(x => x.Ticker, FormatType.Default, Color.Default, TextAlignment.Start, fontSize: 15, thickness: new Thickness(5, 5));
            var quantity = UIHelper.CreateLabel<DiaryResultModel>(x => x.Quantity, FormatType.Integer, Color.Default, TextAlignment.Center, fontSize: FontSize, thickness: new Thickness(5, 5));
            var variation = UIHelper.CreateLabel<DiaryResultModel>(x => x.Variation, FormatType.Variation, Color.Default, TextAlignment.Center, fontSize: 15);
            // The amount label goes inside a layout built from the same VariationAmount binding,
            // and its white text relies on that layout's background rather than the grid's.
            var variationAmount = UIHelper.CreateBackgroundLayout<DiaryResultModel>(x => x.VariationAmount);
            variationAmount.Children.Add(UIHelper.CreateLabel<DiaryResultModel>(x => x.VariationAmount, FormatType.Money, Color.Default, TextAlignment.Center, fontSize: FontSize, textColor: Color.White, thickness: new Thickness(5, 5)));

            grid.Children.Add(quantity, 0, 0);
            grid.Children.Add(price, 1, 0);
            grid.Children.Add(variationAmount, 2, 0);

            ticker.HorizontalOptions = LayoutOptions.StartAndExpand;
            variation.HorizontalOptions = LayoutOptions.EndAndExpand;

            // Even counter values get the "unEvenRowBackgroundColor" shade and odd ones white: a
            // cell reading 0 gets the shade and stores 1, so the next cell reads 1 and is white.
            var StockCell = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(0, 0),
                BackgroundColor = rowIndex % 2 == 0 ? UIHelper.GetUIColor("unEvenRowBackgroundColor") : Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = 
                {
                    new StackLayout {Orientation = StackOrientation.Horizontal, 
                        Children = 
                        {
                            ticker,
                            variation
                        }
                    },                            
                    grid
                }
            };

            var group = new StackLayout { BackgroundColor = Color.Silver, Children = { StockCell } };

            if(App.Opera())
            {
                var TapAction = new TapGestureRecognizer();
                // BindingContext is read when the tap happens, not at construction, so the handler
                // acts on whatever item the cell is bound to at that moment.
                TapAction.Tapped += (s, e) =>
                    {
                        OfferTap((DiaryResultModel)BindingContext);
                    };
                group.GestureRecognizers.Add(TapAction);
            }
            View = group;
            // The increment comes after the shading is chosen, so this cell used the value it
            // read.
            Xamarin.Forms.Application.Current.Properties["DiaryResultGridRowIndex"] = (rowIndex + 1);
        }

        private void OfferTap(DiaryResultModel model)
        {
            App.SetOrderPage(model.Ticker, 0);
        }
    }
}
