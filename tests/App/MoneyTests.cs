/*
 * Covers the money screens: the dollar exchange with its quote, resume page and confirmation
 * countdown; withdrawals to a bank account; adding a bank account; and the fund subscription form,
 * built directly from a model. The helpers log in, open each page and wait for the data the page
 * loads before returning it. Failures are forced by pointing a URL in SysVar.Vars at
 * OrdersTests.Dead. The saved value is then restored so that later steps in the same test reach
 * the server again.
 */
using System.Linq;
using Belroza.Mobile.Services.Settings;
using Belroza.Mobile.UI.Forms.AccountMovements;
using Belroza.Mobile.UI.Forms.Exchange;
using Belroza.Mobile.UI.Forms.Funds;
using Belroza.Mobile.UI.Models.Funds;
using Xamarin.Forms;
using Xunit;

namespace Belroza.Tests.Ui
{
    public class MoneyTests
    {
        /// <summary>
        /// "#,##0.00" uses the current culture's separators, so 1230m reads as 1,230.00 or 1.230,00
        /// depending on the culture the tests run under.
        /// </summary>
        static string Money(decimal value) => value.ToString("#,##0.00");

        static ExchangePage OpenExchange()
        {
            LoginTests.LogIn("mgomez", "clave456", "27333444");
            Screen.Menu("Compra/Venta Dólares");
            var page = Screen.WaitFor<ExchangePage>();
            // 1230 is the rate the purchase is later accepted at. Waiting for it means the quote
            // call has returned before anything is typed.
            Screen.Until(() => Screen.Texts(page).Contains(Money(1230m)), "the dollar quote");
            return page;
        }

        [Fact]
        public void A_dollar_purchase_is_quoted_verified_and_sent_within_the_countdown()
        {
            var page = OpenExchange();
            Assert.False(Screen.Button(page, "Enviar").IsEnabled);
            // The page shows a second rate beside the purchase one.
            Assert.Contains(Money(1180m), Screen.Texts(page));
            Screen.Tap(page, "Comprar");
            Screen.Fill(page, "Importe en Pesos", "12300");
            // 12300 pesos at the 1230 quote gives 10 dollars. That result appears in the page's
            // only disabled Entry, the computed dollar amount.
            Assert.Equal(Money(10m), Screen.All<Entry>(page).Single(e => !e.IsEnabled).Text);
            // Two buttons read Comprar: the tap above chooses the side, and the last one sends the
            // purchase for verification.
            Screen.All<Button>(page).Last(b => b.Text == "Comprar").SendClicked();

            var resume = Screen.WaitFor<ExchangeResumePage>();
            Assert.Contains(Money(12300m), Screen.Texts(resume));
            // The test waits for the countdown text before sending, so the send happens while the
            // confirmation window is open.
            Screen.Until(() => Screen.Texts(resume).Contains("segundos para confirmar"), "the countdown");
            Screen.Tap(resume, "Enviar");
            Screen.Until(() => Screen.Texts(resume).Contains("ORDEN ACEPTADA"), "the accepted purchase");
            // The pattern fixes dot thousands and comma decimals, so the accepted line is matched
            // literally rather than through Money.
            Assert.Matches(@"COMPRA U\$S 10,00 a \$ 1\.230,00", Screen.Texts(resume));
            Screen.Tap(resume, "Volver");
            Screen.WaitFor<ExchangePage>();
        }

        [Fact]
        public void A_zero_amount_is_refused_and_the_countdown_end_disables_sending()
        {
            var page = OpenExchange();
            Screen.Tap(page, "Vender");
            Screen.All<Button>(page).Last(b => b.Text == "Vender").SendClicked();
            // This is asserted at once, without Screen.Until, because the page produces this
            // message itself.
            Assert.Contains("Debe ingresar una cantidad o un importe.", Screen.Texts(page));

            // An exchangeTimer of 1 shortens the confirmation countdown so its end comes quickly.
            // It is set before the resume page is opened.
            SysVar.Vars["client"]["exchangeTimer"] = 1;
            Screen.Fill(page, "Importe en Pesos", "1180");
            Screen.All<Button>(page).Last(b => b.Text == "Vender").SendClicked();
            var resume = Screen.WaitFor<ExchangeResumePage>();
            Screen.Until(() => Screen.Texts(resume).Contains("El tiempo para confirmar terminó"), "the end of the countdown");
            // Once the countdown has ended, sending is no longer possible from the resume page.
            Assert.False(Screen.Button(resume, "Enviar").IsEnabled);
        }

        [Fact]
        public void Failed_exchange_calls_show_their_error()
        {
            LoginTests.LogIn("mgomez", "clave456", "27333444");
            var dollarPrice = SysVar.GetUrl("DollarPrice");
            SysVar.Vars["urls"]["DollarPrice"] = OrdersTests.Dead;
            Screen.Menu("Compra/Venta Dólares");
            var failed = Screen.WaitFor<ExchangePage>();
            // The test waits for IsBusy to clear as well as for the error, so the next steps do
            // not start while the failed quote call is still finishing.
            Screen.Until(() => Screen.Texts(failed).Contains(OrdersTests.QueryError) && !failed.IsBusy, "the failed quote");

            SysVar.Vars["urls"]["DollarPrice"] = dollarPrice;
            var page = OpenExchange();
            var dollarOrder = SysVar.GetUrl("DollarOrder");
            SysVar.Vars["urls"]["DollarOrder"] = OrdersTests.Dead;
            Screen.Tap(page, "Comprar");
            Screen.Fill(page, "Importe en Pesos", "12300");
            var send = Screen.All<Button>(page).Last(b => b.Text == "Comprar");
            send.SendClicked();
            // The send button turning enabled again shows the page released it after the failed
            // verification, so the same button is clicked again below.
            Screen.Until(() => Screen.Texts(page).Contains(OrdersTests.QueryError) && send.IsEnabled, "the failed verification");

            SysVar.Vars["urls"]["DollarOrder"] = dollarOrder;
            send.SendClicked();
            var resume = Screen.WaitFor<ExchangeResumePage>();
            // The dead URL is set only after the resume page is open. Verification therefore
            // succeeds and only the final send fails.
            SysVar.Vars["urls"]["DollarOrder"] = OrdersTests.Dead;
            Screen.Tap(resume, "Enviar");
            Screen.Until(() => Screen.Texts(resume).Contains(OrdersTests.QueryError), "the failed order");
        }

