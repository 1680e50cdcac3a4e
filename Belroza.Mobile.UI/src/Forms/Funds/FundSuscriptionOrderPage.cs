/*
 * Builds a fund subscription form with a fund picker and an amount entry, both bound to the
 * FundOrderModel passed in, plus send and clean buttons below them. Send only runs the amount
 * through OrderService validation and shows any error messages in a red label. Clean empties both
 * inputs. The picker's list of fund names is read from the model once, when the page is built.
 */
using System.Collections.Generic;
using System.Linq;
using Belroza.Mobile.Services;
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Mobile.UI.BaseHelpers.Converters;
using Belroza.Mobile.UI.Models;
using Belroza.Mobile.UI.Models.Funds;
using Belroza.Mobile.UI.UI;
using Xamarin.Forms;
using Belroza.Mobile.Services.Orders;
using Belroza.Model.Orders;

namespace Belroza.Mobile.UI.Forms.Funds
{
    public class FundSuscriptionOrderPage : BaseContentPage
    {
        private Label _errorLabel;
        private FundOrderModel Model { get; set; }

        public FundSuscriptionOrderPage(FundOrderModel model)
        {
            _errorLabel = new Label { TextColor = Color.Red };
            Model = model;
            #region Buttons

            var sendButton = new BaseButton("Enviar");
            var clearButton = new BaseButton("Limpiar", style: Belroza.Model.UI.UIStyle.Secondary);

            // The picker items are a copy of the fund names taken from Model.Funds here, built
            // once. The chosen fund is bound to Model.Symbol.
            var fundPicker = UIHelper.CreateBindedPicker(x => x.Symbol, Model, Model.Funds.Select(x => x.Name).ToList(), null, null, "Seleccione el FCI");
            var fundLabel = fundPicker.CreateLabel("Fondo");
            // The entry uses a numeric keyboard and DecimalConverter to carry its text into
            // Model.Amount, which the send handler then reads.
            var amountEntry = UIHelper.CreateBindedEntry<FundOrderModel>("Monto", x => x.Amount, Model, true, Keyboard.Numeric, Color.White, new DecimalConverter(), TextAlignment.Start, 16, null);
            var amountLabel = UIHelper.EntryLabel(amountEntry, false, true);
            var cleanButton = new BaseButton(GetText("clean"), style: Belroza.Model.UI.UIStyle.Secondary);

            sendButton.Clicked += async (sender, args) => {
                IsBusy = true;
                // Only the amount is validated; nothing is sent, since no request names it.
                var validation = OrderService.ValidateFundOrder(new FundOrder { Quantity = Model.Amount });
                // Each error gets its own leading line break, so ["A","B"] shows as "\r\n A\r\n
                // B". An empty error list writes an empty string, which clears earlier messages.
                // ErrorMessage must not be null, or Aggregate throws.
                _errorLabel.Text = validation.ErrorMessage.Aggregate(string.Empty, (current, error) => current + $"\r\n {error}");

                        IsBusy = false;
            };
            cleanButton.Clicked += (sender, args) => {
                // An index of -1 leaves the picker with no fund selected.
                fundPicker.SelectedIndex = -1;
                amountEntry.Text = string.Empty;
            };
            #endregion

            BindingContext = this;

            // The card rows run from top to bottom: fund, amount, errors, the base page's activity
            // indicator, then the send and clean buttons. The base page's noConnectionLayout comes
            // after the card.
            var container = new BaseContainer
            {
                Children =
                {
                    new BaseCard(new List<View>{
                        UIHelper.CreateSideBySideGrid(fundLabel, fundPicker, new Thickness(20,0,0,0)),
                        UIHelper.CreateSideBySideGrid(amountLabel, amountEntry, new Thickness(20,0,0,0)),
                        _errorLabel
                        , new StackLayout{ HorizontalOptions = LayoutOptions.Center, Children = {FormActivityIndicator} }
                        , UIHelper.CreateSideBySideGrid(sendButton, cleanButton, new Thickness(0))}, false),
                    noConnectionLayout
                }
            };

            Content = new ScrollView { Content = container };
        }
    }
}
