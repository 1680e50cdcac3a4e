/*
 * Shows the account's holdings with their buy prices as a list, with the day's total variation
 * amount in a panel below it. The constructor builds the layout around StockPrices.Stocks and
 * StockPrices.Totals, which are shared objects the list and the total label read from, and then
 * starts UpdateHolding. UpdateHolding fetches the holdings through GetHolding and joins each one
 * into StockPrices. It then resets the list source and recomputes the totals. When App.Opera()
 * returns true, picking a row opens the order page for that row's ticker.
 */
using Belroza.Model.UI;
using Belroza.Mobile.Services.Settings;
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Mobile.UI.BaseHelpers.Converters;
using Belroza.Mobile.UI.Connectivity;
using Belroza.Mobile.UI.Models.Queries.Results;
using Belroza.Mobile.UI.Models.Prices;
using Belroza.Mobile.UI.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Belroza.Mobile.UI.Models.General;
using Newtonsoft.Json;
using Belroza.Mobile.UI.Models.Queries;

namespace Belroza.Mobile.UI.Forms.Queries.Results
{
    public class StockResult : BaseContentPage
    {
        /// <summary>
        /// Kept as a field so that UpdateHolding can replace its ItemsSource after the load.
        /// </summary>
        readonly ListView holdingResultListView;

        public StockResult()
        {

            // Same app property key and value that DiaryResult's CreateView writes.
            Application.Current.Properties["DiaryResultGridRowIndex"] = 1;
            Title = "Resultado a Precio de Compra";
            BackgroundColor = Belroza.Mobile.UI.BaseHelpers.UIHelper.GetUIColor("backgroundColor");

            // The list takes the rows with a quantity above zero when its source is set, and hears
            // of no later row, so UpdateHolding sets it again once the holdings are in.
            holdingResultListView = new ListView
            {
                BackgroundColor = Xamarin.Forms.Color.Default,
                ItemTemplate = new DataTemplate(typeof(StockResultsTableCustomCell)),
                HasUnevenRows = true,
                ItemsSource = StockPrices.Stocks.Where(x => x.Quantity > 0)
            };

            // Rows only open orders when App.Opera() returns true; otherwise selecting a row does
            // nothing here.
            if (App.Opera())
            {
                holdingResultListView.ItemSelected += (sender, args) =>
                {
                    ListView lista = (ListView)sender;
                    // Clearing SelectedItem below raises ItemSelected again with a null item, and
                    // this check ignores that event; clearing it also lets the same row be picked
                    // again.
                    if (lista.SelectedItem == null)
                    {
                        return;
                    }
                    // Selected items are cast to DiaryResultModel, so the list source must hold
                    // that type; the ticker and 0 are passed to SetOrderPage.
                    string ticker = ((DiaryResultModel)args.SelectedItem).Ticker;
                    App.SetOrderPage(ticker, 0);
                    lista.SelectedItem = null;
                };
            }

            var totalAmountLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontSize = 20,
                FontAttributes = FontAttributes.Bold
            }; 
            // The label reads StockDayTotalVariationAmount from the shared StockPrices.Totals
            // through CurrencyConverter, so it shows that value formatted as currency.
            totalAmountLabel.SetBinding(Label.TextProperty, "StockDayTotalVariationAmount", BindingMode.TwoWay, new CurrencyConverter(), null);
            totalAmountLabel.BindingContext = StockPrices.Totals;

            var topLayout = UIHelper.CreateBackgroundLayout<VariationTotals>(x => x.StockDayTotalVariationAmount, StockPrices.Totals);
            topLayout.VerticalOptions = LayoutOptions.End;
            topLayout.Padding = new Thickness(20, 10);
            topLayout.Children.Add(totalAmountLabel);

            // The shared total is zeroed before the load; CalculateTotals sets it again once the
            // holdings have been joined.
            StockPrices.Totals.StockDayTotalVariationAmount = 0;

            var content = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };

