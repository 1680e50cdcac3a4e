/*
 * Checks the prices screens against live quotes. It covers the leaders panel, a quote pushed
 * through StandInServer.Post reaching the page, panel switching, and a row's detail with its order
 * book, favourites star, chart and buy button. It also checks row formatting and the favourites
 * panel. OpenPrices returns only once the panel holds five stocks, each with a price, so every
 * test starts from loaded quotes. Rows are obtained by building a PricesTableCustomCell with a
 * stock as its BindingContext and tapping its view, rather than by locating a row in the list.
 */
using System.Linq;
using Belroza.Mobile.UI.Connectivity;
using Belroza.Mobile.UI.Forms.Orders;
using Belroza.Mobile.UI.Forms.Prices;
using Belroza.Mobile.UI.Forms.Prices.Menu;
using Xamarin.Forms;
using Xunit;

namespace Belroza.Tests.Ui
{
    public class PricesTests
    {
        static PricesPage OpenPrices()
        {
            LoginTests.LogIn();
            Screen.Menu("Precios");
            var prices = Screen.WaitFor<PricesPage>();
            // Prices above zero show that quotes have reached every row, not just that the tickers
            // are listed.
            Screen.Until(() => prices.Stocks.Count == 5 && prices.Stocks.All(s => s.Price > 0), "the leaders panel");
            return prices;
        }

        [Fact]
        public void Prices_show_the_panel_live_from_the_hub_and_the_selector_switches_panels()
        {
            var prices = OpenPrices();
            Assert.Equal(new[] { "ALUA", "BMA", "GGAL", "PAMP", "YPFD" }, prices.Stocks.Select(s => s.Ticker).OrderBy(t => t));

            // Posting to admin/cotizacion sets a new last for ALUA; waiting on the page's model
            // shows the change reached the app.
            StandInServer.Post("admin/cotizacion", ("ticker", "ALUA"), ("last", "1111.5"));
            Screen.Until(() => prices.Stocks.Single(s => s.Ticker == "ALUA").Price == 1111.5m, "the pushed quote");
            Assert.Equal(11.15m, prices.Stocks.Single(s => s.Ticker == "ALUA").Variation);

            // The first tappable StackLayout on the page opens the panel selector.
            Screen.TapView(Screen.All<StackLayout>(prices).First(s => s.GestureRecognizers.Any()));
            var selector = Screen.WaitFor<PanelSelectorPage>();
            Assert.Contains("Panel General", Screen.Texts(selector));
            Assert.Contains("48 hs", Screen.Texts(selector));
            // The selector entry is matched on its exact text, so the Panel General row is the one
            // tapped.
            Screen.TapView(Screen.All<StackLayout>(selector).First(s => s.GestureRecognizers.Any() && Screen.Texts(s) == "Panel General"));
            Screen.WaitFor<PricesPage>();
            Screen.Until(() => prices.Stocks.Select(s => s.Ticker).OrderBy(t => t).SequenceEqual(new[] { "AL30", "AL30D", "CRES", "MIRG", "TECO2" }), "the general panel");
        }

        [Fact]
        public void A_row_opens_the_detail_with_its_book_whose_buttons_open_orders_chart_and_favourites()
        {
            var prices = OpenPrices();
            // A cell built on the GGAL model gives the same view a list row would, and tapping it
            // opens that stock's detail.
            var row = new PricesTableCustomCell { BindingContext = prices.Stocks.Single(s => s.Ticker == "GGAL") };
            Screen.TapView((View)row.View);
            var detail = Screen.WaitFor<PriceDetailPage>();
            Screen.Until(() => detail.Content != null, "the detail");
            var model = prices.Stocks.Single(s => s.Ticker == "GGAL");
            // The book holds five price levels on each side.
            Assert.Equal(5, model.BuyOfferBook.Count);
            Assert.Equal(5, model.SellOfferBook.Count);
            Assert.Contains("Ultima actualización", Screen.Texts(detail));

            // The star adds GGAL to the favourites (jperez has GGAL and PAMP; remove then add back).
            var star = Screen.All<Image>(detail).Single(i => i.GestureRecognizers.Any());
            star.GestureRecognizers.OfType<TapGestureRecognizer>().Single().Command.Execute(null);
            Screen.Until(() => ((FileImageSource)star.Source).File == "estrella_vacia.png", "GGAL removed from the favourites");
            // After the first tap, GGAL is gone from StockPrices.Portfolio and the star shows
            // empty. The second tap restores both, leaving the user's favourites as they were.
            Assert.DoesNotContain(StockPrices.Portfolio, h => h.Ticker == "GGAL");
            star.GestureRecognizers.OfType<TapGestureRecognizer>().Single().Command.Execute(null);
            Screen.Until(() => ((FileImageSource)star.Source).File == "estrella_llena.png", "GGAL back in the favourites");

            Screen.Tap(detail, "Gráfico");
            var chart = Screen.WaitFor<PriceChartPage>();
            var source = ((UrlWebViewSource)Screen.All<WebView>(chart).Single().Source).Url;
            // The chart URL carries the user's DNI, the ticker and the current App.Token.
            Assert.Contains("dni=20111222&ticker=GGAL&token=" + Belroza.Mobile.UI.App.Token, source);
            chart.Navigation.PopModalAsync();

            Screen.WaitFor<PriceDetailPage>();
            Screen.Tap(detail, "Comprar");
            var orders = Screen.WaitFor<OrdersPage>();
            Assert.Equal("GGAL", orders.Model.Order.Ticker);
            Assert.Equal("GGAL", Screen.All<Entry>(orders).First(e => e.Placeholder == "Especie").Text);
            // Buying from the detail opens the order with the stock's SellPrice as its price and
            // Buy set.
            Assert.Equal(model.SellPrice, orders.Model.Order.Price);
            Assert.True(orders.Model.Order.Buy);
        }

        [Fact]
        public void The_rows_are_formatted_and_the_details_depth_follows_the_quotes()
        {
            var prices = OpenPrices();
            var model = prices.Stocks.Single(s => s.Ticker == "ALUA");
            var row = new PricesTableCustomCell { BindingContext = model };
            // A row begins with the ticker, then the last price with thousands separators and two
            // decimals, then the variation with two decimals and a percent sign.
            Assert.StartsWith($"ALUA | {model.Price:#,##0.00} | {model.Variation:0.00}%", Screen.Texts((Layout)row.View));
            Screen.TapView((View)row.View);
            var detail = Screen.WaitFor<PriceDetailPage>();
            Screen.Until(() => detail.Content != null, "the detail");
            StandInServer.Post("admin/cotizacion", ("ticker", "ALUA"), ("last", "1200"));
            // Pushing a last of 1200 changes the detail's depth rows; the test waits for one that
            // reads 90 and 1201.20.
            Screen.Until(() => Screen.Texts(detail).Contains("90 | 1201.20"), "the moved depth");
        }

        [Fact]
        public void Favourites_panel_shows_the_users_portfolio()
        {
            var prices = OpenPrices();
            // The favourites panel is chosen through its menu item, found by its "portfolio"
            // value, instead of through the selector page.
            prices.ChangePanel(Belroza.Mobile.Services.Menu.MenuService.PricesMenuItems.Single(p => p.Value == "portfolio"));
            Screen.Until(() => prices.Stocks.Select(s => s.Ticker).OrderBy(t => t).SequenceEqual(new[] { "GGAL", "PAMP" }), "the favourites");
        }
    }
}
