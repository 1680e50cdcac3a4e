/*
 * Shows the account's price alerts as one card per alert, each with a ticker, lower and upper
 * price bounds, a due date and a cancel button, followed by a button that opens the page for a new
 * alert. The class extends BaseQueryPage, setting SysVarUrl in its constructor and running
 * Initialize each time the page appears; CreateHeader, CreateView and CreateFooter are its
 * overrides that build views from a StopLossHeaderModel. Cancelling posts form data to the
 * StopLoss URL and, when the answer is accepted, calls GetExternalData to reload. IsBusy and the
 * tapped button's IsEnabled are the state each request sets and resets.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms;
using Belroza.Model;
using Belroza.Model.UI;
using Belroza.Mobile.UI.Models;
using Belroza.Mobile.UI.BaseHelpers;
using System.Collections.Generic;
using Belroza.Mobile.UI.UI;
using System.Net.Http;
using Belroza.Mobile.UI.Models.Orders;
using Belroza.Mobile.Services.Settings;
using Belroza.Mobile.UI.Models.Prices;
using Belroza.Mobile.UI.Models.Queries;
using OxyPlot.Xamarin.Forms;
using OxyPlot;

namespace Belroza.Mobile.UI.Forms.Prices
{
    public class StopLossQueryPage : BaseQueryPage<StopLossHeaderModel>
    {
        private readonly string decimalFormat = SysVar.GetClient("decimalStringFormat");

        public StopLossQueryPage()
        {
            Title = "Alertas de Precios";
            // Set in the constructor, so it is already in place when OnAppearing later runs
            // Initialize.
            SysVarUrl = "StopLossQuery";
        }

        /// <summary>
        /// OnAppearing fires again when the user comes back from a pushed page such as
        /// StopLossPage, so Initialize runs on every return as well as on first display.
        /// </summary>
        protected override async void OnAppearing()
        {
            await Initialize();
        }

        internal async override Task<View> CreateView(StopLossHeaderModel model)
        {
            var newAlertButton = new BaseButton(GetText("newButton"), UIStyle.Secondary, true, null, true, LayoutOptions.CenterAndExpand, 15);
            newAlertButton.Clicked += (sender, args) =>
            {
                // The push is not awaited, so the handler returns before navigation finishes.
                Navigation.PushAsync(new StopLossPage());
            };

            // FormActivityIndicator is the first child, so it sits above every alert card; the
            // new-alert button is added after the loop and so always ends up last.
            var layout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 5, 0, 0),
                Padding = new Thickness(5, 0),
                Spacing = 10,
                BackgroundColor = UIHelper.GetUIColor("backgroundColor"),
                Children = { FormActivityIndicator }
            };

            // With no alerts, the layout holds only the activity indicator and the new-alert
            // button.
            foreach (var alert in model.StopLossHeaders)
            {

                var basicDataGrid = new Grid
                {
                    RowSpacing = 0,
                    ColumnSpacing = 5
                };

                // Red box for the lower bound, fed by EndPrice; zero is shown as "-", so an
                // EndPrice of 0 reads "-" and 12.5 is formatted with SysVar.DecimalFormat.
                var lowerPriceStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    BackgroundColor = UIHelper.GetDangerRed(),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 5,
                    Padding = new Thickness(5, 5),
                    Children =
                    {
                        new Image
                        {
                            Source = "flab_bl_st.png",
                            HeightRequest = 20
                        },
                        new Label
                        {
                            TextColor = Color.White,
                            Text = alert.EndPrice == decimal.Zero ? "-" : alert.EndPrice.ToString(SysVar.DecimalFormat),
                            HorizontalTextAlignment = TextAlignment.End
                        }
                    }
                };

                // Green box for the upper bound, fed by StartPrice, with the same zero-to-"-" rule
                // as the lower box.
                var upperPriceStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    BackgroundColor = UIHelper.GetSuccessGreen(),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 5,
                    Padding = new Thickness(5, 5),
                    Children =
                    {
                        new Image
                        {
                            Source = "flar_bl_st.png",
                            HeightRequest = 20
                        },
                        new Label
                        {
                            TextColor = Color.White,
                            Text = alert.StartPrice == decimal.Zero ? "-" : alert.StartPrice.ToString(SysVar.DecimalFormat),
                            HorizontalTextAlignment = TextAlignment.End
                        }
                    }
                };

                // EndDate is already a string and is shown exactly as received, without parsing or
                // formatting.
                var dueDateStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 5,
                    Padding = new Thickness(5, 5),
                    Children =
                    {
                        new Image
                        {
                            Source = "cal_gr_st.png",
                            HeightRequest = 20
                        },
                        new Label
                        {
                            TextColor = Color.Gray,
                            Text = alert.EndDate,
                            HorizontalTextAlignment = TextAlignment.End
                        }
                    }
                };



                // All three boxes share row 0, in columns 0, 1 and 2 from left to right: lower
                // bound, upper bound, due date.
                basicDataGrid.Children.Add(lowerPriceStack, 0, 0);
                basicDataGrid.Children.Add(upperPriceStack, 1, 0);
                basicDataGrid.Children.Add(dueDateStack, 2, 0);

                // create cancel stack

                var deleteButton = new BaseButton(GetText("deleteButton"), UIStyle.Primary, true, null, true, LayoutOptions.EndAndExpand, 10) { HeightRequest = 20 };
                // Each lambda captures that iteration's alert, because a foreach variable is fresh
                // per iteration, so every button cancels its own alert's ticker and bounds.
                deleteButton.Clicked += (sender, args) => {
                    // The upper (green) box shows StartPrice and the lower (red) box EndPrice, so
                    // StartPrice is passed as priceUp and EndPrice as priceDown.
                    AnulaStopLoss(deleteButton,alert.Ticker,alert.StartPrice,alert.EndPrice);                    
                };

                // Each card stacks a header row, ticker plus delete button, above the three-box
                // price grid.
                var cancelStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    BackgroundColor = Color.White,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children =
                    {
                        new StackLayout
                        {
                            // The ticker label is aligned to Start and the button uses
                            // EndAndExpand, which pushes the button to the right edge of the row.
                            Orientation = StackOrientation.Horizontal,
                            HorizontalOptions =LayoutOptions.FillAndExpand,
                            Children =
                            {
                                CreateTickerLabel(alert.Ticker),
                                deleteButton
                            }
                        },
                        basicDataGrid
                    },
                    Spacing = 10,
                    Padding = new Thickness(5),
                };

                layout.Children.Add(cancelStack);
            }
            layout.Children.Add(newAlertButton);

            return layout;
        }

        private Label CreateTickerLabel(string ticker)
        {
            var label = new Label
            {
                Text = ticker,
                FontAttributes = FontAttributes.Bold,
                FontSize = 25,
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start,
            };
            return label;
        }

        /// <summary>
        /// priceUp and priceDown arrive as the caller passes them; see the call above for which
        /// alert field feeds each.
        /// </summary>
        async void AnulaStopLoss(Button btn, string ticker, decimal priceUp, decimal priceDown)
        {
            // IsBusy is cleared again on both the normal and the exception path below.
            IsBusy = true;

            // The payload is a brace-less JSON-like body wrapped in braces below; the ticker is
            // single-quoted but not escaped, so a quote inside a ticker would change the body.
            // Decimals are written with a dot whatever the culture, so no comma splits a value.
            string data = string.Format(CultureInfo.InvariantCulture, "comitente:{0},especie:null,ticker:'{1}',Anula:true,priceUp:{2},isJson:true,priceDown:{3}", 
                App.AppInfo.AccountNumber,
                ticker,
                priceUp,
                priceDown
            );

            // The body is sent as two form fields, id and datos, with braces added around data;
            // for account 123, ticker ABC and bounds 10.5 and 9, datos is
            // {comitente:123,especie:null,ticker:'ABC',Anula:true,priceUp:10.5,isJson:true,priceDown:9}.
            var values = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("id", App.CurrentUser.IdNumber),
                new KeyValuePair<string, string>("datos", "{" + data + "}"),
            });

            try
            {
                // A null result returns early; a failed post or an answer without a result shows
                // the failure and leaves the list as it was.
                var result = await HttpRequestHelper.PostAsync<ResponseOrden>(SysVar.GetUrl("StopLoss"), values);

                // Busy state and the button are reset before the result is inspected, so they are
                // restored whatever the answer turns out to be.
                IsBusy = false;
                btn.IsEnabled = true;

                if (result == null)
                {
                    return;
                }

                if (result.Result == null)
                {
                    // The server's error description is preferred; without one, the general
                    // queryError text is shown.
                    await DisplayAlert("Error", result.Error?.Descripcion ?? GetGeneralText("queryError"), "Aceptar");
                    return;
                }

                // Only an accepted result reloads the list; a result that is not accepted ends the
                // method without any message.
                if(result.Result.Accepted)
                    await GetExternalData();
            }
            catch (Exception)
            {
                // Any exception from the post is caught here, so none reaches the async void
                // caller.
                IsBusy = false;
                btn.IsEnabled = true;
                await DisplayAlert("Error", GetGeneralText("queryError"), "Aceptar");
            }
        }

        /// <summary>
        /// The header is an empty StackLayout, so nothing is drawn above the list.
        /// </summary>
        internal override View CreateHeader(StopLossHeaderModel model)
        {
            return new StackLayout();
        }

        internal override View CreateFooter(StopLossHeaderModel model)
        {
            // The footer is an empty grid with padding 2 and a minimum height of 15, acting only
            // as spacing below the list.
            var grid = new Grid();
            grid.HorizontalOptions = LayoutOptions.FillAndExpand;
            grid.RowSpacing = 0;
            grid.ColumnSpacing = 0;
            grid.MinimumHeightRequest = 15;
            grid.Padding = 2;

            return grid;
        }

        /// <summary>
        /// Wraps a UIHelper label in a ContentView with 5 points of horizontal and 10 of vertical
        /// padding; the background and tap handler are applied only when supplied.
        /// </summary>
        ContentView CreateLabel(string text, TextAlignment textAlignment, bool bold = false, Color? textColor = null, Color? bgColor = null, int fontSize = 12, TapGestureRecognizer tapGestureRecognizer = null)
        {
            var label = UIHelper.CreateLabel(text, textAlignment, bold, textColor);
            label.FontSize = fontSize;
            var layout = new ContentView { Padding = new Thickness(5, 10, 5, 10), Content = label };

            if (bgColor.HasValue)
            {
                layout.BackgroundColor = bgColor.Value;
            }

            if (tapGestureRecognizer != null)
            {
                layout.GestureRecognizers.Add(tapGestureRecognizer);
            }

            return layout;
        }

        /// <summary>
        /// Builds an order-cancel body with fixed values: quantity 1, price 1, amount 0, term 1,
        /// today's date as yyyyMMdd, EsCompra false and Anula true, plus the given order number.
        /// </summary>
        async void SendCancelOrder(string ticker, int orderNumber, int stockNumber)
        {
            IsBusy = true;

            // Format index 10 is stockNumber, which fills Especie; index 1 is the double-quoted
            // ticker, placed near the end of the string.
            string data = string.Format("Comitente:{0},Especie:{10},Cantidad:{2},Precio:{3},Importe:{4},Plazo:{5},FeVto:{6},Disparo:false,EsCompra:{7},NroOrden:{8},Anula:{9},Ticker:\"{1}\",Hao:true,Mger:0,Verified:true,IsJson:true", App.AppInfo.AccountNumber, ticker, 1, 1, 0, 1, DateTime.Now.ToString("yyyyMMdd"), "false", orderNumber, "true", stockNumber);

            var values = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("id", App.CurrentUser.IdNumber),
                new KeyValuePair<string, string>("datos", "{" + data + "}"),
            });

            try
            {
                var result = await HttpRequestHelper.PostAsync<ResponseOrden>(SysVar.GetUrl("StopLoss"), values);

                IsBusy = false;

                if (result == null)
                {
                    return;
                }
            }
            catch (Exception)
            {
                // The exception is rethrown, but the finally block still runs first and starts a
                // reload.
                throw;
            }
            finally
            {
               // GetExternalData runs after success, after a null result and after a failure
               // alike, and is called without await.
               GetExternalData();
            }
        }

        /// <summary>
        /// Maps order status text to a colour; any other text, null included, goes to the default
        /// branch and returns Color.Default.
        /// </summary>
        Color GetColor(string status)
        {
            switch (status)
            {
                case "Recibido":
                    return UIHelper.GetPrimaryColor();
                case "Anulada":
                    return UIHelper.GetUIColor("dangerRed");
                case "Cumplida":
                    return UIHelper.GetUIColor("successGreen");
                case "Parcial":
                    return UIHelper.GetUIColor("warningYellow");
                default:
                    return Color.Default;
            }
        }
    }
}
