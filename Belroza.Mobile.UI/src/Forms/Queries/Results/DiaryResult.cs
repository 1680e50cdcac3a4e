/*
 * Shows the day's result for the current account as a page of cards, one per item in the
 * DailyResultRequestModel it is given, with a total label in the footer. OnAppearing sends the
 * user to StockAccountChangePage while the account number is zero, and otherwise runs the base
 * page's Initialize. CreateView and CreateFooter are the BaseQueryPage overrides that turn the
 * request model into the body and the footer. Each card can be tapped to open the order page for
 * its symbol, and the Refresh handler reloads data through GetExternalData.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Belroza.Mobile.Services.Settings;
using Belroza.Mobile.UI.Models.Queries.Results;
using Belroza.Mobile.UI.BaseHelpers.Converters;
using Belroza.Mobile.UI.Connectivity;
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Mobile.UI.Forms.User.StockAccount;
using Belroza.Mobile.UI.UI;
using Newtonsoft.Json;
using Belroza.Mobile.UI.Models.General;
using Belroza.Model.UI;
using Belroza.Mobile.UI.Models.Queries;

namespace Belroza.Mobile.UI.Forms.Queries.Results
{
    public class DiaryResult : BaseQueryPage<BaseRequestModel<DailyResultRequestModel>>
    {
        public DiaryResult()
        {
            Title = "Resultado del día";
            SysVarUrl = "DailyResult";
            Icon = "@android:color/transparent";
        }

        protected override async void OnAppearing()
        {
            // With account zero no query runs and the account change page is pushed instead;
            // OnAppearing fires again when the user returns, so Initialize runs then if an account
            // was picked.
            if (App.AppInfo.AccountNumber == 0)
            {
                await Navigation.PushAsync(new StockAccountChangePage());
            }
            else
            {
                await Initialize();
            }
        }

        internal override async Task<View> CreateView(BaseRequestModel<DailyResultRequestModel> dailyResult)
        {
            // Writes 1 under the same app property key that StockResult's constructor sets, so
            // each build starts from that value.
            Application.Current.Properties["DiaryResultGridRowIndex"] = 1;
            Title = "Resultado del Día";


            // The top card holds the activity indicator and the "Actualizar" button wired to Refresh.
            var content = new BaseContainer
            {
                Children = {
                    new BaseCard(new List<View> {
                        FormActivityIndicator,
                        new BaseButton("Actualizar", UIStyle.Primary, true, null, true, null, null, Refresh ),
                    }, false),
                }
            };

            // One card per item; an empty Items list leaves only the top card with the refresh
            // button.
            foreach (var item in dailyResult.Result.Items)
            {
                // Long symbols get a smaller font to fit the 100-wide label: a 7-character symbol
                // gets 17 and "ABCD" gets 25.
                var symbolFontSize = item.Symbol.Length > 6 ? 17 : 25;
                var tickerLabel = new BaseLabel(item.Symbol, UIStyle.Secondary, symbolFontSize, null, Color.Black, FontAttributes.Bold) { VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand, WidthRequest = 100, HorizontalTextAlignment = TextAlignment.Center };
                // Only a variation above zero is green; zero and negative values both show red,
                // and the amount label uses the same color.
                var colorCard = item.Variation > 0 ? UIHelper.GetSuccessGreen() : UIHelper.GetDangerRed();
                var variationLabel = new BaseLabel(StringHelper.Format(item.Variation, "%"), UIStyle.Secondary, 20, null, colorCard, FontAttributes.Bold) { VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand, WidthRequest = 100, HorizontalTextAlignment = TextAlignment.End };
                var variationAmountLabel = new BaseLabel(StringHelper.Format(item.VariationAmount, "$"), UIStyle.Secondary, 16,null, colorCard) { HorizontalOptions = LayoutOptions.End };
                var closeLabel = new BaseLabel($"Ant: {StringHelper.Format(item.ClosePrice, null)}", UIStyle.Secondary, 16) { HorizontalOptions = LayoutOptions.End };
                var priceLabel = new BaseLabel($"Ult: {StringHelper.Format(item.Price, null)}", UIStyle.Secondary, 16) { HorizontalOptions = LayoutOptions.End};

                var grid = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand };


                // Children.Add takes left, right, top and bottom, so on row 0 the ticker spans
                // columns 0–2, the variation 3–5 and the price stack 6–9.
                grid.Children.Add(tickerLabel, 0, 3, 0, 1);
                grid.Children.Add(variationLabel, 3, 6, 0, 1);

                grid.Children.Add(new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children ={
                        priceLabel,
                        closeLabel,
                        variationAmountLabel,
                }
                }, 6, 10, 0, 1);

                var card = new BaseCard(grid);

                var tap = new TapGestureRecognizer();
                // C# gives the foreach variable a fresh copy each pass, so each card's lambda
                // opens its own symbol. A null Quantity becomes 0 and a negative one is made
                // positive, so -50 passes 50.
                tap.Tapped += (sender, e) =>
                {
                    App.SetOrderPage(item.Symbol, 0, Math.Abs(item.Quantity ?? 0));
                };

                card.GestureRecognizers.Add(tap);
                content.Children.Add(card);
            }

            return content;
        }

        internal override View CreateFooter(BaseRequestModel<DailyResultRequestModel> dailyResult)
        {
            // The footer takes only TotalResult from the request model passed in.
            return new ResultLabel(dailyResult.Result.TotalResult);
        }

        private StackLayout CreateTableHeader()
        {
            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0,
            };

            grid.CreateHeader(new[] { GetText("quantity"), GetText("price"), GetText("variationAmount") });
            var header = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(2, 2),
                Children =
                {
                    grid
                }
            };

            return header;
        }

        /// <summary>
        /// Joins a price group for each entry in App.Holdings, awaiting each join before starting
        /// the next.
        /// </summary>
        public async Task UpdateHolding()
        {
            foreach (var item in App.Holdings)
            {
                await StockPrices.JoinGroup(item);
            }
        }

        private async void Refresh(object s, EventArgs e)
        {
            // The button is hidden while GetExternalData is awaited, so it can't be pressed again
            // during the reload, and it is shown again afterwards.
            var button = s as BaseButton;
            button.IsVisible = false;
            await GetExternalData();
            button.IsVisible = true;
        }
    }
}
