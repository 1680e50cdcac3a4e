/*
 * Builds a mobile page for entering a buy or sell order and for watching live prices of the typed
 * ticker. Entries and pickers are bound to Model.Order, so typing writes straight into the order
 * being built. Changing the ticker or the term leaves one SignalR group and joins another, and
 * pushed prices then update StockPrice, which the prices panel shows. Pressing send copies the
 * term into the order, validates it with OrderService and posts it to the "EnviarOrden" URL. On
 * acceptance the server's amount and quantity replace the typed ones and a resume page opens. Both
 * constructors must create the send button and StockPrice before CreateForm, which wires and
 * places them.
 */
#region

using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Belroza.Mobile.Services.Orders;
using Belroza.Mobile.Services.Prices;
using Belroza.Mobile.Services.Settings;
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Mobile.UI.BaseHelpers.Converters;
using Belroza.Mobile.UI.Connectivity;
using Belroza.Mobile.UI.Models.Orders;
using Belroza.Model.UI;
using Belroza.Model.Orders;
using Belroza.Mobile.Services;
using Belroza.Mobile.UI.Models.Prices;
using Belroza.Mobile.UI.UI;
using Xamarin.Forms;

#endregion

namespace Belroza.Mobile.UI.Forms.Orders
{
    public class OrdersPage : BaseContentPage
    {
        /// <summary>
        /// Order state shared by every bound control on the page and sent by VerifyOrder.
        /// </summary>
        public OrderModel Model;
        private Entry _tickerEntry;
        public StockModel StockPrice;
        private BaseButton _sendBtn;
        public Picker termDropDown;
        private Label errorLabel = new Label { TextColor = Color.Red };
        /// <summary>
        /// Name of the SignalR group currently joined, in the form "TICKER*term"; JoinGroup leaves
        /// it before joining the next one.
        /// </summary>
        private string lastGroup = string.Empty;

        /// <summary>
        /// Calling new OrdersPage() with no argument resolves to the parameterless constructor
        /// below; both leave the page in the same state.
        /// </summary>
        public OrdersPage(OrderModel model = null)
        {
            Model = model ?? new OrderModel();
            // The price labels bind to this instance.
            StockPrice = new StockModel();
            // Created before CreateForm, because CreateForm attaches its Clicked handler and
            // places it in the layout; a null button there would throw.
            _sendBtn = new BaseButton(GetText("sendButton"), UIStyle.Accent);
            CreateForm();
        }

        public OrdersPage()
        {
            Model = new OrderModel();
            StockPrice = new StockModel();
            _sendBtn = new BaseButton(GetText("sendButton"), UIStyle.Accent);
            CreateForm();
        }

