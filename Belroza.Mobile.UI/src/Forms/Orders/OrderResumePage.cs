/*
 * Shows a confirmation summary of an Order and sends it when the user confirms. The page has a buy
 * or sell banner, rows for the order's values, and send and return buttons. Send disables both
 * buttons and awaits GetExternalData. That method builds a brace-less key:value payload, wraps it
 * in braces and posts it with the user id. In demo mode it reads a bundled JSON reply instead. The
 * reply fills the icon, status and message controls, an accepted order resets the order form
 * through App.SetOrderPage, and the page's IsBusy flag drives the activity indicator through a
 * binding.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Belroza.Mobile.Services.Settings;
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Mobile.UI.Models.Orders;
using Belroza.Model.Orders;
using Belroza.Model.UI;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.Forms.Orders
{
    public class OrderResumePage : BaseContentPage
    {
        /// <summary>
        /// The icon, result and message controls start hidden; a reply with a result reveals all
        /// three, while a failure reveals only the message.
        /// </summary>
        private readonly Image _icon;
        private readonly Label _message;
        private readonly Label _result;
        private readonly UI.BaseButton _returnBtn;
        private readonly UI.BaseButton _sendBtn;
        /// <summary>
        /// IsRunning stays true, so only the IsBusy binding decides whether the spinner is seen.
        /// </summary>
        internal ActivityIndicator FormActivityIndicator;

        public OrderResumePage(Order model)
        {
            _icon = new Image { IsVisible = false, HeightRequest = 50};
            _message = new Label { IsVisible = false , HorizontalTextAlignment = TextAlignment.Center};
            _result = new Label { IsVisible = false, HorizontalTextAlignment = TextAlignment.Center };

            FormActivityIndicator = new ActivityIndicator
            {
                IsRunning = true,
                IsEnabled = true,
                BindingContext = this,
                Color = UIHelper.GetPrimaryColor()
            };
            // With BindingContext set to the page, IsVisible follows the IsBusy flag that
            // GetExternalData sets at its start and clears in its finally block.
            FormActivityIndicator.SetBinding(IsVisibleProperty, new Binding("IsBusy"));

            _sendBtn = new UI.BaseButton(GetText("sendButton"), style: UIStyle.Success);

            _returnBtn = new UI.BaseButton(GetText("goBackButton"), style: UIStyle.Warning);
            // Both buttons are disabled while the order is sent, to block a second send or leaving
            // mid-request.
            _sendBtn.Clicked += async (sender, args) =>
            {
                _sendBtn.IsEnabled = false;
                _returnBtn.IsEnabled = false;
                // GetExternalData catches its own exceptions and re-enables the return button when
                // it ends, but the send button stays disabled.
                await GetExternalData(model);
            };

            _returnBtn.Clicked += (sender, args) =>
            {
                // Both buttons are re-enabled before the modal is popped; PopModalAsync is not
                // awaited, so the handler returns at once.
                _sendBtn.IsEnabled = true;
                _returnBtn.IsEnabled = true;

                Navigation.PopModalAsync();
            };

            BackgroundColor = UIHelper.GetBackground();


            // The same title text is also used for the panel header created in the layout below.
            Title = GetText("title");

            Content = new StackLayout
            {
                  Children =
                    {
                        UIHelper.CreatePanelSelector(GetText("title"), (s, e) => { Navigation.PopModalAsync(); }, true),
                        
                        new StackLayout
                        {
                            Margin = new Thickness(5,5),
                            Padding = new Thickness(5, 5),
                            BackgroundColor = Color.White,
                            Children =
                            {
                                new StackLayout
                                {
                                    // The layout shows the side banner first, then one row per
                                    // order value, then the reply controls, the spinner and the
                                    // buttons.
                                    Padding = new Thickness(0, 0),
                                    Children = {
                                        new StackLayout
                                        {
                                            // The banner background is the green colour for a buy
                                            // and the red colour for a sell.
                                            Padding = new Thickness(2, 6),
                                            BackgroundColor = model.Buy? UIHelper.GetUIColor("successGreen"): UIHelper.GetUIColor("dangerRed"),
                                            Children = {
                                                new Label{
                                                    // The banner text matches the colour, showing the
                                                    // buy or sell wording.
                                                    Text = model.Buy ? GetText("buy") : GetText("sell"),
                                                    TextColor = Color.White,
                                                    FontSize = 25,
                                                    HorizontalTextAlignment=TextAlignment.Center,
                                                    HorizontalOptions=LayoutOptions.FillAndExpand
                                                }
                                            }
                                        },
                                        CreateLabelText(GetText("ticker"), model.Ticker),
                                        CreateLabelText(GetText("term"), model.Term),
                                        CreateLabelText(GetText("quantity"), model.Quantity.ToString(SysVar.DecimalFormat)),
                                        CreateLabelText(GetText("price"), model.Price.ToString(SysVar.DecimalFormat)),
                                        CreateLabelText(GetText("amount"), model.Import.ToString(SysVar.DecimalFormat)),
                                        CreateLabelText(GetText("orderDueDate"), model.OrderDueDate.Date.ToString("dd/MM/yy")),
                                        _icon, _result,
                                        _message, FormActivityIndicator,
                                        UIHelper.CreateSideBySideGrid(_sendBtn, _returnBtn)
                                    }
                                }
                            }
                        }

                    }
            };
           
        }

        /// <summary>
        /// Gets the external data.
        /// </summary>
        /// <param name="model">The model.</param>
        private async Task GetExternalData(Order model)
        {
            // Setting IsBusy shows the spinner. In the payload built next, Importe is zero when
            // both quantity and price are non-zero and is model.Import otherwise: quantity 100 and
            // price 2.5 send Importe:0, while quantity 0 sends the stored amount. Plazo is
            // TermIndex + 1, so index 0 is sent as 1, and FeVto is the due date as yyyyMMdd.
            IsBusy = true;

            // Numbers are written with a dot whatever the culture, and the ticker as a quoted
            // JSON string.
            string data =
                FormattableString.Invariant($"Comitente:{App.AppInfo.AccountNumber},Especie:null,Cantidad:{model.Quantity},Precio:{model.Price.ToString().Replace(",", ".")},")
                    +
                    FormattableString.Invariant($"Importe:{(model.Quantity != decimal.Zero && model.Price != decimal.Zero ? decimal.Zero : model.Import)},") +
                    $"Plazo:{model.TermIndex + 1},FeVto:{model.OrderDueDate.ToString("yyyyMMdd")},Disparo:false,EsCompra:{model.Buy.ToString().ToLower()}," +
                    $"NroOrden:{model.OrderNumber},Anula:false," +
                    $"Ticker:{JsonConvert.ToString(model.Ticker.ToUpper())},Hao:true,Mger:0,Verified:true";
            
            try
            {

                // Both branches below assign result, so it is always set before it is checked.
                ResponseOrden result;

                // In demo mode the reply is read from an embedded JSON resource and no request is
                // sent.
                if (App.Demo)
                {
                    // The demo reply is looked up in the assembly that holds App.
                    var assembly = typeof(App).GetTypeInfo().Assembly;
                    // If no resource has this name the stream is null, the StreamReader
                    // constructor throws, and the catch block shows the general error.
                    var stream = assembly.GetManifestResourceStream("Belroza.Mobile.UI.Demo.EstadoOrdenes.json");
                    using (var reader = new StreamReader(stream))
                    {
                        var json = reader.ReadToEnd();
                        // Deserializing the JSON text gives the same ResponseOrden shape that the
                        // live request returns.
                        result = JsonConvert.DeserializeObject<ResponseOrden>(json);
                    }
                }
                else
                {
                    // The form carries two fields: the user id, and "datos", which is the payload
                    // wrapped in braces.
                    var values = new FormUrlEncodedContent(new[] {
                        new System.Collections.Generic.KeyValuePair<string, string>("id", App.CurrentUser.IdNumber),
                        new System.Collections.Generic.KeyValuePair<string, string>("datos", "{"+data+"}")
                    });
                    // The endpoint address comes from SysVar by the "EnviarOrden" key.
                    result = await HttpRequestHelper.PostAsync<ResponseOrden>(SysVar.GetUrl("EnviarOrden"), values);

                }
                // Without a result only the failure is shown.
                if (result?.Result == null)
                {
                    // The server's error description is used when one exists; otherwise the
                    // general query error text is shown.
                    _message.Text = result?.Error?.Descripcion ?? GetGeneralText("queryError");
                    _message.IsVisible = true;
                    // Returning early still runs the finally block, so the spinner hides and the
                    // return button is enabled.
                    return;
                }

                // With a result, the message, the status and the icon are all revealed before
                // their content is chosen.
                _message.IsVisible = true;
                _result.IsVisible = true;
                _icon.IsVisible = true;

                // Only the accept path clears the order; after a rejection the form keeps its
                // values so the user can go back and change them.
                if (result.Result.Accepted)
                {
                    // The fixed "ORDEN ACEPTADA " prefix and any "[]" are removed because the
                    // result label already shows the status.
                    _message.Text = result.Result.AcceptMessage?.Replace("ORDEN ACEPTADA ", "").Replace("[]", "");
                    _result.Text = "ORDEN ACEPTADA";
                    _icon.Source = "ok.png";

                    // The form is reset only after the accepted message and icon have been set.
                    ClearOrder();
                }
                else
                {
                    // A rejection sets the rejected icon and status but does not reset the order
                    // form.
                    _icon.Source = "rejected.png";
                    _result.Text = "ORDEN RECHAZADA";
                    // Same trimming as above for rejections, where the prefix ends in a newline.
                    _message.Text = result.Result.ErrorMessage?.Replace("ORDEN RECHAZADA\n", "").Replace("[]", "");
                }
            }
            catch (Exception)
            {
                // An exception from any step in the try block leaves the icon and result hidden
                // and shows only the general error message.
                _message.Text = GetGeneralText("queryError");
                _message.IsVisible = true;
            }
            finally
            {
                // Only the return button is re-enabled, so a sent order cannot be sent again from
                // this page.
                _returnBtn.IsEnabled = true;
                // Clearing IsBusy hides the spinner through its binding.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Resets the order form to an empty ticker, zero index, zero amounts and no side or term.
        /// </summary>
        private void ClearOrder()
        {
            // Only the accept branch of GetExternalData calls this, passing an empty ticker and
            // zero for quantity, price and amount.
            App.SetOrderPage(string.Empty, quantity: 0, price: 0, amount: 0);
        }

        /// <summary>
        /// Builds one gray label and bold upper-cased value row; value must not be null.
        /// </summary>
        private Grid CreateLabelText(string label, string value)
        {

            // The label and the value share this font size, so the rows line up.
            var size = 18;

            // The caption is gray and pushed toward the end of its half of the grid, next to the
            // value.
            var labelText = new Label
            {
                Text = label,
                FontSize = size,
                TextColor = Color.Gray,
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            // Upper-casing turns a ticker such as "abc" into "ABC"; formatted numbers and dates
            // are unchanged by it.
            var valueText = new Label
            {
                Text = value.ToUpper(),
                FontSize = size,
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };

            // The same side-by-side helper that places the two buttons is used here, with the
            // caption in the first slot and the value in the second, and both thickness arguments
            // are equal.
            return UIHelper.CreateSideBySideGrid(labelText,valueText, new Thickness(10, 2), new Thickness(10, 2));
        }
    }
}
