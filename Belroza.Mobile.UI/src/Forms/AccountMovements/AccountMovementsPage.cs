/*
 * Runs a withdrawal form: the user picks pesos or dollars, chooses one of their bank accounts
 * filtered by that currency, and enters an amount. Each time the page appears it posts the user's
 * id and account number to the "GetBankAccounts" URL and stores the returned list on
 * App.CurrentUser.BankAccounts, which feeds the account picker. The amount entry and the account
 * picker are bound to the shared Model. Sending validates the amount and selection, maps the
 * picked text back to a BankAccount by its CBU, and opens AccountMovementsResumePage with the
 * filled Model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Mobile.UI.UI;
using Belroza.Model;
using Belroza.Model.Enums;
using Belroza.Model.Orders;
using Xamarin.Forms;
using Belroza.Model.UI;
using Belroza.Mobile.Services.Security;
using Belroza.Mobile.UI.Models.AccountMovements;
using Belroza.Mobile.UI.Forms.AccountMovements;
using System.Net.Http;
using Belroza.Mobile.Services.Settings;
using Belroza.Mobile.UI.Forms.Orders;

namespace Belroza.Mobile.UI.Forms.AccountMovements
{
    public class AccountMovementsPage : BaseContentPage
    {
        /// <summary>
        /// Shared form state: the entry and picker write into it through bindings, the currency
        /// buttons set IsDollar and Currency, and the whole object is handed to the resume page.
        /// </summary>
        public AccountMovementModel Model;
        private BasePicker<string> _account;
        private BaseEntry _quantity;
        private BaseLabel _currency;
        private Label _errorLabel = new Label { TextColor = Color.Red };

        /// <summary>
        /// Send is disabled while the bank accounts load and while a transfer is verified;
        /// SetError, GetBankAccounts and the end of VerifyTransfer turn it back on.
        /// </summary>
        private readonly BaseButton _sendBtn = new BaseButton("Enviar", UIStyle.SelectedOption, false);
        private BaseButton _pesosBtn = new BaseButton("Pesos", UIStyle.SimpleButton);
        private BaseButton _dollarBtn = new BaseButton("Dólares", UIStyle.SimpleButton);

        public AccountMovementsPage(AccountMovementModel model = null)
        {
            InitializePage(model);
        }
        /// <summary>
        /// A call with no arguments binds to this overload rather than the optional-parameter one;
        /// both end in InitializePage(null), which creates a fresh model.
        /// </summary>
        public AccountMovementsPage()
        {
            InitializePage(null);
        }
        /// <summary>
        /// Runs on every appearance, so returning to this page reloads the accounts and also resets
        /// the amount to zero. When the fetch fails, BankAccounts becomes null, and the picker
        /// shows an empty list.
        /// </summary>
        protected async override void OnAppearing()
        {
            var user = App.CurrentUser;
            var bankAccounts = await GetBankAccounts();
            user.BankAccounts = bankAccounts;
            ClearForm();
        }
        /// <summary>
        /// The controls must exist before the currency handlers are attached, because SetCurrency
        /// writes to _account and _currency.
        /// </summary>
        private void InitializePage(AccountMovementModel model)
        {
            Model = model ?? new AccountMovementModel();
            CreateForm();
            _pesosBtn.Clicked += (sender, e) => SetCurrency(false);
            _dollarBtn.Clicked += (sender, e) => SetCurrency(true);
        }
        /// <summary>
        /// IsDollar must be set before the picker is refilled, since GetBankAccountsDropDownItems
        /// filters on it.
        /// </summary>
        public void SetCurrency(bool isDollar)
        {
            Model.IsDollar = isDollar;
            _account.ItemsSource = GetBankAccountsDropDownItems();
            if (isDollar)
            {
                _pesosBtn.SetStyle(UIStyle.SimpleButton);
                _dollarBtn.SetStyle(UIStyle.MainButton);
                _currency.Text = "U$s";
                Model.Currency = Currency.USD;
            }
            else
            {
                _pesosBtn.SetStyle(UIStyle.MainButton);
                _dollarBtn.SetStyle(UIStyle.SimpleButton);
                _currency.Text = "$";
                Model.Currency = Currency.ARS;
            }
        }

        /// <summary>
        /// Model.IsDollar and Currency are left as they were, so after clearing, the list stays
        /// filtered by the last chosen currency while neither button looks selected.
        /// </summary>
        private void ClearForm()
        {
            _account.ItemsSource = null;
            _account.ItemsSource = GetBankAccountsDropDownItems();
            _pesosBtn.SetStyle(UIStyle.SimpleButton);
            _dollarBtn.SetStyle(UIStyle.SimpleButton);
            Model.Amount = decimal.Zero;
            // The entry is bound to Model.Amount, so both are reset to keep the text and the model
            // in step.
            _quantity.Text = "0";
        }

        /// <summary>
        /// Checks run in order: amount, then selection, then account lookup. Each failure reports
        /// through SetError, which also re-enables the button, so a failed check never leaves Send
        /// disabled.
        /// </summary>
        private async Task VerifyTransfer()
        {
            _sendBtn.IsEnabled = false;
            if (Model.Amount <= decimal.Zero)
            {
                SetError("Debe cargar un monto superior a $0.");
                return;
            }
            Model.BankAccountSelector = _account.SelectedItem as string;

            if (string.IsNullOrEmpty(Model.BankAccountSelector))
            {
                SetError("Debe seleccionar una cuenta bancaria.");
                return;
            }

            try
            {
                // Picker items are built as Bank + " " + CBU, so the last space-separated token is
                // the CBU; for "Banco Uno 0123" the lookup key is "0123", even when the bank name
                // contains spaces.
                var cbu = Model.BankAccountSelector.Split(' ').Last();
                var account = App.CurrentUser.BankAccounts.FirstOrDefault(x => x.CBU == cbu);
                if (account == null)
                {
                    SetError("Ocurrio un error seleccionando su cuenta bancaria, intente nuevamente por favor.");
                    return;
                }
                else
                {
                    Model.BankAccount = account;
                }
            }
            catch (Exception)
            {
                SetError("Ocurrio un error seleccionando su cuenta bancaria, intente nuevamente por favor.");
                return;
            }
            await Navigation.PushModalAsync(new AccountMovementsResumePage(Model));
            // Re-enabled only after the modal push completes, so a second tap cannot open a second
            // resume page.
            _sendBtn.IsEnabled = true;
        }
        private void SetError(string msg)
        {
            _errorLabel.Text = msg;
            _sendBtn.IsEnabled = true;
        }
        /// <summary>
        /// Returns an empty list rather than null when no accounts are loaded, so the picker always
        /// receives a usable source.
        /// </summary>
        private List<string> GetBankAccountsDropDownItems()
        {
            if (App.CurrentUser.BankAccounts == null) return new List<string>();
            return App.CurrentUser.BankAccounts
                .Where(x => x.Currency == (Model.IsDollar ? Currency.USD : Currency.ARS))
                .Select(x => x.Bank + " " + x.CBU).ToList();
        }

        /// <summary>
        /// Returns null on a null response, a null Result, or any exception; callers store that as
        /// the user's account list.
        /// </summary>
        private async Task<List<BankAccount>> GetBankAccounts()
        {
            _sendBtn.IsEnabled = false;
            var formContent = new FormUrlEncodedContent(new[] {
                                                             new KeyValuePair<string, string>("id", App.CurrentUser.IdNumber),
                                                             new KeyValuePair<string, string>("comitente", App.AppInfo.AccountNumber.ToString())});

            try
            {
                _errorLabel.Text = string.Empty;
                var url = SysVar.GetUrl("GetBankAccounts");
                var result = await HttpRequestHelper.PostAsync<AccountMovementsBankAccountsModel>(url, formContent);
                // The button is re-enabled when the request returns, or in the catch, which also
                // shows the failure.
                IsBusy = false;
                _sendBtn.IsEnabled = true;

                if (result == null) return null;
                return result.Result != null ? result.Result.Banks : null;
            }
            catch (Exception)
            {
                IsBusy = false;
                _sendBtn.IsEnabled = true;
                _errorLabel.Text = GetGeneralText("queryError");
                return null;
            }

        }

        /// <summary>
        /// IsBusy is true while the controls are built and is cleared at the end.
        /// </summary>
        private void CreateForm()
        {
            IsBusy = true;

            _currency = new BaseLabel(null, UIStyle.SimpleButton, 35, null, Color.Black)
            {
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 4, 0, 0),
            };

            // Binds the centered numeric entry to Model.Amount, which VerifyTransfer checks
            // against zero.
            _quantity = UIHelper.CreateBindedEntry<AccountMovementModel>("Monto", model => model.Amount, Model, true, Keyboard.Numeric, null, null, TextAlignment.Center, 35);
            // The picker starts with an empty list; OnAppearing and SetCurrency fill it later.
            _account = UIHelper.CreateBindedPicker<AccountMovementModel>(model => model.BankAccountSelector, Model, new List<string>(), null, null, "Cuenta Bancaria");

            _sendBtn.Clicked += async (sender, args) => await VerifyTransfer();

            var cleanBtn = new BaseButton("Limpiar", UIStyle.SimpleButton, onClick: (s, e) => ClearForm());
            var addBankAccBtn = new BaseButton("Agregar Cuenta Bancaria", UIStyle.MainButton);
            addBankAccBtn.Clicked += async (sender, args) =>
            {
                await Navigation.PushModalAsync(new AddBankAccountPage());
            };
            // The page is its own binding context; the entry and picker are bound to Model through
            // the helpers above.
            BindingContext = this;

            Title = "Retiro de Fondos";

            var container = new BaseContainer();

            container.Children.Add(new BaseCard(new List<View>()
                {
                    UIHelper.CreateSideBySideGrid(_pesosBtn, _dollarBtn),
                    _account,
                    new StackLayout()
                    {
                        Children ={_currency,_quantity},
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.FillAndExpand
                    },
                    UIHelper.CreateSideBySideGrid(_sendBtn, cleanBtn),
                    _errorLabel,
                        new StackLayout()
                        {
                            Children = {FormActivityIndicator},
                            HorizontalOptions = LayoutOptions.Center
                        },
                        noConnectionLayout
                }));
            container.Children.Add(new BaseCard(addBankAccBtn));
            Content = container;
            IsBusy = false;
        }
        /// <summary>
        /// Sending is disabled while there is no connection and re-enabled when Connection is
        /// called.
        /// </summary>
        internal override void NoConnection()
        {
            _sendBtn.IsEnabled = false;
        }

        internal async override Task Connection()
        {
            _sendBtn.IsEnabled = true;
        }
    }
}
