/*
 * Runs a page for buying or selling US dollars against pesos. It loads the current buy and sell
 * prices and lets the user enter an amount in either currency, showing the converted amount as
 * they type. It then posts the order for verification and pushes ExchangeResumePage with the
 * server's figures. The constructor starts CreateForm, which awaits GetPrices before building the
 * layout, so exchangeResult is set before any handler that reads it exists. The chosen side lives
 * in Model.Order.Operacion (2 buy, 1 sell, 0 none yet), and CalculateAmount combines it with
 * IsDolar to pick the quote and the direction of conversion.
 */
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Mobile.UI.BaseHelpers.Converters;
using Belroza.Mobile.UI.Models.Exchange;
using Belroza.Mobile.UI.UI;
using Belroza.Model.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Belroza.Model.Enums;
using Belroza.Model.Orders;
using Belroza.Mobile.Services.Orders;
using Belroza.Mobile.Services.Settings;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.Forms.Exchange
{
    public class ExchangePage : BaseContentPage
    {
        /// <summary>
        /// Shows request failures and validation messages; each request clears it before sending.
        /// </summary>
        Label errorLabel = new Label {TextColor = Color.Red};
        /// <summary>
        /// Disabled entry holding the converted amount; it is created in CreateForm and its text is
        /// only written by CalculateAmount or the clean button.
        /// </summary>
        private Entry MultipliedQuantityEntry { get; set; }

        /// <summary>
        /// Order state shared by every handler: Quantity, IsDolar, Operacion and Cotizacion are
        /// read and written on this object.
        /// </summary>
        public ExchangeOrderModel Model;
        private readonly BaseButton _sendBtn = new BaseButton("Enviar", UIStyle.Success, false);
        /// <summary>
        /// Replaced in CreateForm by a styled label, which shows the quote that CalculateAmount
        /// last picked.
        /// </summary>
        private Label _cotizacion = new Label(); 
        /// <summary>
        /// Prices from GetPrices, or zero prices if that failed; after CreateForm's await it is
        /// never null.
        /// </summary>
        private ExchangePriceResponse exchangeResult;

        /// <summary>
        /// CreateForm is not awaited, so the page has no Content until the price request returns
        /// and the layout is built.
        /// </summary>
        public ExchangePage(ExchangeOrderModel model = null)
        {
            Model = model ?? new ExchangeOrderModel();

            CreateForm().ConfigureAwait(false);
        }

        public ExchangePage()
        {
            Model = new ExchangeOrderModel();

            CreateForm().ConfigureAwait(false);
        }        

        /// <summary>
        /// Needs CreateForm to have finished, because it writes MultipliedQuantityEntry and
        /// CalculateAmount reads exchangeResult; both are set there.
        /// </summary>
        public void SetOperation(bool buy)
        {
            if (buy)
            {
                _sendBtn.SetStyle(UIStyle.Info);
                _sendBtn.Text = GetText("buyButton");
                // 2 marks a buy; CalculateAmount then prices it with SellPrice.
                Model.Order.Operacion = 2;
            }
            else
            {
                _sendBtn.SetStyle(UIStyle.Danger);
                _sendBtn.Text = GetText("sellButton");
                // 1 marks a sell, priced with BuyPrice.
                Model.Order.Operacion = 1;
            }

            _sendBtn.IsEnabled = true;

            // Recomputes with the new side's quote, which also updates Model.Order.Cotizacion and
            // the quote label.
            MultipliedQuantityEntry.Text = CalculateAmount();
        }


        /// <summary>
        /// Called from the send handler only after OrderService validation passes; it is async
        /// void, so the handler does not wait and errors are caught here.
        /// </summary>
        private async void VerifyOrder()
        {
            IsBusy = true;
            _sendBtn.IsEnabled = false;

            // Quantity is in the currency the user types in; the other amount is converted at the
            // quote, as the page shows it. Numbers are written with a dot whatever the culture.
            var pesos = Model.Order.IsDolar ? Model.Order.Quantity * Model.Order.Cotizacion : Model.Order.Quantity;
            // Example: 1000 pesos at a quote of 300 gives 3.33 dollars; a zero quote gives 0
            // instead of dividing by zero.
            var dollars = Model.Order.IsDolar ? Model.Order.Quantity : Model.Order.Cotizacion == 0 ? 0 : Math.Round(Model.Order.Quantity / Model.Order.Cotizacion, 2);
            // The date is written as yyyyMMdd, and the whole string is wrapped in braces below and
            // sent as the datos field.
            var data = FormattableString.Invariant($"Comitente:{App.AppInfo.AccountNumber}, Fecha: \"{DateTime.Today:yyyyMMdd}\", ") + 
                       FormattableString.Invariant($"ImportePesos:{pesos}, ImporteDolares: {dollars}, ") +
                       FormattableString.Invariant($"Cotizacion: {Model.Order.Cotizacion}, ") +
                       $"Operacion: {Model.Order.Operacion}, Verified: false";

            var formContent = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("id", App.CurrentUser.IdNumber),
                new KeyValuePair<string, string>("isDolar", $"{Model.Order.IsDolar}"),
                new KeyValuePair<string, string>("datos", "{" + data + "}"),
            });

            try
            {
                errorLabel.Text = string.Empty;

                var response = await HttpRequestHelper.PostAsync<ResponseExchangeOrder>(SysVar.GetUrl("DollarOrder"), formContent);

                IsBusy = false;
                _sendBtn.IsEnabled = true;

                // No response or no Result: the server's error description is shown if present,
                // otherwise the generic query error.
                if (response?.Result == null)
                {
                    errorLabel.Text = response?.Error?.Descripcion ?? GetGeneralText("queryError");
                    return;
                }

                // Success: the server's amounts and quote replace the local ones, so the pushed
                // page shows what the server priced.
                if (response.Result.ErrorMessage == null)
                {
                    Model.Order.ImporteEnPesos = response.Result.Orden.ImportePesos;
                    Model.Order.ImporteEnDolares = response.Result.Orden.ImporteDolares;
                    Model.Order.Cotizacion = response.Result.Orden.Cotizacion;

                    await Navigation.PushModalAsync(new ExchangeResumePage(Model));
                }
                else
                {
                    // Because ErrorMessage is non-null in this branch, it is the text that gets
                    // shown.
                    errorLabel.Text = response.Result.ErrorMessage ?? response.Result.AcceptMessage;
                }
            }
            catch (Exception)
            {
                IsBusy = false;
                _sendBtn.IsEnabled = true;
                errorLabel.Text = GetGeneralText("queryError");
            }
        }

        /// <summary>
        /// Returns null on a failed request, a null response or a missing Result, and shows the
        /// failure. The caller swaps null for zero prices.
        /// </summary>
        private async Task<ExchangePriceResponse> GetPrices()
        {
            IsBusy = true;
            _sendBtn.IsEnabled = false;

            var formContent = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("id", App.CurrentUser.IdNumber),
                new KeyValuePair<string, string>("moneda", ((int)Currency.USD).ToString()),
            });

            try
            {
                errorLabel.Text = string.Empty;

                var response = await HttpRequestHelper.PostAsync<ExchangePriceResponse>(SysVar.GetUrl("DollarPrice"), formContent);

                IsBusy = false;
                // The send button comes back only if a side was already chosen.
                _sendBtn.IsEnabled = Model.Order.Operacion != 0;

                if (response?.Result != null)
                    return response;

                errorLabel.Text = response?.Error?.Descripcion ?? GetGeneralText("queryError");
                return null;
            }
            catch (Exception)
            {
                IsBusy = false;
                errorLabel.Text = GetGeneralText("queryError");
                return null;
            }
        }

        /// <summary>
        /// Builds all controls and handlers and awaits the price request before assigning Content
        /// at the end.
        /// </summary>
        private async Task CreateForm()
        {
            _cotizacion = UIHelper.CreateLabel(string.Empty,
                TextAlignment.Center,
                false,
                null,
                null,
                null,
                fontSize: 20);

            // On failure both prices become 0: a dollar amount then converts to 0 pesos, and a
            // peso amount stays 0 through the quote check in CalculateAmount.
            exchangeResult = await GetPrices() ?? new ExchangePriceResponse { Result = new ExchangeResult { BuyPrice = 0, SellPrice = 0 } };

            var grid = new Grid();

            grid.Children.Add(UIHelper.CreateLabel(GetText("sell"), TextAlignment.Center, false, UIHelper.GetUIColor("dangerRed"), null, null, 16), 0, 0);
            grid.Children.Add(UIHelper.CreateLabel(GetText("buy"), TextAlignment.Center, false, UIHelper.GetUIColor("successGreen"), null, null, 16), 1, 0);

            // The sell column shows BuyPrice and the buy column SellPrice, matching the quote
            // CalculateAmount uses for each side.
            grid.Children.Add(UIHelper.CreateLabel(exchangeResult.Result.BuyPrice.ToString(SysVar.DecimalFormat), TextAlignment.Center, false, UIHelper.GetUIColor("dangerRed"), UIHelper.GetUIColor("dangerRedBack"), null, 16), 0, 1);
            grid.Children.Add(UIHelper.CreateLabel(exchangeResult.Result.SellPrice.ToString(SysVar.DecimalFormat), TextAlignment.Center, false, UIHelper.GetUIColor("successGreen"), UIHelper.GetUIColor("successGreenBack"), null, 16), 1, 1);

            // Two-way bound to Order.Quantity through DecimalConverter; the label starts in the
            // currency IsDolar selects at build time.
            var quantity = UIHelper.CreateBindedEntry<ExchangeOrderModel>(
                Model.Order.IsDolar ? GetText("amountDollar") : GetText("amountPesos"),
                x => x.Order.Quantity,
                Model,
                keyboard: Keyboard.Numeric,
                converter: new DecimalConverter());
            var quantityLabel = UIHelper.EntryLabel(quantity, hidden: false);
            MultipliedQuantityEntry = new Entry { Text = "0", IsEnabled = false, HorizontalTextAlignment = TextAlignment.End };
            var MultipliedQuantityEntryLabel = UIHelper.EntryLabel(MultipliedQuantityEntry, hidden: false);
            // The converted field is labelled with the other currency.
            MultipliedQuantityEntryLabel.Text = ResolvePlaceHolder(true);

            var exchangeImage = new Image { Source = "exchangeChange.png", HorizontalOptions = LayoutOptions.End, WidthRequest = 40, HeightRequest = 40 };

            // Swaps the input currency. The typed number stays the same, both labels flip, and the
            // converted amount is recomputed in the other direction.
            exchangeImage.GestureRecognizers.Add(new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1,
                Command = new Command(o =>
                {
                    Model.Order.IsDolar = !Model.Order.IsDolar;

                    quantityLabel.Text = ResolvePlaceHolder();
                    quantity.Placeholder = ResolvePlaceHolder();

                    MultipliedQuantityEntry.Placeholder = ResolvePlaceHolder(true);
                    MultipliedQuantityEntryLabel.Text = ResolvePlaceHolder(true);

                    MultipliedQuantityEntry.Text = CalculateAmount();
                })
            });

            // PropertyChanged fires for any property of the entry, not just Text, so the amount is
            // recomputed on every such change.
            quantity.PropertyChanged += (sender, args) =>
            {
                MultipliedQuantityEntry.Text = CalculateAmount();
            };

            var margin = new Thickness(3);
            var buyBtn = new BaseButton(GetText("buyButton"), UIStyle.Info, padding: margin);
            var sellBtn = new BaseButton(GetText("sellButton"), UIStyle.Danger, padding: margin);
            buyBtn.Clicked += (sender, args) =>
            {
                SetOperation(true);
            };

            sellBtn.Clicked += (sender, args) =>
            {
                SetOperation(false);
            };

            var clean = new BaseButton(GetText("clean"), UIStyle.LightGray);

            // Resets the quantity and both fields; the chosen side and quote are kept.
            clean.Clicked += (sender, args) =>
            {
                Model.Order.Quantity = 0;
                quantity.Text = "0";
                MultipliedQuantityEntry.Text = "0";
            };

            // Validation messages are shown instead of sending when the order is invalid.
            _sendBtn.Clicked += (sender, args) =>
            {
                OrderExchangeValidationResult orderValidation = OrderService.ValidateExchange(Model.Order);

                if (orderValidation.IsValid)
                {
                    VerifyOrder();
                }
                else
                {
                    // Each message is put on its own line, after a CRLF and a space.
                    var errors = orderValidation.ErrorMessage.Aggregate(string.Empty, (current, error) => current + $"\r\n {error}");
                    errorLabel.Text = errors;
                }
            };

            // The page is its own binding context; the quantity entry is bound to Model
            // separately.
            BindingContext = this;

            Title = "Compra/Venta Dólares";

            var container = new BaseContainer
            {
                Children =
                {
                    new BaseCard(new List<View>
                    {
                        new BaseLabelTitle("Dólar U.S.A", UIStyle.LightGray, 30),
                        grid,           
                        UIHelper.CreateSideBySideGrid(sellBtn, buyBtn),
                        _cotizacion,
                        new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Children =
                            {
                                new StackLayout
                                {
                                    Orientation = StackOrientation.Vertical,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    Children =
                                    {
                                        UIHelper.CreateSideBySideGrid(quantityLabel,quantity, new Thickness(20,0,0,0)),
                                        UIHelper.CreateSideBySideGrid(MultipliedQuantityEntryLabel,MultipliedQuantityEntry, new Thickness(20,0,0,0))
                                    }
                                },
                                exchangeImage
                            }
                        },
                        UIHelper.CreateLabelWithBorder(GetText("terms"), TextAlignment.Start, 1, UIHelper.GetUIColor("dangerRed"), 5,
                            false, null, UIHelper.GetUIColor("dangerRedBack"), null, 12),
                        UIHelper.CreateSideBySideGrid(_sendBtn,clean),
                        errorLabel,
                        new StackLayout
                        {
                            HorizontalOptions = LayoutOptions.Center,
                            Children = { FormActivityIndicator }
                        }
                    }, false),
                    noConnectionLayout
                }
            };


            Content = new ScrollView
            {
                BackgroundColor = UIHelper.GetUIColor("backgroundColor"),
                Content = new StackLayout
                {
                    Children =
                    {
                        UIHelper.CreatePanelSelector(GetText("title"),(s,e)=>App.GoBack(),true),
                        container                        
                    }
                }
            };

        }

        /// <summary>
        /// Example: with IsDolar, Quantity 100 and a quote of 350, it returns 35000; without
        /// IsDolar, 35000 at 350 returns 100. Returns an empty string while no side is chosen.
        /// </summary>
        private string CalculateAmount()
        {
            var amount = 0m;

            if (Model.Order.Operacion == 0) return string.Empty;

            var quote = Model.Order.Operacion == 2 ? exchangeResult.Result.SellPrice : exchangeResult.Result.BuyPrice;

            // Side effect: the quote stored here is the one VerifyOrder sends, so the amount must
            // be calculated after a side is picked.
            Model.Order.Cotizacion = quote;
            _cotizacion.Text = GetText("price") + ": " + Model.Order.Cotizacion.ToString(SysVar.DecimalFormat);

            if (Model.Order.IsDolar)
            {
                amount = Model.Order.Quantity * quote;
            }
            else
            {
                // A zero quote, for example after failed prices, leaves the amount at 0.
                if (quote != 0)
                    amount = Model.Order.Quantity / quote;
            }

            return amount.ToString(SysVar.DecimalFormat);
        }

        private decimal GetSelectedPrice()
        {
            return (Model.Order.Operacion == 1) ? 0 : 0;
        }


        /// <summary>
        /// Gives the caption for the typed currency, or the other one when inverted, which is used
        /// for the converted field.
        /// </summary>
        private string ResolvePlaceHolder(bool inverted = false)
        {
            var dollarStr = GetText("amountDollar");
            var pesoStr = GetText("amountPesos");

            if (inverted)
                return Model.Order.IsDolar ? pesoStr : dollarStr;

            return Model.Order.IsDolar ? dollarStr : pesoStr;
        }

        /// <summary>
        /// A lost connection blocks sending.
        /// </summary>
        internal override void NoConnection()
        {
            _sendBtn.IsEnabled = false;
        }

        internal override async Task Connection()
        {
            // On reconnect the button is enabled again only if a side was already chosen.
            _sendBtn.IsEnabled = Model.Order.Operacion != 0;
        }
    }
}
