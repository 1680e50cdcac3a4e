/*
 * Exercises the order form: entering ticker, quantity or amount and price, choosing a side,
 * verifying on the server to reach OrderResumePage, and sending. A sent order is followed into the
 * order status and cancelled there. The tests also cover the form's own checks, server refusals,
 * failed calls, the ticker search and demo mode. The send button's text follows the chosen side
 * ("Enviar" until one is picked), which is why Send finds it by text. Dead and QueryError are
 * shared with the other test classes: they point a URL at Dead and wait for QueryError to appear.
 */
using System.Collections.Generic;
using System.Linq;
using Belroza.Mobile.Services.Settings;
using Belroza.Mobile.UI.Forms.Orders;
using Belroza.Mobile.UI.Forms.Queries;
using Xamarin.Forms;
using Xunit;

namespace Belroza.Tests.Ui
{
    public class OrdersTests
    {
        /// <summary>
        /// A local URL that tests put into SysVar.Vars so that the matching calls fail.
        /// </summary>
        public const string Dead = "http://127.0.0.1:9/";
        /// <summary>
        /// The message the app shows when a call fails; tests wait for it after pointing a URL at
        /// Dead.
        /// </summary>
        public const string QueryError = "No se pudo obtener la información. Intente nuevamente.";

        static OrdersPage OpenOrders(string user = "jperez", string password = "clave123", string dni = "20111222")
        {
            LoginTests.LogIn(user, password, dni);
            Screen.Menu("Ordenes");
            return Screen.WaitFor<OrdersPage>();
        }

        static void Fill(OrdersPage page, string ticker, string quantity, string price)
        {
            Screen.Fill(page, "Especie", ticker);
            Screen.Fill(page, "Cantidad", quantity);
            Screen.Fill(page, "Precio", price);
        }

        /// <summary>
        /// Last is used because a side button and the send button can share a text, and the send
        /// button is the last of them.
        /// </summary>
        static void Send(OrdersPage page, string operation) => Screen.All<Button>(page).Last(b => b.Text == operation).SendClicked();

        [Fact]
        public void An_order_is_verified_priced_sent_and_then_shows_in_the_order_status_where_it_is_cancelled()
        {
            var page = OpenOrders();
            // An option ticker is entered first, and Fill then replaces it with a lowercase stock
            // ticker, which the resume later shows as GGAL.
            Screen.Fill(page, "Especie", "GFGC6000JU");
            Fill(page, "ggal", "10", "6100");
            // A stock ticker put on "Opciones" moves picker and model, once, to one stock term.
            var termChanges = 0;
            // Counting changes catches a loop in which picker and model keep resetting each other.
            // Ten changes fail the test instead of letting it spin.
            page.termDropDown.SelectedIndexChanged += (s, e) => Assert.True(++termChanges < 10, "the term picker keeps changing");
            page.termDropDown.SelectedIndex = 1;
            // Index 3 is the stock term, which the resume shows as "48 HS".
            Assert.Equal(3, page.termDropDown.SelectedIndex);
            Assert.Equal(3, page.Model.Order.TermIndex);
            // The side is chosen only after the live quote for the typed ticker has arrived.
            Screen.Until(() => page.StockPrice.Price > 0, "the live quote of the typed ticker");
            Screen.Tap(page, "Comprar");
            Send(page, "Comprar");
            var resume = Screen.WaitFor<OrderResumePage>();
            // 10 shares at 6100 give an Import of 61000.
            Assert.Equal(61000m, page.Model.Order.Import);
            Assert.Contains("Plazo | 48 HS", Screen.Texts(resume));
            // The resume formats this amount with SysVar.DecimalFormat, not with the "#,##0.00"
            // used elsewhere in the tests.
            Assert.Contains(61000m.ToString(Belroza.Mobile.Services.Settings.SysVar.DecimalFormat), Screen.Texts(resume));

            Screen.Tap(resume, "Enviar");
            Screen.Until(() => Screen.Texts(resume).Contains("ORDEN ACEPTADA"), "the accepted order");
            Assert.Matches(@"Nro\. \d+: COMPRA 10 GGAL", Screen.Texts(resume));

            // The resume was pushed modally, so it is popped before the menu is used again.
            resume.Navigation.PopModalAsync();
            Screen.Menu("Estado de Ordenes");
            var status = Screen.WaitFor<OrderStatus>();
            Screen.Until(() => Screen.Texts(status).Contains("GGAL"), "the order in the status");
            // The status row is found through the tappable view whose whole text is COMPRA, the
            // side of the order just sent.
            Screen.TapView(Screen.All<View>(status).First(v => v.GestureRecognizers.Any() && Screen.Texts(v) == "COMPRA"));
            var details = Screen.WaitFor<OrderStatusDetails>();
            Screen.Tap(details, "Anular Orden");
            status = Screen.WaitFor<OrderStatus>();
            Screen.Until(() => Screen.Texts(status).Contains("Anulada"), "the cancelled order");
        }

