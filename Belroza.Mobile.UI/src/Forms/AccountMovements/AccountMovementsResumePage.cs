/*
 * Shows a withdrawal built from an AccountMovementModel for confirmation. Send posts the user's
 * id, the account, the currency as its integer value, the amount and the CBU. The answer's accept
 * or error message appears in _result in green or red. Once the withdrawal is accepted, the send
 * button stays disabled, so the same withdrawal cannot be sent again. "Volver" closes the page as
 * a modal.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using Belroza.Mobile.Services.Settings;
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Mobile.UI.Models.AccountMovements;
using Belroza.Mobile.UI.Models.Orders;
using Belroza.Mobile.UI.UI;
using Belroza.Model.UI;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.Forms.AccountMovements
{
    /// <summary>
    /// Confirms a withdrawal: shows currency, amount and bank account, and "Enviar" sends it to
    /// the server ("RetiroFondos") and shows its answer.
    /// </summary>
    public class AccountMovementsResumePage : BaseContentPage
    {
        /// <summary>
        /// Hidden until the server answers or the call throws.
        /// </summary>
        readonly Label _result = new Label { IsVisible = false, HorizontalTextAlignment = TextAlignment.Center };
        readonly BaseButton _sendBtn = new BaseButton("Enviar", UIStyle.Success);
        readonly BaseButton _returnBtn = new BaseButton("Volver", UIStyle.Warning);

        public AccountMovementsResumePage(AccountMovementModel model)
        {
            Title = "Confirmar Retiro";
            BackgroundColor = UIHelper.GetBackground();
            // The model is captured here, so every press sends the same withdrawal.
            _sendBtn.Clicked += async (sender, args) => await Send(model);
            _returnBtn.Clicked += async (sender, args) => await Navigation.PopModalAsync();
            Content = new BaseContainer().AddChild(new BaseCard(new List<View>
            {
                new BaseResumeLabel(model.IsDollar ? "Dólares" : "Pesos", label: "Moneda"),
                new BaseResumeLabel(model.Amount.ToString(SysVar.DecimalFormat), label: "Monto"),
                new BaseResumeLabel(model.BankAccountSelector, label: "Cuenta Bancaria"),
                _result,
                FormActivityIndicator,
                UIHelper.CreateSideBySideGrid(_sendBtn, _returnBtn)
            }, true));
        }

        private async Task Send(AccountMovementModel model)
        {
            IsBusy = true;
            // Disabled while the post is in flight, so a second tap cannot send the withdrawal
            // twice.
            _sendBtn.IsEnabled = false;
            // The amount is written in invariant culture: 1234.5 is sent as "1234.5", whatever the
            // device's culture.
            var form = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("id", App.CurrentUser.IdNumber),
                new KeyValuePair<string, string>("comitente", App.AppInfo.AccountNumber.ToString()),
                new KeyValuePair<string, string>("moneda", ((int)model.Currency).ToString()),
                new KeyValuePair<string, string>("importe", model.Amount.ToString(CultureInfo.InvariantCulture)),
                new KeyValuePair<string, string>("cbu", model.BankAccount.CBU)
            });
            try
            {
                var result = await HttpRequestHelper.PostAsync<ResponseOrden>(SysVar.GetUrl("RetiroFondos"), form);
                // A null answer (no response, a failed status or an ended session) shows no
                // message and only re-enables sending.
                if (result?.Result != null)
                {
                    _result.Text = result.Result.Accepted ? result.Result.AcceptMessage : result.Result.ErrorMessage;
                    _result.TextColor = result.Result.Accepted ? UIHelper.GetSuccessGreen() : UIHelper.GetDangerRed();
                    _result.IsVisible = true;
                    // A rejected withdrawal can be retried; an accepted one cannot.
                    _sendBtn.IsEnabled = !result.Result.Accepted;
                }
                else
                    _sendBtn.IsEnabled = true;
            }
            catch (Exception ex)
            {
                // The exception's own message is shown as the result.
                _result.Text = ex.Message;
                _result.IsVisible = true;
                _sendBtn.IsEnabled = true;
            }
            IsBusy = false;
        }
    }
}
