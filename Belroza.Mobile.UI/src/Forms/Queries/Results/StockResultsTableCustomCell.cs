/*
 * Builds one row of a stock results list as a ViewCell: a two-row grid with ticker, buy variation
 * and buy variation amount on top, and quantity, buy price and current price below, each label
 * bound to a DiaryResultModel property through UIHelper. It reads the "DiaryResultGridRowIndex"
 * counter in Application.Current.Properties for alternate-row shading and increments it once per
 * constructed cell, so that key must already hold an int.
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
    public class StockResultsTableCustomCell : ViewCell
    {
        public StockResultsTableCustomCell()
        {
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0,
                Padding = new Thickness(0, 0)
            };

            // This is the same key the diary cell uses, so when both cell types are built in one
            // session the stripes carry on across them instead of restarting at zero.
            int rowIndex = (int)Xamarin.Forms.Application.Current.Properties["DiaryResultGridRowIndex"];

            var FontSize = 12;

            var price = UIHelper.CreateLabel<DiaryResultModel>(x => x.Price, FormatType.Decimal, Color.Default, TextAlignment.Center, fontSize: FontSize, thickness: new Thickness(5, 5));
            var buyPrice = UIHelper.CreateLabel<DiaryResultModel>(x => x.BuyPrice, FormatType.Decimal, Color.Default, TextAlignment.Center, fontSize: FontSize, thickness: new Thickness(5, 5));
            var ticker = UIHelper.CreateLabel<DiaryResultModel>(x => x.Ticker, FormatType.Default, Color.Default, TextAlignment.Start, fontSize: 15, thickness: new Thickness(5, 5), bold: true);
            var quantity = UIHelper.CreateLabel<DiaryResultModel>(x => x.Quantity, FormatType.Integer, Color.Default, TextAlignment.Center, fontSize: FontSize, thickness: new Thickness(5, 5));
            var buyVariation = UIHelper.CreateLabel<DiaryResultModel>(x => x.BuyVariation, FormatType.Variation, Color.Default, TextAlignment.Center, fontSize: 15, thickness: new Thickness(5, 5));
            // The amount label sits inside a layout built from the BuyVariationAmount binding,
            // with white text at size 15, where the diary cell's amount uses size 12.
            var buyVariationAmount = UIHelper.CreateBackgroundLayout<DiaryResultModel>(x => x.BuyVariationAmount);
            buyVariationAmount.Children.Add(UIHelper.CreateLabel<DiaryResultModel>(x => x.BuyVariationAmount, FormatType.Money, Color.Default, TextAlignment.Center, fontSize: 15, textColor: Color.White, thickness: new Thickness(5, 5)));

            // Both rows share column positions: column 0 holds ticker over quantity, column 1 buy
            // variation over buy price, column 2 amount over price.
            grid.Children.Add(ticker, 0, 0);
            grid.Children.Add(buyVariation, 1, 0);
            grid.Children.Add(buyVariationAmount, 2, 0);
            grid.Children.Add(quantity, 0, 1);
            grid.Children.Add(buyPrice, 1, 1);
            grid.Children.Add(price, 2, 1);

            ticker.HorizontalOptions = LayoutOptions.StartAndExpand;
            buyVariation.HorizontalOptions = LayoutOptions.EndAndExpand;

            var StockCell = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(0, 0),
                BackgroundColor = rowIndex % 2 == 0 ? UIHelper.GetUIColor("unEvenRowBackgroundColor") : Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = 
                {
                    grid
                }
            };

            var group = new StackLayout { BackgroundColor = Color.Silver, Children = { StockCell } };

            if(App.Opera())
            {
                var TapAction = new TapGestureRecognizer();
                // The handler reads BindingContext at tap time and casts it to StockModel.
                TapAction.Tapped += (s, e) =>
                    {
                        OfferTap((StockModel)BindingContext);
                    };
            }
            View = group;
            Xamarin.Forms.Application.Current.Properties["DiaryResultGridRowIndex"] = (rowIndex + 1);
        }

        void OfferTap(StockModel model)
        {
            // Passes the ticker, 0, the model's buy quantity and buy price, null and true; Term
            // goes through Convert.ToInt16, which throws when the value does not fit in a 16-bit
            // integer.
            App.SetOrderPage(model.Ticker, 0, model.BuyQuantity, model.BuyPrice, null, true, Convert.ToInt16(model.Term));
        }
    }
}