            // The account selector shows the account number and switches to the ResultsBrief page
            // when used.
            content.Children.Add(UIHelper.CreatePanelSelector(string.Format("Comitente Nro. {0}", App.AppInfo.AccountNumber), (s,e) => { App.SetPage("ResultsBrief"); }, true));

            content.Children.Add(new StackLayout
            {
                Children =
            {
                new ScrollView
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Content = new StackLayout
                    {
                        Children =
                        {
                            CreateTableHeader(),
                            holdingResultListView
                        },
                        Padding = new Thickness(5),
                        Spacing = 0,
                        Orientation = StackOrientation.Vertical,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        BackgroundColor = Color.White
                    }
                },
                topLayout
            },
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(5),
                Orientation = StackOrientation.Vertical
            });

            Content = content;
            // A constructor can't await, so the load starts here and runs on while the page is
            // shown; until it finishes, the list holds whatever StockPrices.Stocks already
            // contained.
            UpdateHolding();
        }

        StackLayout CreateTableHeader()
        {
            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0
            };

            // Three right-aligned header cells sit in row 0, in columns 0–2.
            grid.Children.Add(GetHeaderLayout(GetText("quantity"), TextAlignment.End), 0, 0);
            grid.Children.Add(GetHeaderLayout(GetText("price"), TextAlignment.End), 1, 0);
            grid.Children.Add(GetHeaderLayout(GetText("variationAmount"), TextAlignment.End), 2, 0);
            return new StackLayout
            {
                BackgroundColor = UIHelper.GetBackgroundHeader(),
                Spacing = 0,
                Padding = new Thickness(2, 2),
                Children =
                {
                    grid
                }
            };
        }

        public async Task UpdateHolding()
        {
            var holding = await GetHolding();
            // A null result from GetHolding or an empty Items list returns early, leaving the list
            // source and the zeroed total as they were.
            if (holding?.Items == null || !holding.Items.Any())
            {
                return;
            }

            foreach (var item in holding.Items)
            {
                // Each item is copied into a new Holding, with BuyPrice rounded to three decimals
                // (12.34567 becomes 12.346) and the query's Price passed in as AlternativePrice.
                await StockPrices.JoinGroup(new Holding
                {
                    BuyPrice = Math.Round(item.BuyPrice, 3),
                    Quantity = item.Quantity,
                    Type = item.Type,
                    Multiplier = item.Multiplier,
                    Ticker = item.Ticker,
                    AlternativePrice = item.Price
                });
            }

            // Runs only after every join has been awaited, so the list and the totals cover all
            // holdings.
            holdingResultListView.ItemsSource = StockPrices.Stocks.Where(x => x.Quantity > 0);
            StockPrices.CalculateTotals();
        }

        private async Task<StockResultQueryModel> GetHolding()
        {
            try
            {
                // The form fields are the user's id number, the account number as text, and the
                // value SysVar gives for TenenciaPrecioCompra; they are posted to the queries URL.
                var content = new FormUrlEncodedContent(new[]
                {
                     new KeyValuePair<string, string>("id", App.CurrentUser.IdNumber),
                    new KeyValuePair<string, string>("comi", App.AppInfo.AccountNumber.ToString()),
                    new KeyValuePair<string, string>("proce", SysVar.GetUrl("TenenciaPrecioCompra"))
                });

                var result = await HttpRequestHelper.PostAsync<StockResultQueryModel>(SysVar.GetUrl("queries"), content);
                IsBusy = false;
                return result;
            }
            catch (Exception)
            {
                // Any exception from the post returns null, which UpdateHolding treats the same as
                // having no holdings.
                return null;
            }
        }

        /// <summary>
        /// Wraps a bold, white, 15-point label in padding; the white text stands out against the
        /// header background set in CreateTableHeader.
        /// </summary>
        private ContentView GetHeaderLayout(string text, TextAlignment horizontalTextAlignment)
        {
            return new ContentView
            {
                Content = new Label
                {
                    TextColor = Color.White,
                    HorizontalTextAlignment = horizontalTextAlignment,
                    Text = text,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 15
                },
                Padding = new Thickness(5, 2)
            };
        }
    }

}