        static AccountMovementsPage OpenWithdrawals(string user, string password, string dni)
        {
            LoginTests.LogIn(user, password, dni);
            Screen.Menu("Retiro de Fondos");
            var page = Screen.WaitFor<AccountMovementsPage>();
            // Enviar becoming enabled is taken as the sign that the bank accounts have loaded.
            Screen.Until(() => Screen.Button(page, "Enviar").IsEnabled, "the bank accounts");
            return page;
        }

        [Fact]
        public void A_withdrawal_to_a_bank_account_is_confirmed_and_sent()
        {
            var page = OpenWithdrawals("mgomez", "clave456", "27333444");
            Screen.Tap(page, "Enviar");
            // With no amount entered, the page's own check rejects the request and the message is
            // present at once.
            Assert.Contains("Debe cargar un monto superior a $0.", Screen.Texts(page));

            Screen.Tap(page, "Pesos");
            var picker = Screen.All<Picker>(page).Single();
            // The user's only peso account is listed as one string: the bank name followed by its
            // account number.
            Assert.Equal(new[] { "BBVA 0170000000000000000033" }, picker.ItemsSource.Cast<string>());
            Screen.Fill(page, "Monto", "1000");
            Screen.Tap(page, "Enviar");
            Assert.Contains("Debe seleccionar una cuenta bancaria.", Screen.Texts(page));

            picker.SelectedIndex = 0;
            Screen.Tap(page, "Enviar");
            var resume = Screen.WaitFor<AccountMovementsResumePage>();
            // Screen.Texts joins the page's texts with " | ", so the resume reads as label and
            // value pairs in order. The amount is written literally here, not through Money.
            Assert.StartsWith("Moneda: | Pesos | Monto: | 1,000.00 | Cuenta Bancaria: | BBVA", Screen.Texts(resume));
            Screen.Tap(resume, "Enviar");
            Screen.Until(() => Screen.Texts(resume).Contains("a BBVA registrado"), "the registered withdrawal");
        }

        [Fact]
        public void A_bank_account_is_added_after_the_page_checks_it()
        {
            var page = OpenWithdrawals("jperez", "clave123", "20111222");
            Screen.Tap(page, "Agregar Cuenta Bancaria");
            var add = Screen.WaitFor<AddBankAccountPage>();
            Screen.Fill(add, "CBU", "2850000000000000000044");
            Screen.Fill(add, "Nombre del Titular", "María Gómez");
            // Seven digits are refused because a CUIT needs eleven; the next value has eleven.
            Screen.Fill(add, "CUIT", "2733344");
            Screen.Tap(add, "Aceptar");
            Assert.Contains("El CUIT debe tener 11 dígitos.", Screen.Texts(add));

            Screen.Fill(add, "CUIT", "27273334449");
            Screen.Tap(add, "Aceptar");
            page = Screen.WaitFor<AccountMovementsPage>();
            Screen.Tap(page, "Pesos");
            // After the add page closes and pesos is chosen again, the picker comes to include the
            // new account, named by its bank and number.
            Screen.Until(() => Screen.All<Picker>(page).Single().ItemsSource.Cast<string>().Contains("Banco Macro 2850000000000000000044"), "the new bank account");
        }

        [Fact]
        public void The_fund_subscription_lists_its_funds_and_checks_its_amount()
        {
            LoginTests.LogIn();
            // The page is built straight from a model holding two funds, so its picker and
            // bindings are checked without a fund call. LogIn still runs first to boot the app.
            var model = new FundOrderModel { Symbol = "$", Funds = { new Fund { Name = "Belroza Ahorro Pesos" }, new Fund { Name = "Belroza Renta Fija" } } };
            var page = new FundSuscriptionOrderPage(model);
            var picker = Screen.All<Picker>(page).Single();
            Assert.Equal(new[] { "Belroza Ahorro Pesos", "Belroza Renta Fija" }, picker.ItemsSource.Cast<string>());
            picker.SelectedIndex = 1;
            // Choosing index 1 writes the index as text into model.Symbol, replacing the "$" it
            // started with.
            Assert.Equal("1", model.Symbol);
            Screen.Tap(page, "Enviar");
            Assert.Contains("Debe ingresar una cantidad o un importe.", Screen.Texts(page));

            Screen.Fill(page, "Monto", "5000");
            Screen.Tap(page, "Enviar");
            // With 5000 entered, the amount check passes and no "Debe ingresar" message remains.
            Assert.DoesNotContain("Debe ingresar", Screen.Texts(page));
            Screen.Tap(page, "Limpiar");
            Assert.Equal(-1, picker.SelectedIndex);
            // Limpiar clears both the picker selection, back to -1, and the model's amount.
            Assert.Equal(0m, model.Amount);
        }
    }
}
