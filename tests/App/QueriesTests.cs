/*
 * Walks the account queries after login: the brief with its totals and the screens it opens,
 * switching accounts, the peso statement over a chosen range, the results screens, the funds entry
 * points, and a server error shown in place of data. Tappable finds, among views that carry
 * gesture recognizers, the last one whose texts contain a given string, and Screen.TapView taps
 * it. Pages are reached through Screen.Menu, App.SetPage or App.SetAccountBrief. Each page's data
 * is awaited with Screen.Until before its text is checked. Expected amounts are written as
 * quantity times price, so the arithmetic behind each total stays visible.
 */
using System.Collections.Generic;
using System.Linq;
using Belroza.Mobile.UI;
using Belroza.Mobile.UI.Connectivity;
using Belroza.Mobile.UI.Forms.Orders;
using Belroza.Mobile.UI.Forms.Queries.AccountBrief;
using Belroza.Mobile.UI.Forms.Queries.AccountStatement;
using Belroza.Mobile.UI.Forms.Queries.Results;
using Belroza.Mobile.UI.Forms.User.StockAccount;
using Belroza.Mobile.UI.Models.Queries;
using Belroza.Mobile.UI.Models.Queries.Results;
using Belroza.Mobile.UI.Models.User;
using Xamarin.Forms;
using Xunit;

namespace Belroza.Tests.Ui
{
    public class QueriesTests
    {
        static string Money(decimal value) => value.ToString("#,##0.00");
        /// <summary>
        /// The match taken is the last one in the order Screen.All yields the views.
        /// </summary>
        static View Tappable(Element page, string text) => Screen.All<View>(page).Last(v => v.GestureRecognizers.Any() && Screen.Texts(v).Contains(text));

        [Fact]
        public void The_brief_shows_totals_and_holdings_and_opens_their_details_and_statements()
        {
            var brief = LoginTests.LogIn();
            var texts = Screen.Texts(brief);
            Assert.Contains("Acciones", texts);
            // The shares total is 300 × 6120 + 40 × 41500 = 1,836,000 + 1,660,000 = 3,496,000.
            Assert.Contains(Money(300 * 6120m + 40 * 41500m), texts);
            Assert.Contains(Money(3225.5m), texts);
            Assert.Contains(Money(20708990m), texts);

            Screen.TapView(Tappable(brief, "Acciones"));
            var detail = Screen.WaitFor<AccountBriefDetail>();
            Assert.Contains("GGAL", Screen.Texts(detail));
            // Tapping a holding in the detail opens OrdersPage with that ticker.
            Screen.TapView(Screen.All<View>(detail).First(v => v.GestureRecognizers.Any() && Screen.Texts(v).Contains("GGAL")));
            var order = Screen.WaitFor<OrdersPage>();
            Assert.Equal("GGAL", order.Model.Order.Ticker);

            // The brief is shown again, and its content is awaited before it is tapped.
            App.SetAccountBrief();
            brief = Screen.WaitFor<AccountBrief>();
            Screen.Until(() => Screen.Texts(brief).Contains("Saldo en Dólares"), "the brief again");
            Screen.TapView(Tappable(brief, "Saldo en Dólares"));
            var dollars = Screen.WaitFor<AccountStatement>();
            Screen.Until(() => Screen.Texts(dollars).Contains("DOLARES"), "the dollar statement");
        }

        [Fact]
        public void The_account_switch_changes_the_queries_and_the_menu_number()
        {
            LoginTests.LogIn();
            Screen.Menu("Seleccionar Cuenta Comitente");
            var change = Screen.WaitFor<StockAccountChangePage>();
            var list = Screen.All<ListView>(change).Single();
            var accounts = ((IEnumerable<StockAccountChangeModel>)list.ItemsSource).ToList();
            var second = accounts.FindIndex(a => a.Number == 1002);
            // Both SelectedItem and the row tap are raised, as a real tap on the list would do.
            list.SelectedItem = accounts[second];
            list.NotifyRowTapped(second, null);
            var brief = Screen.WaitFor<AccountBrief>();
            // The 535000 balance belongs to account 1002's brief, which shows the switch took
            // effect.
            Screen.Until(() => Screen.Texts(brief).Contains(Money(535000m)), "the second account's brief");
            Assert.Equal(1002, App.AppInfo.AccountNumber);
            // The menu's account label also shows the new number.
            Assert.Equal("1002", ((Belroza.Mobile.UI.Forms.Main.Menu.MainMenuPage)((MasterDetailPage)Application.Current.MainPage).Master).StockAccountNumberLabel.Text);
        }

