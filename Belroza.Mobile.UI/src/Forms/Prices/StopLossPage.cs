/*
 * A form page for creating a price alert: the user enters a ticker, an upper and/or lower price
 * and a limit date, and the page posts them to the server and shows the outcome. The send button's
 * click handler disables the button and starts SendStopLoss, which validates the fields through
 * ReadPrice, builds the payload and posts it. Each exit of SendStopLoss re-enables the button,
 * through SetError or directly. The page's IsBusy flag drives the activity indicator while the
 * request runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using Belroza.Mobile.Services.Settings;
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Mobile.UI.Models.Orders;
using Belroza.Model.UI;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.Forms.Prices
{
    /// <summary>
    /// The controls are built once in the constructor and kept in readonly fields so that
    /// SendStopLoss can read and clear them later.
    /// </summary>
    public class StopLossPage : BaseContentPage
    {
        private readonly DatePicker _dateText;
        private readonly Entry _lowPriceText;
        private readonly Entry _raisePriceText;
        private readonly Entry _stockText;
        private readonly UI.BaseButton sendBtn;

        /// <summary>
        /// One label serves for both errors and success, so each path sets its color along with its
        /// text.
        /// </summary>
        private readonly Label _resultLabel = new Label { HorizontalTextAlignment = TextAlignment.Center };

        /// <summary>
        /// IsRunning stays true, so showing and hiding the indicator depends only on its visibility
        /// binding.
        /// </summary>
        internal ActivityIndicator FormActivityIndicator = new ActivityIndicator();

        public StopLossPage ()
        {
            BackgroundColor = UIHelper.GetBackground();

            FormActivityIndicator.IsRunning = true;
            FormActivityIndicator.IsEnabled = true;
            // With the page as binding context, the "IsBusy" path below resolves to the page's own
            // IsBusy property.
            FormActivityIndicator.BindingContext = this;
            FormActivityIndicator.Color = UIHelper.GetPrimaryColor();
            FormActivityIndicator.SetBinding(IsVisibleProperty, "IsBusy");

            _stockText = new Entry { Placeholder = "Especie", Margin = new Thickness(0, 0, 20, 0) };

            _raisePriceText = new Entry
            {
                Placeholder = "Precio",
                Keyboard = Keyboard.Numeric,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 20, 0),
            };

            _lowPriceText = new Entry
            {
                Placeholder = "Precio",
                Keyboard = Keyboard.Numeric,
                Margin = new Thickness(0, 0, 20, 0),
            };

            _dateText = new DatePicker { Format = "dd/MM/yyyy", Margin = new Thickness(0, 0, 20, 0) };
            // The limit date starts 30 days after today, and a successful send does not reset it.
            _dateText.Date = DateTime.Today.AddDays(30);

            sendBtn = new UI.BaseButton(GetText("sendButton"),UIStyle.Secondary,true)
            {
                BackgroundColor = UIHelper.GetUIColor("successGreen"),
                TextColor = Color.White
            };
            // The button is disabled before the request starts, so a second tap cannot send a
            // duplicate alert while one is pending.
            sendBtn.Clicked += (sender, args) =>
            {
                sendBtn.IsEnabled = false;
                SendStopLoss();
            };


            Title = GetText("title");

            Content = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                Children =
                {
                    UIHelper.CreatePanelSelector(String.Format("Comitente Nro. {0}", App.AppInfo.AccountNumber), (s, e) => Navigation.PopAsync(), true),
                    new StackLayout
                    {
                        Margin = new Thickness(20, 20),
                        Padding = new Thickness(3, 3),
                        BackgroundColor = Color.White,
                        HorizontalOptions = new LayoutOptions(LayoutAlignment.Center, true),
                        Children =
                        {
                            new StackLayout
                            {
                                Padding = new Thickness(0, 10),
                                Children = {new Label {HorizontalTextAlignment = TextAlignment.Center,Text = "Alertas de Precios", FontSize = 25, TextColor = Color.Black}}
                            },
                            UIHelper.CreateSideBySideGrid(
                                UIHelper.CreateLabel("Especie:", TextAlignment.End, true, null, null, null, 12,TextAlignment.Center),
                                _stockText,new Thickness(20,0,0,0)),
                            UIHelper.CreateSideBySideGrid(
                                UIHelper.CreateLabel("Precio Alza:", TextAlignment.End, true, null, null, null, 12,TextAlignment.Center),
                                _raisePriceText,new Thickness(20,0,0,0)),
                            UIHelper.CreateSideBySideGrid(
                                UIHelper.CreateLabel("Precio Baja:", TextAlignment.End, true, null, null, null, 12,TextAlignment.Center),
                                _lowPriceText,new Thickness(20,0,0,0)),
                            UIHelper.CreateSideBySideGrid(
                                UIHelper.CreateLabel("Fecha Limite:", TextAlignment.End, true, null, null, null, 12,TextAlignment.Center),
                                _dateText,new Thickness(20,0,0,0)),
                            sendBtn,
                            FormActivityIndicator,
                            _resultLabel,
                            UIHelper.CreateLabel(GetText("firstDisclaimer"),TextAlignment.Center,false,Color.Black,null,null,12),
                            UIHelper.CreateLabel(GetText("secondDisclaimer"),TextAlignment.Center,false,Color.Black,null,null,12)
                        }
                    },
                }
            };
        }

        /// <summary>
        /// Marks the result in red and re-enables the send button. It leaves IsBusy alone, so
        /// callers that set IsBusy reset it themselves before calling this.
        /// </summary>
        void SetError(String message)
        {
            _resultLabel.TextColor = UIHelper.GetDangerRed();
            _resultLabel.Text = message;
            sendBtn.IsEnabled = true;
        }

        /// <summary>
        /// As an async void method it is started without being awaited, and the page's state
        /// (IsBusy, the button, the result label) is what reports progress.
        /// </summary>
        async void SendStopLoss()
        {
            // A ticker is required, and at least one of the two prices must be filled, since a
            // blank price is sent as null.
            if (string.IsNullOrEmpty(_stockText.Text)) { SetError("Debe digitar una especie"); return; }
            if (string.IsNullOrEmpty(_lowPriceText.Text) && string.IsNullOrEmpty(_raisePriceText.Text)) { SetError("Debe digitar un precio de alza o uno de baja"); return; }

            // A price is read in the local format ("1.234,5" is 1234.5); a blank price is null.
            if (!ReadPrice(_lowPriceText.Text, out var lowPriceParsed) || !ReadPrice(_raisePriceText.Text, out var raisePriceParsed)) { SetError("Debe digitar un precio válido"); return; }

            // Set only after validation passes, so the indicator appears only while the request is
            // in flight.
            IsBusy = true;

            var url = SysVar.GetUrl("StopLoss");
            // The payload is serialized, so the typed ticker stays one string value. For example,
            // upper "12,5" with an empty lower field gives "priceUp":12.5,"isJson":true,"priceDown":null.
            // The limit date goes as FeVto (yyyyMMdd), as an order's due date does.
            var data = JsonConvert.SerializeObject(new { comitente = App.AppInfo.AccountNumber, especie = (string)null, ticker = _stockText.Text,
                priceUp = raisePriceParsed, isJson = true, priceDown = lowPriceParsed, FeVto = _dateText.Date.ToString("yyyyMMdd") });

            // The server receives two form fields: the user id, and the payload under "datos".
            var postData = new FormUrlEncodedContent(new[]
            {
                            new KeyValuePair<String, String>("id", App.CurrentUser.IdNumber),
                            new KeyValuePair<String, String>("datos", data)
                        });

            try
            {
                var response =
                           await HttpRequestHelper.PostAsync<ResponseOrden>(url, postData);
                // Busy and the button are restored before the response is inspected, so every
                // branch below starts from an idle form.
                IsBusy = false;
                sendBtn.IsEnabled = true;
                // A null response is a failed call, shown as such.
                if (response == null) { SetError(GetGeneralText("queryError")); return; }

                // A non-null Result counts as success. The ticker and both prices are cleared so a
                // new alert can be typed, and the date field keeps its value.
                if (response.Result != null)
                {
                    _resultLabel.Text = "Alerta creada con exito";
                    _lowPriceText.Text = string.Empty;
                    _raisePriceText.Text = string.Empty;
                    _stockText.Text = string.Empty;
                    _resultLabel.TextColor = UIHelper.GetSuccessGreen();
                    return;
                }

                // The server's error description is preferred; without one, the generic query
                // error is shown.
                SetError(response.Error?.Descripcion ?? GetGeneralText("queryError"));

            }
            catch (Exception)
            {
                // An exception restores the indicator and the button and shows the failure.
                IsBusy = false;
                SetError(GetGeneralText("queryError"));
            }

        }

        /// <summary>
        /// Returns false only for non-blank text that does not parse. A blank field returns true
        /// with a null price, so the caller can tell a missing price from a malformed one.
        /// </summary>
        static bool ReadPrice(string text, out decimal? price)
        {
            price = null;
            if (string.IsNullOrEmpty(text)) return true;
            // A comma is the decimal mark, so the dots before it group thousands.
            if (text.Contains(",")) text = text.Replace(".", "").Replace(",", ".");
            // The invariant culture is used because the text has already been rewritten to use a
            // dot, whatever the device's locale. NumberStyles.Float accepts a sign, surrounding
            // spaces and an exponent, but no group separators.
            if (!decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number)) return false;
            price = number;
            return true;
        }
    }
}
