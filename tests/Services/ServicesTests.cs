/*
 * Tests the services layer without any UI. Each test bootstraps the settings JSON below, with the
 * login URL optionally pointed at a LoopbackServer. It then checks order validation, login
 * parsing, menu building and settings lookups. The assembly attribute runs tests one at a time,
 * since the bootstrapped settings are static and shared by every test here and in the UI tests.
 */
using System;
using System.Linq;
using Belroza.Mobile.Services.Helpers;
using Belroza.Mobile.Services.Menu;
using Belroza.Mobile.Services.Messages;
using Belroza.Mobile.Services.Orders;
using Belroza.Mobile.Services.Security;
using Belroza.Mobile.Services.Settings;
using Belroza.Model.Orders;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Belroza.Tests.Services
{
    public class ServicesTests
    {
        /// <summary>
        /// The settings contain two bad entries on purpose: a price term that is a bare string and
        /// a menu item whose visible field is not a boolean. The menu test expects both to be
        /// skipped.
        /// </summary>
        const string Settings = @"{
            ""urls"": { ""login"": ""LOGIN"" },
            ""client"": { ""decimalStringFormat"": ""#,##0.00"", ""integerStringFormat"": ""#,##0"",
                ""availableOperationTerms"": [""Contado"", ""Opciones"", ""24 hs"", ""48 hs""],
                ""availablePanels"": [ {""key"": ""Lideres"", ""value"": ""merval""}, {""key"": ""Favoritos"", ""value"": ""portfolio""} ],
                ""availablePricesTerms"": [ {""key"": ""Contado"", ""value"": ""1"", ""isTerm"": true}, ""not an item"" ] },
            ""text"": { ""orderService"": { ""tickerEmpty"": ""Falta la especie"", ""noData"": ""Falta cantidad o importe"", ""noPrice"": ""Falta el precio"" } },
            ""menuItems"": [ {""title"": ""Posicion"", ""visible"": true, ""type"": ""AccountBrief""},
                             {""title"": ""Oculto"", ""visible"": ""maybe"", ""type"": ""X""},
                             {""title"": ""Salir"", ""visible"": false, ""type"": ""Salir""} ]
        }";

        /// <summary>
        /// The LOGIN placeholder in the settings is replaced by the given URL. By default the
        /// literal LOGIN stays as the login URL.
        /// </summary>
        static void Boot(string url = "LOGIN") => ApplicationSetup.Bootstrap(Settings.Replace("LOGIN", url));

        [Fact]
        public void ValidateOrder_collects_every_message_and_accepts_a_complete_order()
        {
            Boot();
            // An empty order collects all three messages, in the order of ticker, then amount,
            // then price.
            var empty = OrderService.ValidateOrder(new Order());
            Assert.False(empty.IsValid);
            Assert.Equal(new[] { "Falta la especie", "Falta cantidad o importe", "Falta el precio" }, empty.ErrorMessage);

            // An amount with a price is enough without a quantity, so either quantity or amount
            // satisfies the amount rule.
            var byAmount = OrderService.ValidateOrder(new Order { Ticker = "GGAL", Import = 1000, Price = 10 });
            Assert.True(byAmount.IsValid);
            Assert.Empty(byAmount.ErrorMessage);

            var noPrice = OrderService.ValidateOrder(new Order { Ticker = "GGAL", Quantity = 5 });
            Assert.Equal(new[] { "Falta el precio" }, noPrice.ErrorMessage);
        }

        [Fact]
        public void ValidateExchange_refuses_a_zero_amount()
        {
            Boot();
            // An exchange with only Operacion set has no amount and fails. A quantity of 100 on
            // its own passes.
            var zero = OrderService.ValidateExchange(new ExchangeOrder { Operacion = 2 });
            Assert.False(zero.IsValid);
            Assert.Equal(new[] { "Falta cantidad o importe" }, zero.ErrorMessage);
            Assert.True(OrderService.ValidateExchange(new ExchangeOrder { Quantity = 100 }).IsValid);
        }

        [Theory]
        [InlineData("GFGC1100JU", true)]
        [InlineData("GGAL", false)]
        [InlineData("gfgc1100ju", false)]
        [InlineData(null, false)]
        public void IsOption_recognises_option_tickers(string ticker, bool expected)
        {
            // The cases show that an upper-case option code passes, while a plain ticker, the same
            // code in lower case, or null gives false rather than an exception.
            Assert.Equal(expected, OrderService.IsOption(ticker));
        }

        [Fact]
        public void Login_returns_the_token_and_accounts_and_posts_the_credentials()
        {
            using var server = new LoopbackServer();
            // The reply depends on the posted pass field. secreta gets a successful login with one
            // account, and any other password gets an error.
            server.Respond = form => form["pass"] == "secreta"
                ? @"{""Success"":true,""result"":{""Token"":""t-1"",""Dni"":""20111222"",""Asociados"":[{""Denominacion"":""Perez"",""NroComitente"":1001,""Opera"":true}]}}"
                : @"{""Success"":false,""result"":null,""Error"":{""Descripcion"":""Clave incorrecta""}}";
            Boot(server.Url);

            var user = Security.Login("jperez", "secreta", "20111222");
            Assert.Equal("t-1", user.Token);
            Assert.Equal(1001, user.AvailableStockAccounts.Single().Number);
            // The credentials go out as the form fields usuario and id. The Token header is
            // present but empty before any login.
            Assert.Equal("jperez", server.LastForm["usuario"]);
            Assert.Equal("20111222", server.LastForm["id"]);
            Assert.Equal("", server.LastHeaders["Token"]);

            // A refused login still returns a user, with an empty Token, the server's error
            // description and no accounts.
            var rejected = Security.LoginAsync("jperez", "otra", "20111222").Result;
            Assert.Equal("", rejected.Token);
            Assert.Equal("Clave incorrecta", rejected.Error);
            Assert.Empty(rejected.AvailableStockAccounts);
        }

        [Fact]
        public void Login_without_accounts_makes_one_from_the_user_name()
        {
            // With an empty Asociados list, one account is made from the user name. "4455" gives
            // 4455, and "abc", which is not numeric, gives 0.
            using var server = new LoopbackServer { Respond = form => @"{""result"":{""Token"":""t-2"",""Asociados"":[]}}" };
            Boot(server.Url);
            Assert.Equal(4455, Security.Login("4455", "x", "").AvailableStockAccounts.Single().Number);
            Assert.Equal(0, Security.LoginAsync("abc", "x", "").Result.AvailableStockAccounts.Single().Number);
        }

        [Fact]
        public void Login_with_a_body_that_is_not_json_reports_it()
        {
            // When the body is not JSON, the Error text ends with " ||| " followed by the raw
            // body.
            using var server = new LoopbackServer { Respond = form => "<html>caido</html>" };
            Boot(server.Url);
            var user = Security.Login("1", "x", "");
            Assert.Equal("", user.Token);
            Assert.EndsWith(" ||| <html>caido</html>", user.Error);
        }

        [Fact]
        public void CreateMenu_reads_menu_items_then_panels_and_terms_skipping_bad_entries()
        {
            Boot();
            // The menu item with "maybe" as its visible value is skipped, while Salir stays with
            // Visible false. Price items list the panels first and then the terms, and the bare
            // string term is dropped.
            Assert.Equal(new[] { "AccountBrief", "Salir" }, MenuService.QueriesMenuItems.Select(m => m.TypeString));
            Assert.False(MenuService.QueriesMenuItems[1].Visible);
            Assert.Equal(new[] { "merval", "portfolio", "1" }, MenuService.PricesMenuItems.Select(m => m.Value));
            Assert.True(MenuService.PricesMenuItems[2].IsTerm);
        }

        [Fact]
        public void SysVar_lookups_follow_their_rules()
        {
            Boot();
            Assert.Equal("#,##0.00", SysVar.DecimalFormat);
            Assert.Equal("Falta el precio", SysVar.GetText("orderService", "noPrice"));
            // A missing text key, or a missing page, gives an empty string. A missing URL or
            // client key throws instead.
            Assert.Equal("", SysVar.GetText("orderService", "missing"));
            Assert.Equal("", SysVar.GetText("noSuchPage", "missing"));
            Assert.ThrowsAny<Exception>(() => SysVar.GetUrl("missing"));
            Assert.ThrowsAny<Exception>(() => SysVar.GetClient("missing"));
            Assert.Equal(4, SysVar.GetClientList("availableOperationTerms").Count);
            // GetTerm counts from one: 3 picks "24 hs", the third of the four terms. An index past
            // the end, such as 9, gives an empty string.
            Assert.Equal("24 hs", TermsHelper.GetTerm(3));
            Assert.Equal("", TermsHelper.GetTerm(9));
            Assert.Equal("loginPage", "LoginPage".ToCamelCase());
        }
    }
}
