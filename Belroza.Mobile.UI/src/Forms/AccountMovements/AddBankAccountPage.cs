/*
 * Collects a new bank account (CBU, currency, account type, holder name and CUIT) and submits it
 * to the "AddBankAccount" URL. Pressing Accept blocks both buttons, builds an
 * AddBankAccountRequest from the controls, and runs ValidateInfo. On a validation message it shows
 * the text and unblocks the buttons; otherwise SendRequest posts the form. A successful post
 * closes this modal, and a failed one shows the server's error description. Both buttons are
 * unblocked once the request returns.
 */
using Belroza.Mobile.Services.Security;
using Belroza.Mobile.Services.Settings;
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Mobile.UI.Models;
using Belroza.Mobile.UI.Models.AccountMovements;
using Belroza.Mobile.UI.UI;
using Belroza.Model;
using Belroza.Model.AccountMovements;
using Belroza.Model.Enums;
using Belroza.Model.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.Forms.AccountMovements
{
    public class AddBankAccountPage : BaseContentPage
    {

        private readonly BaseButton _returnBtn;
        private readonly BaseButton _sendBtn;
        private readonly BaseLabel _errorLabel;
        internal ActivityIndicator FormActivityIndicator = new ActivityIndicator();
        public AddBankAccountPage()
        {
            Title = "Agregar Cuenta Bancaria";

            _sendBtn = new BaseButton("Aceptar", UIStyle.SelectedOption);
            _returnBtn = new BaseButton("Volver", UIStyle.SecondaryButton,
                onClick: async (s, e) => await Navigation.PopModalAsync());
            _errorLabel = new BaseLabel();

            // The 22 passed here matches the exact CBU length that ValidateInfo requires, just as
            // 11 does for the CUIT below.
            var entryCbu = new BaseEntry("CBU", Keyboard.Numeric, 22);
            // Offers every Currency value, with the first one preselected.
            var currencySelector = new BasePicker<Currency>("Moneda",
                Enumerable.Cast<Currency>(Enum.GetValues(typeof(Currency))).ToList(), 0);
            // Items are the BankAccountType names split at camel-case boundaries, so the submitted
            // value is that readable text, not the enum itself.
            var accountTypeSelector = new BasePicker<string>("Tipo de Cuenta",
                Enum.GetNames(typeof(BankAccountType)).Select(x => x.SplitCamelCase()).ToList(), 0);
            var holderName = new BaseEntry("Nombre del Titular");
            var holderCuit = new BaseEntry("CUIT", Keyboard.Numeric, 11);

            var container = new BaseContainer();

            container.Children.Add(new BaseCard(new List<View>()
            {
                entryCbu,
                currencySelector,
                accountTypeSelector,
                holderName,
                holderCuit,
                UIHelper.CreateSideBySideGrid(_sendBtn,_returnBtn),
                _errorLabel
            }));
            
            Content = container;
            _sendBtn.Clicked += async (sender, args) =>
            {
                // Blocks first so a second tap cannot start a parallel submission while validation
                // and the post run.
                BlockButtons(true);
                var model = new AddBankAccountRequest(
                    App.CurrentUser.IdNumber, App.AppInfo.AccountNumber,
                    entryCbu.Text, null, currencySelector.GetValue(), accountTypeSelector.GetValue(), 
                    holderName.Text, holderCuit.Text);

                // An empty string means valid; any other text is the first rule that failed.
                var validationResponse = ValidateInfo(model);
                if (!string.IsNullOrEmpty(validationResponse))
                {
                    _errorLabel.Text = validationResponse;
                    BlockButtons(false);
                    return;
                }
                await SendRequest(model);
                BlockButtons(false);
            };
        }

        /// <summary>
        /// One flag drives the busy state and both buttons together, so Back cannot close the modal
        /// during a submission.
        /// </summary>
        private void BlockButtons(bool block)
        {
            IsBusy = block;
            _sendBtn.IsEnabled = !block;
            _returnBtn.IsEnabled = !block;
        }

        /// <summary>
        /// Checks run in a fixed order, and only the first failure is returned: CUIT, then holder
        /// name, then CBU. For example, a 10-character CUIT returns the CUIT error even when the
        /// name is empty. Only lengths are checked, not whether the characters are digits.
        /// </summary>
        public string ValidateInfo(AddBankAccountRequest addBankAccountRequest)
        {
            if (string.IsNullOrEmpty(addBankAccountRequest.AccountHolderCuit) || addBankAccountRequest.AccountHolderCuit.Length != 11)
            {
                return GetText("error.cuit");
            }
            if (string.IsNullOrEmpty(addBankAccountRequest.AccountHolderName))
            {
                return GetText("error.name");
            }
            if (string.IsNullOrEmpty(addBankAccountRequest.Cbu) || addBankAccountRequest.Cbu.Length != 22)
            {
                return GetText("error.cbu");
            }
            return string.Empty;
        }

        public async Task SendRequest(AddBankAccountRequest model)
        {
            // The currency is sent as the enum's integer value, while the account type is sent as
            // the picker text.
            var formContent = new FormUrlEncodedContent(new[] {
                                                             new KeyValuePair<string, string>("id", App.CurrentUser.IdNumber),
                                                             new KeyValuePair<string, string>("comitente", model.AccountNumber.ToString()),
                                                             new KeyValuePair<string, string>("Cbu", model.Cbu),
                                                             new KeyValuePair<string, string>("moneda", ((int)model.Currency).ToString()),
                                                             new KeyValuePair<string, string>("tipoCuenta", model.BankAccountType),
                                                             new KeyValuePair<string, string>("nombreTitular", model.AccountHolderName),
                                                             new KeyValuePair<string, string>("cuitTitular", model.AccountHolderCuit)});
	        var url = SysVar.GetUrl("AddBankAccount");
            var result = await HttpRequestHelper.PostAsync<BaseModel>(url, formContent);
            // Only success pops the page; on failure the user stays on the form with the error
            // shown and can correct it and retry.
            if (result.Success)
            {
                await Navigation.PopModalAsync();
            }
            else
            {
                _errorLabel.Text = result.Error.Descripcion;
            }
        }
    }
}
