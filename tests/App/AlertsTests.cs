/*
 * Drives the price-alert screens end to end through Screen against the server that StandInServer
 * provides. OpenNewAlert logs in, opens the alert list and then its new-alert form, and hands back
 * both pages so a test can check the list before and after. The first test walks through the
 * form's own checks, creates an alert, finds it listed with its formatted prices and limit date,
 * and then deletes it. The deletion runs twice: once with the StopLoss URL pointed at
 * OrdersTests.Dead to see the failure alert, and once for real. The second test covers a refusal
 * by the server and a failed call made from the form.
 */
using System.Linq;
using Belroza.Mobile.Services.Settings;
using Belroza.Mobile.UI.Forms.Prices;
using Xamarin.Forms;
using Xunit;

namespace Belroza.Tests.Ui
{
    public class AlertsTests
    {
        static StopLossPage OpenNewAlert(out StopLossQueryPage list)
        {
            LoginTests.LogIn("mgomez", "clave456", "27333444");
            Screen.Menu("Alertas de Precios");
            var page = Screen.WaitFor<StopLossQueryPage>();
            // Waits until the "Nueva Alerta" button exists, so the tap below has a button to find.
            Screen.Until(() => Screen.All<Button>(page).Any(b => b.Text == "Nueva Alerta"), "the alert list");
            list = page;
            Screen.Tap(page, "Nueva Alerta");
            return Screen.WaitFor<StopLossPage>();
        }

        [Fact]
        public void An_alert_is_created_listed_and_deleted_on_the_server()
        {
            var form = OpenNewAlert(out var list);
            // The alert must be absent at the start; otherwise the later check for MIRG in the
            // list would pass even if creation had failed.
            Assert.DoesNotContain("MIRG", Screen.Texts(list));
            var entries = Screen.All<Entry>(form).ToList();
            entries[0].Text = "MIRG";
            Screen.Tap(form, "Enviar");
            Screen.Until(() => Screen.Texts(form).Contains("Debe digitar un precio de alza o uno de baja"), "the missing price message");

            entries[1].Text = "25 mil";
            Screen.Tap(form, "Enviar");
            Screen.Until(() => Screen.Texts(form).Contains("Debe digitar un precio válido"), "the unreadable price message");

            entries[1].Text = "25000";
            // The second entry takes the higher price and the third the lower one. The list check
            // for 18000.5 below shows that the comma in 18000,5 is read as a decimal separator.
            entries[2].Text = "18000,5";
            var limit = System.DateTime.Today.AddDays(10);
            Screen.All<DatePicker>(form).Single().Date = limit;
            Screen.Tap(form, "Enviar");
            Screen.Until(() => Screen.Texts(form).Contains("Alerta creada con exito"), "the created alert");

            form.Navigation.PopAsync();
            list = Screen.WaitFor<StopLossQueryPage>();
            Screen.Until(() => Screen.Texts(list).Contains("MIRG"), "the alert in the list");
            Assert.Contains(25000m.ToString("#,##0.00"), Screen.Texts(list));
            Assert.Contains(18000.5m.ToString("#,##0.00"), Screen.Texts(list));
            Assert.Contains(limit.ToString("dd/MM/yyyy"), Screen.Texts(list));

            var stopLoss = SysVar.GetUrl("StopLoss");
            // The saved StopLoss URL is swapped for OrdersTests.Dead so the first delete fails,
            // and it is put back before the second tap.
            SysVar.Vars["urls"]["StopLoss"] = OrdersTests.Dead;
            Screen.Tap(list, "Eliminar");
            // The test waits for both the error alert and IsBusy going false, so the next tap is
            // not made while the failed call is still finishing.
            Screen.Until(() => Screen.Phone.Alerts.Contains("Error: " + OrdersTests.QueryError) && !list.IsBusy, "the failed cancel");

            SysVar.Vars["urls"]["StopLoss"] = stopLoss;
            Screen.Tap(list, "Eliminar");
            Screen.Until(() => !Screen.Texts(list).Contains("MIRG"), "the alert gone");
        }

        [Fact]
        public void The_server_refuses_an_alert_price_on_the_wrong_side_of_the_last_price()
        {
            var form = OpenNewAlert(out _);
            var entries = Screen.All<Entry>(form).ToList();
            entries[0].Text = "MIRG";
            entries[1].Text = "100";
            Screen.Tap(form, "Enviar");
            // A rise price of 100 sits on the wrong side of the last price, so this message comes
            // from the server rather than the form's own checks.
            Screen.Until(() => Screen.Texts(form).Contains("Los precios deben quedar por encima y por debajo del último"), "the server's refusal");

            SysVar.Vars["urls"]["StopLoss"] = OrdersTests.Dead;
            Screen.Tap(form, "Enviar");
            Screen.Until(() => Screen.Texts(form).Contains(OrdersTests.QueryError) && !form.IsBusy, "the failed call");
        }
    }
}