        [Fact]
        public void The_peso_statement_lists_the_range_with_running_balance_requeries_and_opens_a_movement()
        {
            LoginTests.LogIn();
            Screen.Menu("Cuenta Corriente");
            var statement = Screen.WaitFor<AccountStatement>();
            Screen.Until(() => Screen.Texts(statement).Contains("Saldo al"), "the statement");
            var pickers = Screen.All<DatePicker>(statement).ToList();
            // The first picker is the start of the range and the second the end; Buscar then runs
            // the query again for that range.
            pickers[0].Date = new System.DateTime(2026, 7, 1);
            pickers[1].Date = new System.DateTime(2026, 8, 31);
            Screen.Tap(statement, "Buscar");
            Screen.Until(() => Screen.Texts(statement).Contains("Saldo al 31/08/2026"), "the requery");
            var texts = Screen.Texts(statement);
            // Statement balances are written with a dollar sign and no decimals. A movement dated
            // after the range must not appear.
            Assert.Contains("$" + 11300000m.ToString("#,##0"), texts);
            Assert.Contains("$" + 8180000m.ToString("#,##0"), texts);
            Assert.DoesNotContain("11/09/2026", texts);

            Screen.TapView(Screen.All<View>(statement).First(v => v.GestureRecognizers.Any() && Screen.Texts(v) == "11/07/2026"));
            var movement = Screen.WaitFor<AccountStatementDetail>();
            Assert.Contains("GGAL", Screen.Texts(movement));
            Assert.Contains("Fecha Liquidacion", Screen.Texts(movement));
            // The content is kept before leaving, so the test can tell the page was rebuilt on
            // return and still used the chosen range.
            var shown = statement.Content;
            Screen.Tap(movement, "Volver");
            Screen.Until(() => statement.Content != shown && Screen.Texts(statement).Contains("Saldo al 31/08/2026"), "the same range after back");
        }

        [Fact]
        public void Results_open_the_days_result_the_result_at_purchase_price_and_the_investment_analysis()
        {
            LoginTests.LogIn();
            Screen.Menu("Resultados");
            var results = Screen.WaitFor<ResultsBrief>();
            Screen.TapView(Screen.All<View>(results).First(v => v.GestureRecognizers.Any()));
            var day = Screen.WaitFor<DiaryResult>();
            Screen.Until(() => Screen.Texts(day).Contains("YPFD"), "the day's result");
            // 36000 − 20000 + 50000 + 15 × 1180 = 66000 + 17700 = 83700.
            Assert.Contains(Money(36000m - 20000m + 50000m + 15m * 1180m), Screen.Texts(day));

            App.SetPage("StockResult");
            var list = Screen.All<ListView>(Screen.WaitFor<StockResult>()).Single();
            // The test waits for four holdings rows before the total is read.
            Screen.Until(() => list.TemplatedItems.Count == 4, "the holdings at purchase price");
            // In pesos: AL30D's result of 305 U$S at the dollar buy rate.
            Screen.Until(() => StockPrices.Totals.StockDayTotalVariationAmount == 276000m + 100000m + 850000m + 305m * 1180m, "the total in pesos");
            var ggal = list.ItemsSource.Cast<DiaryResultModel>().Single(s => s.Ticker == "GGAL");
            Assert.Equal(5200m, ggal.BuyPrice);
            // Selecting a holding opens OrdersPage for that ticker.
            list.SelectedItem = ggal;
            Assert.Equal("GGAL", Screen.WaitFor<OrdersPage>().Model.Order.Ticker);

            App.SetPage("InvestmentAnalysis");
            var analysis = Screen.WaitFor<InvestmentAnalysis>();
            Screen.Until(() => Screen.Texts(analysis).Contains("Valor final"), "the analysis");
            Screen.TapView(Tappable(analysis, "Ingresos"));
            var line = Screen.WaitFor<InvestmentAnalisisDetail>();
            Assert.Contains("15/11/26", Screen.Texts(line));
            // A detail built from a line that has a name but no amount still shows the name.
            var noAmount = new InvestmentAnalisisDetail(new ResultsDetailModel { Details = new List<InvestmentTotals> { new InvestmentTotals { Name = "Ingresos" } } });
            Assert.Contains("Ingresos", Screen.Texts(noAmount));
        }

        [Fact]
        public void Funds_open_their_two_screens()
        {
            LoginTests.LogIn();
            Screen.Menu("Fondos");
            var funds = Screen.WaitFor<Belroza.Mobile.UI.Forms.Funds.FundsBrief>();
            // The subscription entry on FundsBrief leads to a DiaryResult page, and the redemption
            // entry below leads to StockResult.
            Screen.TapView(Tappable(funds, "Solicitud de Suscripción"));
            Screen.WaitFor<DiaryResult>();
            Screen.Menu("Fondos");
            Screen.TapView(Tappable(Screen.WaitFor<Belroza.Mobile.UI.Forms.Funds.FundsBrief>(), "Solicitud de Rescate"));
            Screen.WaitFor<StockResult>();
        }

        [Fact]
        public void A_server_error_shows_its_text_instead_of_data()
        {
            LoginTests.LogIn();
            // Account 2001 is not one of this user's accounts, so the statement shows the server's
            // error text instead of data.
            App.AppInfo.AccountNumber = 2001;
            Screen.Menu("Cuenta Corriente");
            var statement = Screen.WaitFor<AccountStatement>();
            Screen.Until(() => Screen.Texts(statement).Contains("La cuenta comitente no pertenece al usuario."), "the server's error");
        }
    }
}
