/*
 * Shows one order's details on a page and lets the user cancel it. The constructor builds a
 * vertical layout from the order: a panel selector that pops the page, the order view from
 * CreateView, a cancel button and an activity indicator whose visibility follows the page's
 * IsBusy. CreateView stacks striped label/value rows through GetLayout and, when there are
 * applications, a table from GetApplicationsLayout built with CreateLabel cells. The cancel path
 * runs in order: button click, ShowCancelOrder asks for confirmation and sets IsBusy, then
 * SendCancelOrder posts the request, reports any error and finally switches the app to the
 * "OrderStatus" page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Belroza.Mobile.UI.Models.Queries;
using Belroza.Mobile.Services.Messages;
using Belroza.Mobile.Services.Settings;
using System.Net.Http;
using System.Net.Http.Headers;
using Belroza.Mobile.UI.UI;
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Mobile.UI.Models.Orders;
using Belroza.Model.UI;

namespace Belroza.Mobile.UI.Forms.Queries
{
    public class OrderStatusDetails : BaseContentPage
    {
        /// <summary>
        /// Read once per page instance from client settings, and used only for the quantity, price
        /// and amount rows; the applications table formats with SysVar.IntegerFormat and
        /// SysVar.DecimalFormat instead.
        /// </summary>
        private readonly string decimalFormat = SysVar.GetClient("decimalStringFormat");

        internal ActivityIndicator FormActivityIndicator = new ActivityIndicator();

        public OrderStatusDetails(OrderStatusDetail model)
        {
            FormActivityIndicator.IsRunning = true;
            FormActivityIndicator.IsEnabled = true;
            // Binding the indicator to the page itself makes the "IsBusy" path below resolve
            // against this page's IsBusy property. Since IsRunning stays true, toggling IsBusy
            // alone shows or hides the spinner.
            FormActivityIndicator.BindingContext = this;
            FormActivityIndicator.Color = UIHelper.GetPrimaryColor();
            FormActivityIndicator.SetBinding(ActivityIndicator.IsVisibleProperty, "IsBusy");

            // Any exception while building the page is caught and ignored, so a failure here
            // leaves the page without this content and shows no message.
            try
            {
                Title = "Estado de Orden";
                Padding = new Thickness(0);

                var btnCancel = new BaseButton(GetText("cancelButton"), UIStyle.BlueButtonRoundCorners, true, null, true, LayoutOptions.FillAndExpand, 15, null);
                btnCancel.Clicked += (s, e) => 
                {
                    // StockNumber is nullable; an order without one is cancelled with Especie null.
                    ShowCancelOrder(model.Ticker, model.Order.Id, model.Order.StockNumber);
                };
                // The button is always added to the layout but stays visible only for status "R"
                // or "Pa"; any other status, null included, hides it.
                if (model.Order.Status != "R" && model.Order.Status != "Pa")
                    btnCancel.IsVisible = false;

                Content = new StackLayout()
                {
                    Children = 
                    {
                        BaseHelpers.UIHelper.CreatePanelSelector(model.Ticker, new EventHandler((s, e) => {
                            // The returned task is not awaited; the handler returns as soon as the
                            // pop starts.
                            Navigation.PopAsync();
                        }), true),
                        CreateView(model),
                        btnCancel,
                        FormActivityIndicator
                    },
                    Padding = new Thickness(0),
                    BackgroundColor = UIHelper.GetUIColor("backgroundColor"),
                    Orientation = StackOrientation.Vertical,
                    Spacing = 0
                };
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The order view has a header row with the ticker on the left and the term on the right. A
        /// null Term reaches TermsHelper as 0 through GetValueOrDefault, and a null Quantity is
        /// shown as 0 in decimalFormat.
        /// </summary>
        private View CreateView(OrderStatusDetail order)
        {
            var layout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.White,
                Padding = new Thickness(0,0),
                Spacing = 0
            };

            layout.Children.Add(new StackLayout()
            {
                BackgroundColor = UIHelper.GetBackgroundHeader(),
                Padding = new Thickness(10, 10),
                Orientation = StackOrientation.Horizontal,
                Children = 
                {
                    new Label(){
                        Text = order.Ticker,
                        FontSize = 20,
                        TextColor = Color.White,
                        FontAttributes = FontAttributes.Bold,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HorizontalTextAlignment = TextAlignment.Start
                    },
                    new Label(){
                        Text = TermsHelper.GetTerm(order.Order.Term.GetValueOrDefault()),
                        FontSize = 20,
                        TextColor = Color.White,
                        FontAttributes = FontAttributes.Bold,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        HorizontalTextAlignment = TextAlignment.End
                    }
                }
            });
            // The first argument alternates true/false so rows are striped: true rows take the
            // "unEvenRowBackgroundColor" colour and false rows the default background.
            layout.Children.Add(GetLayout(true, "Tipo:", order.Order.Operation));
            layout.Children.Add(GetLayout(false, "Cantidad:", 
                order.Order.Quantity.GetValueOrDefault().ToString(decimalFormat)));
            layout.Children.Add(GetLayout(true, "Precio:",
                order.Order.Price.ToString(decimalFormat)));
            layout.Children.Add(GetLayout(false, "Importe:",
                order.Order.Amount.ToString(decimalFormat)));
            layout.Children.Add(GetLayout(true, "Fecha:", 
                order.Order.StartDate));
            layout.Children.Add(GetLayout(false, "Hora:", 
                order.Order.Hour));
            layout.Children.Add(GetLayout(true, "Vencimiento:", 
                order.Order.DueDate));
            layout.Children.Add(GetLayout(false, "Estado:", 
                BaseHelpers.Converters.OrderStatusParser.ConvertStatus(order.Order.Status)));
            // The "Partidas" table is appended only when the list is non-null and has at least one
            // entry, so an order without applications ends at the status row.
            if (order.Order.OrderAplications != null && 
                order.Order.OrderAplications.Any())                
                layout.Children.Add(GetApplicationsLayout(order.Order.OrderAplications));
            return layout;
        }

        /// <summary>
        /// Builds one horizontal row with the caption pushed to the start and the bold value pushed
        /// to the end, both at font size 15.
        /// </summary>
        private StackLayout GetLayout(bool alternate, string label, string value)
        {
            return new StackLayout()
                {
                BackgroundColor = alternate ? UIHelper.GetUIColor("unEvenRowBackgroundColor") : Color.Default,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10, 5),
                Orientation = StackOrientation.Horizontal, 
                Children = {
                             new Label() {
                                Text = label, 
                                HorizontalOptions= LayoutOptions.StartAndExpand,
                                FontSize = 15
                             },                                                
                             new Label() {
                                 Text = value,
                                 HorizontalOptions= LayoutOptions.EndAndExpand,
                                 FontAttributes = FontAttributes.Bold,
                                 FontSize = 15
                             }
                         }};
        }

        /// <summary>
        /// Lays out a five-column grid: row 0 holds the bold headers and each application takes the
        /// next row. For example, two applications fill rows 1 and 2, leaving row at 3. The grid
        /// sits under a "Partidas" header strip.
        /// </summary>
        private StackLayout GetApplicationsLayout(List<OrderAplication> applications)
        {
            var grid = new Grid() { HorizontalOptions = LayoutOptions.FillAndExpand, RowSpacing = 0, ColumnSpacing = 0 };
            int row = 0;

            grid.Children.Add(CreateLabel("Fecha", TextAlignment.Start, bold: true, fontSize: 12), 0, row);
            grid.Children.Add(CreateLabel("Hora", TextAlignment.Start, bold: true, fontSize: 12), 1, row);
            grid.Children.Add(CreateLabel("Cantidad", TextAlignment.End, bold: true, fontSize: 12), 2, row);
            grid.Children.Add(CreateLabel("Precio", TextAlignment.End, bold: true, fontSize: 12), 3, row);
            grid.Children.Add(CreateLabel("Importe", TextAlignment.End, bold: true, fontSize: 12), 4, row);

            row++;

            foreach (var item in applications)
            {
                grid.Children.Add(CreateLabel(item.ExecutionDate, TextAlignment.Start, fontSize: 12), 0, row);
                grid.Children.Add(CreateLabel(item.Hour, TextAlignment.Start, fontSize: 12), 1, row);
                grid.Children.Add(CreateLabel(item.Quantity.ToString(SysVar.IntegerFormat), TextAlignment.End, fontSize: 12), 2, row);
                grid.Children.Add(CreateLabel(item.Price.ToString(SysVar.DecimalFormat), TextAlignment.End, fontSize: 12), 3, row);
                // The "$" is prepended to the integer format string, so the amount is formatted
                // with it in front of the number.
                grid.Children.Add(CreateLabel(item.Amount.ToString("$" + SysVar.IntegerFormat), TextAlignment.End, fontSize: 12), 4, row);
                row++;
            }

            return new StackLayout() { 
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10, 5),
                Children = {
                    new ContentView(){
                        Padding = new Thickness(2, 2),
                        BackgroundColor = UIHelper.GetBackgroundHeader(),
                        Content = new Label()
                                        {
                                            Text = "Partidas",
                                            FontSize = 15,
                                            TextColor = Color.White,
                                            FontAttributes = FontAttributes.Bold,
                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                            HorizontalTextAlignment = TextAlignment.Start
                                        }
                    },                    
                    grid 
                }};
        }

        /// <summary>
        /// Wraps a helper-made label in a ContentView with 2 units of horizontal padding. The
        /// helper is always asked for size 12, and the caller's fontSize then overwrites it. The
        /// background is set only when bgColor is given, which no call in this page does.
        /// </summary>
        private ContentView CreateLabel(string text, TextAlignment textAlignment, bool bold = false, 
            Color? textColor = null, Color? bgColor = null, int fontSize = 12)
        {
            var label = UIHelper.CreateLabel(text, textAlignment, bold, textColor, fontSize: 12);
            label.FontSize = fontSize; 
            var cv = new ContentView(){
                Padding = new Thickness(2,0),
                Content = label
            };

            if (bgColor.HasValue)
                cv.BackgroundColor = bgColor.Value;
            
            return cv;
        }

        private async void ShowCancelOrder(string ticker, int orderNumber, int? stockNumber)
        {
            // The answer is awaited, so IsBusy and the follow-up call start on the main thread.
            var confirmed = await DisplayAlert("Anular", 
                String.Format("Esta seguro que desea anular la orden? \r\nNúmero: {0} \r\nEspecie: {1}",
                    orderNumber, ticker),
                   "Aceptar", "Cancelar");
            // Dismissing with "Cancelar" leaves the page as it is; only confirmation shows the
            // spinner and sends the request.
            if (confirmed)
            {
                IsBusy = true;
                // SendCancelOrder is async void and not awaited, so this method returns as soon as
                // the post begins.
                SendCancelOrder(ticker, orderNumber, stockNumber);
            }
        }

        private async void SendCancelOrder(string ticker, int orderNumber, int? stockNumber)
        {
            // The payload is built as plain text rather than serialised; only Ticker is quoted.
            // Quantity, price, amount and term are fixed to 1, 1, 0 and 1, FeVto is today's date
            // as eight digits with the year first, and NroOrden with Anula:true identify the order
            // to cancel. A missing stock number is written as the literal null.
            string jsonOrden =
                "Comitente:"+ App.AppInfo.AccountNumber +
                ",Especie:" + (stockNumber?.ToString() ?? "null") +
                ",Cantidad:" + 1 +
                ",Precio:" + 1 +
                ",Importe:" + 0 +
                ",Plazo:" + 1 +
                ",FeVto:" + DateTime.Now.ToString("yyyyMMdd") +
                ",Disparo:" + "false" +
                ",EsCompra:" + "false" +
                ",NroOrden:" + orderNumber +
                ",Anula:" + "true" +
                ",Ticker:" + "\"" + ticker + "\"" +
                ",Hao:true,Mger:0,Verified:true,IsJson:true";

            // The request is form-encoded with two fields, the user's id and "datos". For order 42
            // with no stock number and ticker X, "datos" is
            // "{Comitente:…,Especie:null,…,NroOrden:42,Anula:true,Ticker:"X",…}".
            var formContent = new FormUrlEncodedContent(new[] {
                new KeyValuePair<string, string>("id", App.CurrentUser.IdNumber),
                new KeyValuePair<string, string>("datos", "{" + jsonOrden + "}")
            });

            try
            {
                var response = await HttpRequestHelper.PostAsync<ResponseOrden>(SysVar.GetUrl("EnviarOrden"), formContent);
                // The spinner is cleared as soon as the post returns, before the response is
                // inspected.
                IsBusy = false;

                // A null response ends the method without a message, but the finally block still
                // navigates away.
                if (response == null)
                    return;

                // An accepted response shows nothing; a rejected one shows the server's
                // ErrorMessage and waits for the user to dismiss it.
                if (!response.Result.Accepted)
                    await DisplayAlert("Error", response.Result.ErrorMessage, "Aceptar");    
            }
            catch (Exception ex)
            {
                // The exception's message is shown directly in the alert.
                await DisplayAlert("Error", ex.Message, "Aceptar");
            }
            finally
            {
                // This runs on every path, including the early return, after any alert is
                // dismissed. It replaces this page with "OrderStatus" through App.SetPage on the
                // main thread.
                Device.BeginInvokeOnMainThread(() => App.SetPage("OrderStatus"));
            }
        }
    }
}