        [Fact]
        public void The_form_checks_its_fields_and_the_server_refuses_what_it_cannot_take()
        {
            var page = OpenOrders();
            // Sending an empty form shows all three field messages at once, without a wait.
            Send(page, "Enviar");
            Assert.Contains("Debe ingresar una especie.", Screen.Texts(page));
            Assert.Contains("Debe ingresar una cantidad o un importe.", Screen.Texts(page));
            Assert.Contains("Debe ingresar un precio.", Screen.Texts(page));

            Fill(page, "XXXX", "5", "10");
            Send(page, "Enviar");
            Screen.Until(() => Screen.Texts(page).Contains("La especie XXXX no existe."), "the unknown ticker");

            Fill(page, "MIRG", "5", "21000");
            Screen.Tap(page, "Vender");
            Send(page, "Vender");
            // The server refuses selling MIRG because the user does not hold it.
            Screen.Until(() => Screen.Texts(page).Contains("No tiene tenencia suficiente de MIRG"), "the sale without holding");

            SysVar.Vars["urls"]["EnviarOrden"] = Dead;
            Send(page, "Vender");
            // The Vender button being enabled again shows that the failed verification released
            // it.
            Screen.Until(() => Screen.Texts(page).Contains(QueryError) && Screen.All<Button>(page).Last(b => b.Text == "Vender").IsEnabled, "the failed verification");
        }

        [Fact]
        public void An_amount_alone_is_turned_into_a_quantity_by_the_server()
        {
            var page = OpenOrders("mgomez", "clave456", "27333444");
            Screen.Fill(page, "Especie", "ALUA");
            Screen.Fill(page, "Importe", "5000");
            Screen.Fill(page, "Precio", "1000.");
            // The entry keeps the trailing dot instead of reformatting the value while it is being
            // typed.
            Assert.Equal("1000.", Screen.All<Entry>(page).First(e => e.Placeholder == "Precio").Text);
            Screen.Tap(page, "Comprar");
            Send(page, "Comprar");
            var resume = Screen.WaitFor<OrderResumePage>();
            // An amount of 5000 at a price of 1000 becomes a quantity of 5, filled in by
            // verification.
            Assert.Equal(5m, page.Model.Order.Quantity);

            SysVar.Vars["urls"]["EnviarOrden"] = Dead;
            Screen.Tap(resume, "Enviar");
            Screen.Until(() => Screen.Texts(resume).Contains(QueryError), "the failed send");
        }

        [Fact]
        public void The_search_finds_tickers_on_the_server_and_fills_the_chosen_one()
        {
            var page = OpenOrders();
            Screen.Fill(page, "Especie", "galicia");
            Screen.Tap(page, "Buscar");
            var search = Screen.WaitFor<StockSearchPage>();
            var list = Screen.All<ListView>(search).Single();
            Screen.Until(() => list.ItemsSource != null, "the search results");
            // The results are plain strings of ticker and name. Tapping a row by its index sends
            // the ticker back into OrdersPage.
            var found = ((IEnumerable<string>)list.ItemsSource).ToList();
            Assert.Contains("GGAL - Grupo Financiero Galicia", found);
            list.NotifyRowTapped(found.IndexOf("GGAL - Grupo Financiero Galicia"), null);
            var filled = Screen.WaitFor<OrdersPage>();
            Assert.Equal("GGAL", Screen.All<Entry>(filled).First(e => e.Placeholder == "Especie").Text);
        }

        [Fact]
        public void In_demo_mode_the_resume_page_shows_the_demo_answer()
        {
            // Demo mode needs no login: after boot, the demo button opens its own brief.
            Screen.Boot(StandInServer.SettingsUrl);
            Screen.Tap(Screen.WaitFor<Belroza.Mobile.UI.Forms.User.LoginPage>(), "Ver Demo");
            Screen.WaitFor<Belroza.Mobile.UI.Forms.Queries.AccountBrief.AccountBrief>();
            Screen.Menu("Ordenes");
            var page = Screen.WaitFor<OrdersPage>();
            Fill(page, "GGAL", "1", "6000");
            Send(page, "Enviar");
            var resume = Screen.WaitFor<OrderResumePage>();
            Screen.Tap(resume, "Enviar");
            Screen.Until(() => Screen.Texts(resume).Contains("Orden de demostración recibida"), "the demo answer");
        }
    }
}