        /// <summary>
        /// Joins the price feed for a ticker and term, unless the app runs in demo mode. Any
        /// exception from the calls is caught and ignored, so the page keeps working without live
        /// prices.
        /// </summary>
        private async Task JoinGroup(string name, string term)
        {
            try
            {
                if (App.Demo)
                    return;

                // Upper-casing makes "ggal" and "GGAL" map to the same group name.
                name = name.ToUpper();

                // Tickers of one or two letters are skipped, except "TS", so no group is joined
                // while only the first letters have been typed.
                if (name.Length > 2 || name == "TS")
                {
                    // Term "2" (picker index 1) leaves the suffix empty: ticker "ggal" with term
                    // "2" gives "GGAL*", while term "3" gives "GGAL*3".
                    term = term == "2" ? string.Empty : term;
                    // Leave the previous group before joining the new one so only one ticker/term
                    // feed reaches this page. On the first call lastGroup is still empty and that
                    // empty name is what gets sent.
                    await SignalRClient.Invoke("quitGroup", lastGroup);
                    lastGroup = $"{name}*{term}";
                    await SignalRClient.Invoke("joinGroup", lastGroup);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Switches the send button between buy and sell, sets Order.Buy to match and enables the
        /// button, so the operation chosen here is the one VerifyOrder sends as EsCompra.
        /// </summary>
        public void SetOperation(bool buy)
        {
            if (buy)
            {
                _sendBtn.SetStyle(UIStyle.Primary);
                _sendBtn.Text = GetText("buyButton");
                Model.Order.Buy = true;
            }
            else
            {
                _sendBtn.SetStyle(UIStyle.Caution);
                _sendBtn.Text = GetText("sellButton");
                Model.Order.Buy = false;
            }
            _sendBtn.IsEnabled = true;
        }

        /// <summary>
        /// Sends the already validated order to the server, then either opens the resume page or
        /// shows the server's message in errorLabel.
        /// </summary>
        private async Task VerifyOrder()
        {
            IsBusy = true;
            // Blocks a second tap from sending the same order again while the request is in
            // flight.
            _sendBtn.IsEnabled = false;
            var o = Model.Order;
            // The payload is a hand-built, JSON-like object string, not a serialized model. Numbers
            // are written with a dot whatever the culture, e.g. "12.5", and the ticker as a quoted
            // JSON string. A zero price goes out empty, and Importe goes out as 0 whenever price
            // and quantity are both set, so the server derives the amount itself.
            var data =
                FormattableString.Invariant($"Comitente:{App.AppInfo.AccountNumber},Especie:null,Cantidad:{o.Quantity},Precio:{(o.Price == decimal.Zero ? string.Empty : o.Price.ToString().Replace(",", "."))},") +
                FormattableString.Invariant($"Importe:{((o.Price != decimal.Zero && o.Quantity != decimal.Zero) ? 0 : o.Import)},Plazo:{o.TermIndex + 1},FeVto:{o.OrderDueDate.ToString("yyyyMMdd")},Disparo:false,EsCompra:{o.Buy.ToString().ToLower()},") +
                $"NroOrden:{o.OrderNumber},Anula:false,Ticker:{JsonConvert.ToString(o.Ticker)},Hao:true,Mger:0,Verified:false";
            // Posted as form fields: "id" holds the user's id number and "datos" holds the payload
            // wrapped in braces.
            var contentData = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("id", App.CurrentUser.IdNumber),
                new KeyValuePair<string, string>("datos", "{" + data + "}")
            });

            try
            {
                // Clears errors left over from an earlier attempt before the new result is shown.
                errorLabel.Text = string.Empty;

                var verifyOrderResponse =
                    await
                        BaseHelpers.HttpRequestHelper.PostAsync<ResponseOrden>(
                            SysVar.GetUrl("EnviarOrden"),
                            contentData);
                // Busy and the send button are restored once the call returns, or in the catch.
                IsBusy = false;
                _sendBtn.IsEnabled = true;
                // A null response shows the failure and leaves the page editable.
                if (verifyOrderResponse == null)
                {
                    errorLabel.Text = GetGeneralText("queryError");
                    return;
                }
                // A null ErrorMessage counts as acceptance. The server's Importe and Cantidad
                // overwrite the typed values, and a null from the server becomes 0, before the
                // order is handed to OrderResumePage.
                if (verifyOrderResponse.Result.ErrorMessage == null)
                {

                    Model.Order.Import = verifyOrderResponse.Result.Orden.Importe ?? 0;
                    Model.Order.Quantity = verifyOrderResponse.Result.Orden.Cantidad ?? 0;
                    await Navigation.PushModalAsync(new OrderResumePage(Model.Order));
                }
                else
                    errorLabel.Text = verifyOrderResponse.Result.ErrorMessage ?? verifyOrderResponse.Result.AcceptMessage;
            }
            catch (Exception)
            {
                IsBusy = false;
                _sendBtn.IsEnabled = true;
                errorLabel.Text = GetGeneralText("queryError");
            }
        }

        /// <summary>
        /// Builds all controls, wires their events and assembles the layout. It runs once, from a
        /// constructor.
        /// </summary>
        private void CreateForm()
        {
            #region Controles

            BaseButton buyButton = new BaseButton(GetText("buyButton"), UIStyle.Primary, true);
            BaseButton sellButton = new BaseButton(GetText("sellButton"), UIStyle.Caution, true);

            // Each entry is bound to an Order property of Model; the numeric ones go through
            // DecimalConverter, so the text typed becomes the decimal value that is sent.
            _tickerEntry = UIHelper.CreateBindedEntry<OrderModel>(GetText("ticker"),
                model => model.Order.Ticker, Model, false);
            Label tickerLabel = UIHelper.EntryLabel(_tickerEntry, false, true);

            Entry quantityEntry = UIHelper.CreateBindedEntry<OrderModel>(GetText("quantity"),
                model => model.Order.Quantity, Model, true, Keyboard.Numeric, converter: new DecimalConverter());

            Label quantityLabel = UIHelper.EntryLabel(quantityEntry, false, true);

            Entry priceEntry = UIHelper.CreateBindedEntry<OrderModel>(GetText("price"),
                model => model.Order.Price, Model, true, Keyboard.Numeric, converter: new DecimalConverter());

            Label priceLabel = UIHelper.EntryLabel(priceEntry, false, true);

            Entry amountEntry = UIHelper.CreateBindedEntry<OrderModel>(GetText("amount"),
                model => model.Order.Import, Model, true, Keyboard.Numeric, converter: new DecimalConverter());

            Label amountLabel = UIHelper.EntryLabel(amountEntry, false, true);

            // The due date starts at today and is sent as FeVto in yyyyMMdd form, e.g. "20240131".
            DatePicker dueDateDatePicker = UIHelper.CreateBindedDatePicker<OrderModel>(model => model.Order.OrderDueDate, Model, DateTime.Today);

            // The picker index is the term index: Plazo is sent as TermIndex + 1, and JoinGroup
            // gets SelectedIndex + 1 as its term.
            List<string> terms = SysVar.GetClientList("availableOperationTerms");
            // Index 2 is the starting term. The clean button goes back to this same value.
            Model.Order.TermIndex = 2;
            termDropDown = UIHelper.CreateBindedPicker<OrderModel>(model => model.Order.TermIndex,
                Model, terms, terms.Count - 1);

            BaseButton searchButton = new BaseButton(GetText("searchButton"), UIStyle.Accent, true, padding: new Thickness(2));
            BaseButton cleanButton = new BaseButton(GetText("clean"), UIStyle.Accent, true);

            // Created here so the ticker and term handlers below can show or hide it.
            var pricesLayout = CreatePricesPanel();

            #endregion

            #region Eventos

            // Amount is locked once quantity and price are both filled and the price is not "0".
            // With quantity "10" and price "12.5" it is disabled, and with price "0" it is enabled
            // again. This matches VerifyOrder, which sends Importe as 0 in that case.
            quantityEntry.TextChanged += (s, e) =>
            {
                if (!string.IsNullOrEmpty(quantityEntry.Text) && !string.IsNullOrEmpty(priceEntry.Text) && priceEntry.Text != "0")
                    amountEntry.IsEnabled = false;
                else
                    amountEntry.IsEnabled = true;
            };
            // Same rule as for quantity, run again when the price changes so the amount lock
            // follows either field.
            priceEntry.TextChanged += (s, e) =>
            {
                if (!string.IsNullOrEmpty(quantityEntry.Text) && !string.IsNullOrEmpty(priceEntry.Text) && priceEntry.Text != "0")
                    amountEntry.IsEnabled = false;
                else
                    amountEntry.IsEnabled = true;
            };

            buyButton.Clicked += (sender, args) =>
            {
                SetOperation(true);
            };
            sellButton.Clicked += (sender, args) =>
            {
                SetOperation(false);
            };
            // Copies the picked term text and index into the order before validation, since both
            // are part of what gets checked and sent. Errors are joined with a line break before
            // each one, so ["a", "b"] shows as "\r\n a\r\n b".
            _sendBtn.Clicked += async (sender, args) =>
            {
                IsBusy = true;
                Model.Order.Term = terms[termDropDown.SelectedIndex];
                Model.Order.TermIndex = termDropDown.SelectedIndex;
                OrderValidationResult orderValidation = OrderService.ValidateOrder(Model.Order);

                if (orderValidation.IsValid)
                {
                    await VerifyOrder();
                }
                else
                {
                    string errors = orderValidation.ErrorMessage.Aggregate(string.Empty,
                        (current, error) => current + $"\r\n {error}");
                    errorLabel.Text = errors;
                }

                // Runs after VerifyOrder has finished, so IsBusy is off once the whole send is
                // over.
                IsBusy = false;

            };

            // Option tickers force term index 1 and lock the picker. Other tickers unlock it. The
            // prices panel is then hidden while the ticker is empty or no term is picked;
            // otherwise the feed for the ticker and term is joined.
            _tickerEntry.TextChanged += async (sender, args) =>
            {
                IsBusy = true;
                if (OrderService.IsOption(_tickerEntry.Text))
                {
                    termDropDown.IsEnabled = false;
                    if (Model.Order.TermIndex != 1)
                    {
                        Model.Order.TermIndex = 1;
                        termDropDown.SelectedIndex = 1;
                    }
                }
                else
                {
                    // When a non-option ticker was left on index 1, the model moves to 3, and the
                    // picker, bound to it, follows.
                    if (Model.Order.TermIndex == 1)
                        Model.Order.TermIndex = 3;
                    termDropDown.IsEnabled = true;
                }
                if (string.IsNullOrEmpty(_tickerEntry.Text) || termDropDown.SelectedIndex < 0)
                {
                    pricesLayout.IsVisible = false;
                }
                else
                {
                    pricesLayout.IsVisible = true;
                    await JoinGroup(_tickerEntry.Text,
                        (termDropDown.SelectedIndex + 1).ToString());
                }
                IsBusy = false;
            };
            // Runs the same visibility and join logic when the term changes. A non-option ticker
            // still on index 1 is moved to index 3 and the panel stays hidden for this pass, so no
            // group is joined for index 1.
            termDropDown.SelectedIndexChanged += async (sender, args) =>
            {
                IsBusy = true;
                // A non-option cannot stay on index 1. The model index is set to 3 and the picker,
                // bound to it, follows once this pass ends; that later pass runs with index 3.
                if (!OrderService.IsOption(_tickerEntry.Text) && termDropDown.SelectedIndex == 1)
                {
                    Model.Order.TermIndex = 3;
                    termDropDown.IsEnabled = true;
                }
                if (string.IsNullOrEmpty(_tickerEntry.Text) || termDropDown.SelectedIndex < 0 || (!OrderService.IsOption(_tickerEntry.Text) && termDropDown.SelectedIndex == 1))
                {
                    pricesLayout.IsVisible = false;
                }

                else
                {
                    pricesLayout.IsVisible = true;
                    await JoinGroup(_tickerEntry.Text,
                        (termDropDown.SelectedIndex + 1).ToString());
                }
                IsBusy = false;
            };

            // Chains the entries so that finishing one moves focus to the next: ticker, quantity,
            // price, then amount.
            UIHelper.SetNextEntry(_tickerEntry, quantityEntry);
            UIHelper.SetNextEntry(quantityEntry, priceEntry);
            UIHelper.SetNextEntry(priceEntry, amountEntry);

            // Opens the stock search as a modal, starting from whatever ticker is typed.
            searchButton.Clicked += async (sender, args) =>
            {
                IsBusy = true;
                await Navigation.PushModalAsync(new StockSearchPage(_tickerEntry.Text));
                IsBusy = false;
            };

            // Resets the entry texts and the matching Order values together and puts the term back
            // on index 2. The order number is cleared as well, so the next send starts with 0.
            cleanButton.Clicked += (sender, args) =>
            {
                quantityEntry.Text = "0";
                priceEntry.Text = "0";
                amountEntry.Text = "0";
                dueDateDatePicker.Date = DateTime.Today;
                Model.Order.Ticker = "";
                Model.Order.Price = 0;
                Model.Order.Quantity = 0;
                Model.Order.Import = 0;
                Model.Order.OrderNumber = 0;
                Model.Order.TermIndex = 2;
                termDropDown.SelectedIndex = 2;
            };

            #endregion

            // Bindings made against the page itself resolve against this instance.
            BindingContext = this;
            Title = "Ordenes";

            // The prices panel sits above the order card, and noConnectionLayout sits below the
            // card.
            BaseContainer mainLayout = new BaseContainer
            {
                Children =
                {
                    pricesLayout,
                new BaseCard(new List<View>
                {
                    UIHelper.CreateSideBySideGrid(buyButton,sellButton),
                    UIHelper.CreateSideBySideGrid(new Label
                        {
                            Text = GetText("term"),
                            VerticalOptions = new LayoutOptions(LayoutAlignment.Center, true)
                        },
                        termDropDown,new Thickness(20,0,0,0)),
                    UIHelper.CreateSideBySideGrid(tickerLabel,new StackLayout(){ Orientation = StackOrientation.Horizontal, Children = {_tickerEntry,searchButton}}, new Thickness(20,0,0,0)),
                    UIHelper.CreateSideBySideGrid(quantityLabel,quantityEntry,new Thickness(20,0,0,0)),
                    UIHelper.CreateSideBySideGrid(priceLabel,priceEntry,new Thickness(20,0,0,0)),
                    UIHelper.CreateSideBySideGrid(amountLabel,amountEntry,new Thickness(20,0,0,0)),
                UIHelper.CreateSideBySideGrid(new Label
                        {
                            Text = GetText("orderDueDate"),
                            VerticalOptions = new LayoutOptions(LayoutAlignment.Center, true)
                        },
                        dueDateDatePicker,new Thickness(20,0,0,0)),
                    errorLabel,
                    new StackLayout()
                            {
                                HorizontalOptions = LayoutOptions.Center, Children = { FormActivityIndicator }
                            },
                UIHelper.CreateSideBySideGrid(_sendBtn,cleanButton,new Thickness(0,0,0,0))

                },false),
                    noConnectionLayout
                }
            };
            Content = new ScrollView() { Content = mainLayout };
            // Runs after the handlers are attached, so a change of index here goes through
            // SelectedIndexChanged like a user pick.
            termDropDown.SelectedIndex = 2;


        }

        private void checkAmount()
        {
        }

        /// <summary>
        /// Handler for both price events. StockPrice is passed by ref along with the ticker text
        /// currently typed.
        /// </summary>
        private void UpdateStock(Price stock)
        {
            PricesService.UpdateStock(stock, ref StockPrice, _tickerEntry.Text);
        }

        /// <summary>
        /// Builds the live price card bound to StockPrice. CreateForm calls it once, so each
        /// handler is registered once per page.
        /// </summary>
        private BaseCard CreatePricesPanel()
        {
            // Both the "sendStock" and "sendStartStock" pushes go through UpdateStock.
            SignalRClient.On<Price>("sendStock", UpdateStock);
            SignalRClient.On<Price>("sendStartStock", UpdateStock);

            var lastPrice = UIHelper.CreateLabel<StockModel>(x => x.Price, FormatType.Decimal, Color.Default, TextAlignment.Center, StockPrice);
            var variationPrice = UIHelper.CreateLabel<StockModel>(x => x.Variation, FormatType.Variation, Color.Default, TextAlignment.End, StockPrice, 20, false, null, LayoutOptions.EndAndExpand);
            var ticker = UIHelper.CreateLabel<StockModel>(x => x.Ticker, FormatType.Default, Color.Default, TextAlignment.Start, StockPrice, 20, false, null, LayoutOptions.StartAndExpand);
            var buyQuantity = UIHelper.CreateLabel<StockModel>(x => x.BuyQuantity, FormatType.Integer, Color.FromHex(SysVar.GetUI("buyPricesBackgroundColor")), TextAlignment.Center, StockPrice, 12);
            var buyPrices = UIHelper.CreateLabel<StockModel>(x => x.BuyPrice, FormatType.Decimal, Color.FromHex(SysVar.GetUI("buyPricesBackgroundColor")), TextAlignment.Center, StockPrice, 12);
            var sellPrices = UIHelper.CreateLabel<StockModel>(x => x.SellPrice, FormatType.Decimal, Color.FromHex(SysVar.GetUI("sellPricesBackgroundColor")), TextAlignment.Center, StockPrice, 12);
            var sellQuantity = UIHelper.CreateLabel<StockModel>(x => x.SellQuantity, FormatType.Integer, Color.FromHex(SysVar.GetUI("sellPricesBackgroundColor")), TextAlignment.Center, StockPrice, 12);

            #region Eventing

            // Tapping the sell price or quantity calls App.SetOrderPage with the ticker, sell
            // quantity and sell price, and false as the last argument. The buy side below does the
            // same with buy values and true.
            var sendSellOrder = new TapGestureRecognizer();
            sendSellOrder.Tapped += (sender, args) =>
            {
                App.SetOrderPage(StockPrice.Ticker, 0, StockPrice.SellQuantity, StockPrice.SellPrice, null, false);
            };
            sellPrices.GestureRecognizers.Add(sendSellOrder);
            sellQuantity.GestureRecognizers.Add(sendSellOrder);

            var sendBuyOrder = new TapGestureRecognizer();
            sendBuyOrder.Tapped += (sender, args) =>
            {
                App.SetOrderPage(StockPrice.Ticker, 0, StockPrice.BuyQuantity, StockPrice.BuyPrice, null, true);
            };
            buyPrices.GestureRecognizers.Add(sendBuyOrder);
            buyQuantity.GestureRecognizers.Add(sendBuyOrder);

            #endregion

            var buyPriceLabel = new Label { TextColor = Color.White, HorizontalTextAlignment = TextAlignment.Center, BackgroundColor = Color.FromHex("#6FBB75"), Text = "COMPRA", FontAttributes = FontAttributes.Bold };
            var sellPriceLabel = new Label { TextColor = Color.White, HorizontalTextAlignment = TextAlignment.Center, BackgroundColor = Color.FromHex("#EB545C"), Text = "VENTA", FontAttributes = FontAttributes.Bold };
            var buyQuantityHeader = new Label { HorizontalTextAlignment = TextAlignment.Center, BackgroundColor = Color.FromHex(SysVar.GetUI("buyPricesBackgroundColor")) };
            var buyPricesHeader = new Label { HorizontalTextAlignment = TextAlignment.Center, BackgroundColor = Color.FromHex(SysVar.GetUI("buyPricesBackgroundColor")) };
            var sellPricesHeader = new Label { HorizontalTextAlignment = TextAlignment.Center, BackgroundColor = Color.FromHex(SysVar.GetUI("sellPricesBackgroundColor")) };
            var sellQuantityHeader = new Label { HorizontalTextAlignment = TextAlignment.Center, BackgroundColor = Color.FromHex(SysVar.GetUI("sellPricesBackgroundColor")) };

            buyQuantityHeader.Text = SysVar.GetText("pricesPage", "headerBuyQuantity");
            buyPricesHeader.Text = SysVar.GetText("pricesPage", "headerBuyPrice");
            sellPricesHeader.Text = SysVar.GetText("pricesPage", "headerSellPrice");
            sellQuantityHeader.Text = SysVar.GetText("pricesPage", "headerSellQuantity");

            // Three rows over four columns. Row 0 has two headers, each spanning two columns; row
            // 1 has one header per column; row 2 has the bound values. The right and bottom
            // arguments are exclusive, so (0, 2, 0, 1) covers columns 0 and 1 of row 0.
            Grid pricesGrid = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand, RowSpacing = 0, ColumnSpacing = 0 };
            pricesGrid.Children.Add(buyPriceLabel, 0, 2, 0, 1);
            pricesGrid.Children.Add(sellPriceLabel, 2, 4, 0, 1);
            pricesGrid.Children.Add(buyQuantityHeader, 0, 1, 1, 2);
            pricesGrid.Children.Add(buyPricesHeader, 1, 2, 1, 2);
            pricesGrid.Children.Add(sellPricesHeader, 2, 3, 1, 2);
            pricesGrid.Children.Add(sellQuantityHeader, 3, 4, 1, 2);

            pricesGrid.Children.Add(buyQuantity, 0, 1, 2, 3);
            pricesGrid.Children.Add(buyPrices, 1, 2, 2, 3);
            pricesGrid.Children.Add(sellPrices, 2, 3, 2, 3);
            pricesGrid.Children.Add(sellQuantity, 3, 4, 2, 3);

            List<View> pricesView = new List<View>();
            // The top line shows the ticker, last price and variation, left to right, above the
            // grid.
            pricesView.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(2),
                Spacing = 5,
                Children = { ticker, lastPrice, variationPrice }
            });
            pricesView.Add(pricesGrid);
            return new BaseCard(pricesView, false);
        }

        /// <summary>
        /// With no connection the send button is disabled, so an order cannot be sent.
        /// </summary>
        override internal void NoConnection()
        {
            _sendBtn.IsEnabled = false;
        }

        /// <summary>
        /// When the connection returns, sending is enabled again.
        /// </summary>
        override internal async Task Connection()
        {
            _sendBtn.IsEnabled = true;
        }
    }
}
