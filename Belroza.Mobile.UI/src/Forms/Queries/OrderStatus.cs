/*
 * Shows the order-status query: for each order-status header it builds a card with the ticker and
 * a grid of that ticker's orders, then buy and sell totals below the grid. Each order fills two
 * grid rows: operation, quantity, price, amount and an arrow, then a coloured status line. A third
 * balance row is added when the order has applications and a balance. Every cell of an order
 * shares one tap recognizer that pushes a details page for that order and ticker. Loading starts
 * from OnAppearing through Initialize, and SendCancelOrder posts a cancellation and then calls
 * GetExternalData.
 */
using Belroza.Mobile.Services.Settings;
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Mobile.UI.BaseHelpers.Converters;
using Belroza.Mobile.UI.Models;
using Belroza.Mobile.UI.Models.Orders;
using Belroza.Mobile.UI.Models.Queries;
using Belroza.Mobile.UI.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.Forms.Queries
{
    public class OrderStatus : BaseQueryPage<OrderStatusModel>
    {
        /// <summary>
        /// Read once per page instance from the client settings and used for quantity and price;
        /// amounts and totals use SysVar.IntegerFormat instead.
        /// </summary>
        private readonly string decimalFormat = SysVar.GetClient("decimalStringFormat");

        public OrderStatus()
        {
            Title = "Estado de Ordenes";
            SysVarUrl = "EstadoOrdenes";
        }

        /// <summary>
        /// Initialize is awaited every time the page comes into view, not only the first time.
        /// </summary>
        protected override async void OnAppearing()
        {
            await Initialize();
        }

        /// <summary>
        /// Adds one card per header, in list order; an empty header list gives an empty container.
        /// </summary>
        internal override async System.Threading.Tasks.Task<View> CreateView(OrderStatusModel orderStatusModel)
        {
            var container = new BaseContainer();

            foreach(var header in orderStatusModel.OrderStatusHeaders)
            {
                // Inside each card the ticker label sits above that header's order grid.
                var card = new BaseCard(new System.Collections.Generic.List<View>() { CreateTickerLabel(header.Ticker), CreateOrderGrid(header) });
                container.Children.Add(card);
            }

            return container;
        }

        private Layout CreateOrderGrid(OrderStatusHeader header)
        {
            Grid grid = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand, RowSpacing = 0, ColumnSpacing = 0 };
            // The order cells below use the same widths as column spans, 11 columns in all: Tipo
            // 0–2, Cantidad 2–5, Precio 5–7, Importe 7–10 and the arrow 10–11.
            TableHelper.CreateHeader(grid, new string[] { "Tipo", "Cantidad", "Precio", "Importe", "" },
                                                new int[] { 2, 3, 2, 3, 1 });
            
            // Starts at 1 so the first order goes below row 0, where the header row is expected;
            // it then advances two or three rows per order.
            int row = 1;

            foreach (var order in header.OrderStatusItems)
            {
                // One recognizer per order is attached to every cell of that order's rows, so
                // tapping any of them opens the same details page. The lambda captures this pass's
                // order and header, because each foreach pass has its own loop variable.
                var gestureStatus = new TapGestureRecognizer();
                gestureStatus.Tapped += (s, e) =>
                {
                    Navigation.PushAsync(new OrderStatusDetails(new OrderStatusDetail() { Order = order, Ticker = header.Ticker }));
                };

                // Only an exact "COMPRA" colours the operation green; any other value, including
                // null, is red.
                grid.Children.Add(
                    CreateLabel(order.Operation,
                                        textAlignment: TextAlignment.Start,
                                        bold: true,
                                        textColor: order.Operation == "COMPRA" ? UIHelper.GetSuccessGreen() : UIHelper.GetDangerRed(),
                                        fontSize: 12,
                                        tapGestureRecognizer: gestureStatus),
                    0, 2, row, row + 1);
                // A null Quantity shows as 0 formatted with decimalFormat.
                grid.Children.Add(
                    CreateLabel(order.Quantity.GetValueOrDefault().ToString(decimalFormat), textAlignment: TextAlignment.End, fontSize: 12, tapGestureRecognizer: gestureStatus),
                    2, 5, row, row + 1);
                grid.Children.Add(CreateLabel(order.Price.ToString(decimalFormat), textAlignment: TextAlignment.End, fontSize: 12, tapGestureRecognizer: gestureStatus),
                    5, 7, row, row + 1);
                // Amount uses the integer format rather than decimalFormat.
                grid.Children.Add(CreateLabel(order.Amount.ToString(SysVar.IntegerFormat),
                                    textAlignment: TextAlignment.End, textColor: null, bgColor: null, fontSize: 12, tapGestureRecognizer: gestureStatus),
                                 7, 10, row, row + 1);

                var arrowImage = new Image()
                {
                    Source = "flecha_vin.png",
                    HorizontalOptions = LayoutOptions.End,
                    HeightRequest = 20
                };
                grid.Children.Add(arrowImage, 10, 11, row, row + 1);
                // The row advances only after all five cells of the first line are placed.
                row++;

                // The status line spans all 11 columns. The converted status text labels the line
                // and also picks its colour through GetColor, so the colours follow what
                // ConvertStatus returns.
                grid.Children.Add(CreateLabel("Estado: " + OrderStatusParser.ConvertStatus(order.Status),
                                    textAlignment: TextAlignment.Start, fontSize: 10, textColor: GetColor(OrderStatusParser.ConvertStatus(order.Status)), tapGestureRecognizer: gestureStatus, padding: new Thickness(5, 2, 5, 2)),
                                 0, 11, row, row + 1);
                row++;

                #region Saldo
                // The balance row appears only when the order has at least one application and
                // Balance is set, and it spans the left five columns. For example, an order with
                // both gets three rows; otherwise it gets two.
                if (order.OrderAplications != null && order.OrderAplications.Any())
                {
                    if (order.Balance.HasValue)
                    {
                        grid.Children.Add(
                            CreateLabel($"SALDO: {order.Balance.Value.ToString(SysVar.IntegerFormat) }",
                                textColor: Color.White,
                                bgColor: Color.FromHex(SysVar.GetUI("warningYellow")),
                                textAlignment: TextAlignment.Center, bold: true),
                            0, 5, row, row + 1);
                        row++;
                    }
                }
                #endregion
            }

            // The grid comes first, and the totals bar is appended below it.
            var ordBuySell = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                Children = {
                    grid
                }
            };

            // The buy total comes from Total2. "$" is copied as a literal prefix by the custom
            // numeric format, so the value shows as $ followed by the integer-formatted number.
            var buyGrid = new StackLayout
            {
                Padding = new Thickness(20, 2),
                BackgroundColor = Color.FromHex(SysVar.GetUI("successGreen")),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    new Label
                    {
                        FontSize = 12,
                        HorizontalOptions = LayoutOptions.Start,
                        HorizontalTextAlignment = TextAlignment.Center,
                        Text = "COMPRA:",
                        FontAttributes = FontAttributes.Bold,
                        TextColor = Color.White
                    },

                    new Label
                    {
                        FontSize = 12,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HorizontalTextAlignment = TextAlignment.End,
                        Text = header.Total2.ToString("$" + SysVar.IntegerFormat),
                        FontAttributes = FontAttributes.Bold,
                        TextColor = Color.White
                    }
                }
            };

            // The sell total comes from Total4, laid out like the buy bar but on the danger-red
            // background.
            var sellGrid = new StackLayout
            {
                Padding = new Thickness(20, 2),
                BackgroundColor = Color.FromHex(SysVar.GetUI("dangerRed")),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    new Label
                    {
                        FontSize = 12,
                        HorizontalOptions = LayoutOptions.Start,
                        HorizontalTextAlignment = TextAlignment.Center,
                        Text = "VENTA:",
                        FontAttributes = FontAttributes.Bold,
                        TextColor = Color.White
                    },

                    new Label
                    {
                        FontSize = 12,
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        HorizontalTextAlignment = TextAlignment.End,
                        Text = header.Total4.ToString("$" + SysVar.IntegerFormat),
                        FontAttributes = FontAttributes.Bold,
                        TextColor = Color.White
                    }
                }
            };


            // Places the buy and sell bars next to each other under the grid.
            ordBuySell.Children.Add(UIHelper.CreateSideBySideGrid(buyGrid, sellGrid));

            return ordBuySell;
        }

        private Label CreateTickerLabel(string ticker)
        {
            var label = new Label
            {
                Text = ticker,
                FontAttributes = FontAttributes.Bold,
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = UIHelper.GetPrimaryColor()
            };
            return label;
        }

        internal override View CreateHeader(OrderStatusModel model)
        {
            // This query has no header content, so an empty layout is returned.
            return new StackLayout();
        }

        internal override View CreateFooter(OrderStatusModel model)
        {
            // An empty grid serves as the footer, kept at least 15 units tall.
            return new Grid { HorizontalOptions = LayoutOptions.FillAndExpand, RowSpacing = 0, ColumnSpacing = 0,
                MinimumHeightRequest = 15, Padding = new Thickness(2, 2, 2, 2) };
        }

        /// <summary>
        /// Wraps the label in a ContentView so padding, background and taps apply to the whole
        /// cell; padding defaults to 5 horizontally and 10 vertically.
        /// </summary>
        private ContentView CreateLabel(string text, TextAlignment textAlignment, bool bold = false, Color? textColor = null, Color? bgColor = null, int fontSize = 12,
                                            TapGestureRecognizer tapGestureRecognizer = null, Thickness? padding = null)
        {
            var label = UIHelper.CreateLabel(text, textAlignment, bold, textColor, fontSize: 12);
            // The helper is always called with size 12, so the caller's fontSize is applied here
            // afterwards, e.g. 10 for the status line.
            label.FontSize = fontSize;
            var cont = new ContentView
            {
                Padding = padding ?? new Thickness(5, 10, 5, 10),
                Content = label
            };
            // Without bgColor the container keeps its default background.
            if (bgColor != null)
            {
                cont.BackgroundColor = (Color)bgColor;
            }
            if (tapGestureRecognizer != null)
            {
                cont.GestureRecognizers.Add(tapGestureRecognizer);
            }
            return cont;
        }

        /// <summary>
        /// Posts a cancellation for the given order: Anula is true and NroOrden carries
        /// orderNumber, while quantity, price and amount are fixed values.
        /// </summary>
        private async void SendCancelOrder(string ticker, int orderNumber, int stockNumber)
        {
            IsBusy = true;
            // Built as a key list without braces; the braces are added when it goes into the
            // form's datos field. FeVto is the local current date as eight digits, year first.
            var order = $"Comitente:{App.AppInfo.AccountNumber},Especie:{stockNumber},Cantidad:{1},Precio:{1},Importe:{0},Plazo:{1},FeVto:{DateTime.Now.ToString("yyyyMMdd")},Disparo:false,EsCompra:{"false"},NroOrden:{orderNumber},Anula:{"true"},Ticker:\"{ticker}\",Hao:true,Mger:0,Verified:true,IsJson:true";
            var formUrlEncodedContent = new FormUrlEncodedContent(new[]
            {
                            new KeyValuePair<string, string>("id", App.CurrentUser.IdNumber),
                            new KeyValuePair<string, string>("datos", "{" + order + "}"),
                        });
            try
            {
                // The response is not read further; IsBusy is cleared once the post completes.
                var result = await HttpRequestHelper.PostAsync<ResponseOrden>(SysVar.GetUrl("EnviarOrden"), formUrlEncodedContent);
                IsBusy = false;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Runs whether or not the post throws, so the data is reloaded after every
                // attempt.
                GetExternalData();
            }
        }

        /// <summary>
        /// Matching uses exact, case-sensitive status names as ConvertStatus gives them. Any other
        /// status falls back to the default colour.
        /// </summary>
        private Color GetColor(string status)
        {
            switch (status)
            {
                case "Recibida":
                    return UIHelper.GetPrimaryColor();
                case "Anulada":
                    return UIHelper.GetUIColor("dangerRed");
                case "Cumplida":
                    return UIHelper.GetUIColor("successGreen");
                case "Parcial":
                    return UIHelper.GetUIColor("warningYellow");
            }
            return Color.Default;
        }

    }
}
