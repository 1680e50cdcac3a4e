/*
 * Shows one ticker's live quote in a modal page: price, variation, update time, a buy/sell order
 * book, a grid of day figures, and buttons for buy and sell order forms and a chart. The
 * constructor stores the ticker, term and model, then starts CreateForm without awaiting it.
 * CreateForm awaits CreatePricesPanel, which registers SignalR handlers, joins the ticker's live
 * group outside demo mode and builds labels bound to StockPrice. Pushed Price messages reach
 * PricesService through UpdateStock. A star in the title bar posts portfolio add or remove
 * requests and, on success, joins or leaves that ticker's portfolio group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Belroza.Mobile.UI.Models.Prices;
using System.Threading.Tasks;
using Belroza.Mobile.UI.BaseHelpers;
using System.Net.Http;
using Belroza.Model.Enums;
using Belroza.Model.UI;
using System.Collections.ObjectModel;
using Belroza.Mobile.Services.Prices;
using Belroza.Mobile.UI.Connectivity;
using Belroza.Mobile.Services.Menu;
using Belroza.Mobile.UI.UI;
using Belroza.Mobile.Services.Settings;

namespace Belroza.Mobile.UI.Forms.Prices
{
    /// <summary>
    /// Content is empty until CreateForm completes, because CreateForm awaits the panel, including
    /// the group join, before it assigns the layout.
    /// </summary>
    public class PriceDetailPage : BaseContentPage
    {
        /// <summary>
        /// Source object for every bound label on the page; the order-book cells also bind into its
        /// BuyOfferBook and SellOfferBook collections by index.
        /// </summary>
        public StockModel StockPrice;
        readonly string Term = string.Empty;
        readonly string Ticker = string.Empty;
        /// <summary>
        /// Holds the group name from the last successful join request, in the form "TICKER*term";
        /// it stays empty when the ticker does not qualify for a group.
        /// </summary>
        string lastGroup = string.Empty;
        readonly string chartUrl = "https://finance.google.com/finance/getchart?q={0}&x=BCBA&p={1}&i=240";
        readonly int chartButtonWidth = 50;
        readonly int chartButtonHeight = 40;
        /// <summary>
        /// The model is taken as passed, and its order books are filled with placeholder entries
        /// only if they are null. The form build is started but not awaited, so the constructor
        /// returns before any content exists.
        /// </summary>
        public PriceDetailPage(String ticker, string term, StockModel stockModel)
        {
            Ticker = ticker;
            Term = term;
            StockPrice = stockModel;
            Title = ticker;
            CreateForm().ConfigureAwait(true);
        }
        /// <summary>
        /// Handler for both SignalR price messages. The model field is passed by reference, so the
        /// service may assign a different StockModel instance to it rather than only changing its
        /// properties.
        /// </summary>
        private void UpdateStock(Price stock)
        {
            PricesService.UpdateStock(stock, ref StockPrice, Ticker);
        }
        /// <summary>
        /// Builds the group key from the upper-cased name and the term, for example "abc" with term
        /// "2" gives "ABC*2", and asks the SignalR hub to join it. Any exception from the call is
        /// caught here, so the form build continues without live updates.
        /// </summary>
        private async Task JoinGroup(string name, string term)
        {
            try
            {
                name = name.ToUpper();
                // Only tickers longer than two characters, or exactly "TS", join a live-update
                // group; any other short name gets no server push, and lastGroup keeps its earlier
                // value.
                if (name.Length > 2 || name == "TS")
                {
                    this.lastGroup = string.Format("{0}*{1}", name, term);
                    await SignalRClient.Invoke("joinGroup", this.lastGroup);
                }
            }
            catch (Exception ex) { }
        }
        /// <summary>
        /// Builds the panel first, then the title bar with a close action, and only then replaces
        /// the page content, so the awaited group join in the panel delays the whole page.
        /// </summary>
        private async Task CreateForm()
        {

            var pricePanel = await CreatePricesPanel();

            // Bindings that name no source of their own resolve against the page, while the quote
            // labels pass StockPrice explicitly.
            BindingContext = this;

            // Tapping the title bar closes this modal page.
            var topTitle = UIHelper.CreatePanelSelector(Ticker, (s, e) =>
            {
                Navigation.PopModalAsync();
            }, true);

            // Membership is read once here only to pick the initial star icon.
            var stockIsInPortfolio = StockPrices.Portfolio.Any(x => x.Ticker == Ticker);
            var btnAddRemove = new Image
            {
                Source = this.GetIconPortfolio(stockIsInPortfolio),
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 30,
                HeightRequest = 30,
            };

            btnAddRemove.GestureRecognizers.Add(new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1,
                Command = new Command(s =>
                           {
                               // Membership is read again at tap time, so the action follows the
                               // current portfolio and not the state when the page was built:
                               // present means remove, absent means add.
                               var isInside = StockPrices.Portfolio.Any(x => x.Ticker == Ticker);
                               AddRemovePortfolioStock(!isInside, Ticker, btnAddRemove);
                           })
            });

            // The star is shown only when the prices menu has a "portfolio" entry; without it the
            // portfolio cannot be changed from this page.
            if (MenuService.PricesMenuItems.Any(x => x.Value == "portfolio"))
            {
                topTitle.Children.Add(btnAddRemove);
            }
            var content = new StackLayout
            {
                BackgroundColor = UIHelper.GetBackground(),
                Children = {
					new StackLayout{
						Padding=0,
						Children=
						{
							topTitle,
							pricePanel
						}
					}
				}
            };
            Content = content;

        }
        /// <summary>
        /// Returns the main body: no-connection banner, update time, ticker, price and variation,
        /// order buttons with the order book, the day-figures grid and the chart button.
        /// </summary>
        private async Task<StackLayout> CreatePricesPanel()
        {
            // Both handlers are registered before the group join further down, so messages sent
            // once the join completes already have a handler.
            SignalRClient.On<Price>("sendStock", UpdateStock);
            SignalRClient.On<Price>("sendStartStock", UpdateStock);


            // Shared size for the order-book cells, the day-figure headers and the day-figure
            // values.
            int fontSize = 12;

            var price = UIHelper.CreateLabel<StockModel>(x => x.Price, FormatType.Decimal, Color.Default, TextAlignment.Center, StockPrice, 20, false, null, LayoutOptions.Center);
            var variation = UIHelper.CreateLabel<StockModel>(x => x.Variation, FormatType.Variation, Color.Default, TextAlignment.End, StockPrice, 20, false, null, LayoutOptions.EndAndExpand);
            var name = UIHelper.CreateLabel<StockModel>(x => x.Ticker, FormatType.Default, Color.Default, TextAlignment.Start, StockPrice, 20, false, null, LayoutOptions.StartAndExpand);
            var hour = UIHelper.CreateLabel<StockModel>(x => x.Hour, FormatType.Default, Color.Default, TextAlignment.Start, StockPrice, 12, false, Color.FromHex("#949397"));


            UIHelper.CreateLabel<StockModel>(x => x.BuyQuantity, FormatType.Integer, Color.FromHex(SysVar.GetUI("buyPricesBackgroundColor")), TextAlignment.Center, StockPrice, 20, false, null, LayoutOptions.FillAndExpand);
            UIHelper.CreateLabel<StockModel>(x => x.BuyPrice, FormatType.Decimal, Color.FromHex(SysVar.GetUI("buyPricesBackgroundColor")), TextAlignment.Center, StockPrice, 20, false, null, LayoutOptions.FillAndExpand);
            UIHelper.CreateLabel<StockModel>(x => x.SellPrice, FormatType.Decimal, Color.FromHex(SysVar.GetUI("sellPricesBackgroundColor")), TextAlignment.Center, StockPrice, 20, false, null, LayoutOptions.FillAndExpand);
            UIHelper.CreateLabel<StockModel>(x => x.SellQuantity, FormatType.Integer, Color.FromHex(SysVar.GetUI("sellPricesBackgroundColor")), TextAlignment.Center, StockPrice, 20, false, null, LayoutOptions.FillAndExpand);
            var buyQuantityHeader = new Label
            {
                TextColor = Color.Default,
                BackgroundColor = Color.FromHex(SysVar.GetUI("buyPricesBackgroundColor")),
                HorizontalTextAlignment = TextAlignment.End
            };
            buyQuantityHeader.FontSize = fontSize;
            var buyPriceHeader = new Label
            {
                TextColor = Color.Default,
                BackgroundColor = Color.FromHex(SysVar.GetUI("buyPricesBackgroundColor")),
                HorizontalTextAlignment = TextAlignment.End
            };
            buyPriceHeader.FontSize = fontSize;
            var sellPriceHeader = new Label
            {
                TextColor = Color.Default,
                BackgroundColor = Color.FromHex(SysVar.GetUI("sellPricesBackgroundColor")),
                HorizontalTextAlignment = TextAlignment.End
            };
            sellPriceHeader.FontSize = fontSize;
            var sellQuantityHeader = new Label
            {
                TextColor = Color.Default,
                BackgroundColor = Color.FromHex(SysVar.GetUI("sellPricesBackgroundColor")),
                HorizontalTextAlignment = TextAlignment.End
            };
            sellQuantityHeader.FontSize = fontSize;
            buyQuantityHeader.Text = SysVar.GetText("pricesPage", "headerBuyQuantity");
            buyPriceHeader.Text = SysVar.GetText("pricesPage", "headerBuyPrice");
            sellPriceHeader.Text = SysVar.GetText("pricesPage", "headerSellPrice");
            sellQuantityHeader.Text = SysVar.GetText("pricesPage", "headerSellQuantity");
            var openPrice = UIHelper.CreateLabel<StockModel>(x => x.StartPrice, FormatType.Decimal, Color.Default, TextAlignment.End, StockPrice, fontSize);
            var closePrice = UIHelper.CreateLabel<StockModel>(x => x.Close, FormatType.Decimal, Color.Default, TextAlignment.End, StockPrice, fontSize);
            var maxPrice = UIHelper.CreateLabel<StockModel>(x => x.MaxPrice, FormatType.Decimal, Color.Default, TextAlignment.End, StockPrice, fontSize);
            var minPrice = UIHelper.CreateLabel<StockModel>(x => x.MinPrice, FormatType.Decimal, Color.Default, TextAlignment.End, StockPrice, fontSize);
            var totalAmount = UIHelper.CreateLabel<StockModel>(x => x.TotalAmountTraded, FormatType.Integer, Color.Default, TextAlignment.End, StockPrice, fontSize);
            var totalQuantity = UIHelper.CreateLabel<StockModel>(x => x.Trades, FormatType.Integer, Color.Default, TextAlignment.End, StockPrice, fontSize);
            var openHeader = new Label
            {
                TextColor = Color.Default,
                BackgroundColor = Color.White,
                HorizontalTextAlignment = TextAlignment.End
            };
            openHeader.Text = SysVar.GetText("pricesPage", "headerOpenPrice");
            openHeader.FontSize = fontSize;
            var closeHeader = new Label
            {
                TextColor = Color.Default,
                BackgroundColor = Color.White,
                HorizontalTextAlignment = TextAlignment.End
            };
            closeHeader.Text = SysVar.GetText("pricesPage", "headerClosePrice");
            closeHeader.FontSize = fontSize;
            var minHeader = new Label
            {
                TextColor = Color.Default,
                BackgroundColor = Color.White,
                HorizontalTextAlignment = TextAlignment.End
            };
            minHeader.Text = SysVar.GetText("pricesPage", "headerMinPrice");
            minHeader.FontSize = fontSize;

            var maxHeader = new Label
            {
                TextColor = Color.Default,
                BackgroundColor = Color.White,
                HorizontalTextAlignment = TextAlignment.End
            };
            maxHeader.Text = SysVar.GetText("pricesPage", "headerMaxPrice");
            maxHeader.FontSize = fontSize;

            var totalAmountHeader = new Label
            {
                TextColor = Color.Default,
                BackgroundColor = Color.White,
                HorizontalTextAlignment = TextAlignment.End
            };

            totalAmountHeader.Text = SysVar.GetText("pricesPage", "headerTotalAmount");
            totalAmountHeader.FontSize = fontSize;


            var totalQuantityHeader = new Label
            {
                TextColor = Color.Default,
                BackgroundColor = Color.White,
                HorizontalTextAlignment = TextAlignment.End
            };

            totalQuantityHeader.Text = SysVar.GetText("pricesPage", "headerTotalQuantity");
            totalQuantityHeader.FontSize = fontSize;

            // In demo mode no group is joined, so the page shows only the values already on the
            // model passed in.
            if (!Belroza.Mobile.UI.App.Demo)
            {
                await JoinGroup(Ticker, Term);
            }
            // Three rows of header/value pairs in four columns: close and trades, open and total
            // amount, then min and max.
            var gridStock = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            gridStock.Children.Add(closeHeader, 0, 0);
            gridStock.Children.Add(closePrice, 1, 0);
            gridStock.Children.Add(totalQuantityHeader, 2, 0);
            gridStock.Children.Add(totalQuantity, 3, 0);
            gridStock.Children.Add(openHeader, 0, 1);
            gridStock.Children.Add(openPrice, 1, 1);
            gridStock.Children.Add(totalAmountHeader, 2, 1);
            gridStock.Children.Add(totalAmount, 3, 1);
            gridStock.Children.Add(minHeader, 0, 2);
            gridStock.Children.Add(minPrice, 1, 2);
            gridStock.Children.Add(maxHeader, 2, 2);
            gridStock.Children.Add(maxPrice, 3, 2);
            // The sell button opens a sell order form prefilled with the model's buy-side quantity
            // and price.
            var sellBtn = new BaseButton(GetText("sellButton"), UIStyle.Primary, true, null, Belroza.Mobile.UI.App.Opera(), LayoutOptions.FillAndExpand, 20);
            sellBtn.Clicked += (object sender, EventArgs args) =>
            {
                Navigation.PopModalAsync();
                // An empty term defaults to 2. Otherwise the term text is converted to a short, so
                // "3" becomes 3.
                Belroza.Mobile.UI.App.SetOrderPage(Ticker, 0, StockPrice.BuyQuantity, StockPrice.BuyPrice, null, true, Convert.ToInt16(String.IsNullOrEmpty(Term) ? "2" : Term));
            };

            // The buy button mirrors the sell button: the form is prefilled with the sell-side
            // quantity and price, and the flag passed to SetOrderPage is false.
            var buyBtn = new BaseButton(GetText("buyButton"), UIStyle.Secondary, true, null, App.Opera(), LayoutOptions.FillAndExpand, 20);
            buyBtn.Clicked += (object sender, EventArgs args) =>
            {
                Navigation.PopModalAsync();
                Belroza.Mobile.UI.App.SetOrderPage(Ticker, 0, StockPrice.SellQuantity, StockPrice.SellPrice, null, false, Convert.ToInt16(String.IsNullOrEmpty(Term) ? "2" : Term));
            };
            // Both buttons share one row, each with a thickness of 2. Spacing and padding are
            // zeroed so the row lines up with the order book below.
            var orderButton = UIHelper.CreateSideBySideGrid(sellBtn, buyBtn, new Thickness(2), new Thickness(2));
            orderButton.RowSpacing = 0;
            orderButton.ColumnSpacing = 0;
            orderButton.Padding = new Thickness(0);
            // Order-book grid: bids fill columns 0-1 as quantity then price, and asks fill columns
            // 3-2, so both prices meet in the middle. Row 0 holds the column titles.
            var gridPrices = new Grid { RowSpacing = 0, ColumnSpacing = 0 };

            gridPrices.Children.Add(new Label { Text = "Cantidad", TextColor = UIHelper.GetSuccessGreen() }, 0, 0);
            gridPrices.Children.Add(new Label { Text = "Precio", TextColor = UIHelper.GetSuccessGreen() }, 1, 0);
            gridPrices.Children.Add(new Label { Text = "Precio", TextColor = UIHelper.GetDangerRed() }, 2, 0);
            gridPrices.Children.Add(new Label { Text = "Cantidad", TextColor = UIHelper.GetDangerRed() }, 3, 0);

            // Adds one book entry as two cells. Its grid row is the entry's Position, so positions
            // 1 to 5 fill rows 1 to 5 under the title row.
            Action<OfferBook, bool> AddRowOffer = (book, buy) =>
            {
                // Alternates shades by position parity. For example, a bid at position 2 gets the
                // lighter green and one at position 3 the darker green; asks use the two red
                // shades the same way.
                var isEven = book.Position % 2 == 0;
                var backgroundColor = buy ? (isEven ? Color.FromHex("#F3FAF3") : Color.FromHex("#D9EFD9")) : (isEven ? Color.FromHex("#FEF4F4") : Color.FromHex("#FEDCDC"));
                var cellQuantity = UIHelper.CreateLabel<OfferBook>(x => x.Quantity, FormatType.Decimal, backgroundColor, TextAlignment.End, null, fontSize, false, null, LayoutOptions.FillAndExpand);
                var cellPrice = UIHelper.CreateLabel<OfferBook>(x => x.Price, FormatType.Decimal, backgroundColor, TextAlignment.End, null, fontSize, false, null, LayoutOptions.FillAndExpand);
                // Each quote puts new entries on the model, so the cells follow the entry at this
                // index of the model's book rather than the entry they were built from.
                var path = string.Format("{0}[{1}]", buy ? nameof(StockModel.BuyOfferBook) : nameof(StockModel.SellOfferBook), (buy ? StockPrice.BuyOfferBook : StockPrice.SellOfferBook).IndexOf(book));
                cellQuantity.SetBinding(BindingContextProperty, new Binding(path, source: StockPrice));
                cellPrice.SetBinding(BindingContextProperty, new Binding(path, source: StockPrice));
                gridPrices.Children.Add(cellQuantity, buy ? 0 : 3, book.Position);
                gridPrices.Children.Add(cellPrice, buy ? 1 : 2, book.Position);
            };

            // A null book is replaced with five zero entries on the model itself, so the page
            // always has rows to build and bind to.
            if (StockPrice.BuyOfferBook == null)
            {
                StockPrice.BuyOfferBook = CreateEmptyOffer();
            }
            // Rows are added once, one for each entry of the current collection; entries past that
            // count in later quotes get no row.
            foreach (var buyOfferBook in StockPrice.BuyOfferBook)
            {
                AddRowOffer(buyOfferBook, true);
            }

            // Same placeholder rule for the sell side, done separately because either book can be
            // null on its own.
            if (StockPrice.SellOfferBook == null)
            {
                StockPrice.SellOfferBook = CreateEmptyOffer();
            }

            foreach (var sellOfferBook in StockPrice.SellOfferBook)
            {
                AddRowOffer(sellOfferBook, false);
            }
            // Opens the ticker's chart through the app's modal helper; the page itself stays open.
            BaseButton chartButton = new BaseButton(GetText("chartButton"), UIStyle.Quaternary, true, null, true, LayoutOptions.CenterAndExpand);
            chartButton.Clicked += (object sender, EventArgs args) =>
            {
                Belroza.Mobile.UI.App.PopStockChartModal(Ticker);
            };

            return new StackLayout
            {
                Spacing = 4,
                Padding = new Thickness(5, 0),
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Children = {

					noConnectionLayout,
					
					new StackLayout
					{
						BackgroundColor = Color.White,
						Children = {
							new StackLayout
							{
								Orientation = StackOrientation.Horizontal,
								HorizontalOptions = LayoutOptions.Center,
								Padding=5,
								Children = {
									new Label
									{
										// The time label next to this caption is bound to
										// StockModel.Hour, so it changes with each pushed quote.
										Text="Ultima actualización: ",
										HorizontalTextAlignment = TextAlignment.Center,
										FontSize=12,
										TextColor = Color.FromHex("#949397")
									},
									hour
								}
							},
							new StackLayout
							{
								Orientation = StackOrientation.Horizontal,
								HorizontalOptions = LayoutOptions.FillAndExpand,								
								Padding=5,
								Children = { name, price, variation }
							}
						}

					},
					new StackLayout
					{
						BackgroundColor=Color.White,
						Padding=2,
						Children= {
							orderButton,
							gridPrices
						}
					},
					new StackLayout
					{
						BackgroundColor=Color.White,
						Padding= 2,
						Children = { gridStock }
					},					
					chartButton
				}
            };
        }
        /// <summary>
        /// Five placeholder levels with positions 1 to 5 and prices and quantities of "0".
        /// Positions start at 1 because grid row 0 holds the order-book titles.
        /// </summary>
        private ObservableCollection<OfferBook> CreateEmptyOffer()
        {
            var offers = new ObservableCollection<OfferBook>();
            for (int i = 0; i < 5; i++)
            {
                offers.Add(new OfferBook { Position = i + 1, Price = "0", Quantity = "0" });
            }
            return offers;
        }
        /// <summary>
        /// Action code 2 adds the ticker and 3 removes it. The user id is sent both as its own
        /// field and inside a JSON text field. The star icon changes only when the response parses
        /// and reports Success, so a failed request leaves the old icon.
        /// </summary>
        private async Task AddRemovePortfolioStock(bool add, string ticker, Image changeBtn)
        {
            var action = add ? 2 : 3;
            var formdata = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("id", App.CurrentUser.IdNumber),
                new KeyValuePair<string, string>("accion",action.ToString()),
                new KeyValuePair<string, string>("datos", "{" +  "\"Dni\": "+ App.CurrentUser.IdNumber + ", \"Ticker\":\"" + ticker + "\"" +"}")
            });

            var model = await Belroza.Mobile.UI.BaseHelpers.HttpRequestHelper.PostAsync<PortfolioModel>(SysVar.GetUrl("PortfolioUrl"), formdata);
            IsBusy = false;
            // A null model, which covers a failed or unreadable response, and an unsuccessful
            // model are both ignored here.
            if (model != null && model.Success)
            {
                // Live group membership follows the portfolio: adding a ticker joins its group and
                // removing it leaves the group.
                if (add)
                {
                    await Belroza.Mobile.UI.Connectivity.StockPrices.JoinGroup(ticker);
                }
                else
                {
                    await Belroza.Mobile.UI.Connectivity.StockPrices.RemoveGroup(ticker);
                }
                changeBtn.Source = this.GetIconPortfolio(add);
            }

        }

        /// <summary>
        /// Filled star for a ticker in the portfolio and empty star otherwise. It is used both for
        /// the initial icon and after each successful change.
        /// </summary>
        private string GetIconPortfolio(bool isIn)
        {
            return isIn ? "estrella_llena.png" : "estrella_vacia.png";
        }
    }
}
