/*
 * Shows an account statement in pesos or in dollars, filtered by a date range held in the string
 * array param: index 1 is the start date and index 2 is the end date, both in dd/MM/yyyy. Each
 * appearance rebuilds param from the current dates and calls Initialize. The date pickers
 * overwrite the entries of param, and the search button calls GetExternalData with them.
 * CreateView turns the model into a search bar, the activity indicator, one card per currency and
 * a card of totals. Tapping any cell of a movement row opens that movement's detail page as a
 * modal page.
 */
#region

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Belroza.Mobile.Services;
using Belroza.Mobile.Services.Settings;
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Mobile.UI.Models.Queries;
using Belroza.Mobile.UI.UI;
using Belroza.Model.UI;
using Xamarin.Forms;

#endregion

namespace Belroza.Mobile.UI.Forms.Queries.AccountStatement
{
    public class AccountStatement : BaseQueryPage<Models.Queries.AccountStatementModel>
    {
        /// <summary>
        /// Both parsing and display use this pattern, so the text in param always round-trips
        /// through the es-AR culture.
        /// </summary>
        private const string DateFormat = "dd/MM/yyyy";
        /// <summary>
        /// This flag selects both the configured URL key and how CreateView reads the statement
        /// items.
        /// </summary>
        public bool _pesos = true;

        public AccountStatement(bool pesos = true)
        {
            _pesos = pesos;
            if (pesos)
            {
                SysVarUrl = "CuentaCorrientePesos";
                Title = "Cuenta Corriente";
            }
            else
            {
                SysVarUrl = "CuentaCorrienteDolares";
                Title = "Cuenta Corriente U$S";
            }
        }

        /// <summary>
        /// This sets up the same pesos mode as the other constructor called with its default value;
        /// _pesos stays true from its initializer.
        /// </summary>
        public AccountStatement()
        {
            SysVarUrl = "CuentaCorrientePesos";
            Title = "Cuenta Corriente";
        }

        #region Fechas

        private DateTime GetStartDate()
        {
            // Defaults to the first day of last month when param has not been built yet; in
            // January, AddMonths rolls the date back to December of the previous year.
            if (param == null || param.Length != 3)
            {
                DateTime lastMonth = DateTime.Now.AddMonths(-1);
                return new DateTime(lastMonth.Year, lastMonth.Month, 1);
            }

            // ParseExact throws if param[1] does not match dd/MM/yyyy exactly.
            return DateTime.ParseExact(param[1].ToString(), DateFormat, new CultureInfo("es-AR"));
        }

        private DateTime GetEndDate()
        {
            // Defaults to the current moment when param has not been built yet; otherwise it
            // parses param[2].
            if (param == null || param.Length != 3)
            {
                return DateTime.Now;
            }
            return DateTime.ParseExact(param[2].ToString(), DateFormat, new CultureInfo("es-AR"));
        }

        #endregion

        /// <summary>
        /// Runs on every appearance: param is rebuilt from the dates already chosen, or the
        /// defaults on the first appearance.
        /// </summary>
        protected override async void OnAppearing()
        {
            var fromDate = GetStartDate().ToString(DateFormat);
            var toDate = GetEndDate().ToString(DateFormat);

            // Index 0 stays null. Because the getters read the old param, dates picked before the
            // page disappeared carry over to the next appearance.
            param = new[] { null, fromDate, toDate };
            await Initialize();
        }

        #region Tables
        private BaseCard GetAccountStatementsCards(List<AccountStatementItem> items, string currency)
        {
            Grid innerGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand, 
                MinimumHeightRequest = 25
            };
            
            innerGrid.RowSpacing = 0;
            innerGrid.ColumnSpacing = 0;
            innerGrid.Padding = new Thickness(2);

            Grid grid = new Grid {RowSpacing = 0,ColumnSpacing = 0,Padding = new Thickness(2), BackgroundColor = Color.White};
            // The column weights 3, 3, 4, 4 and 1 add up to 15 units. The spans used for each row
            // below (0-3, 3-6, 6-10, 10-14 and 14-15) line up with these header columns.
            TableHelper.CreateHeader(grid, new[] { "Liquida", "Tipo", "Importe", "Saldo", string.Empty }, new[] { 3, 3, 4, 4, 1 });

            var decimalFormat = SysVar.GetClient("decimalStringFormat");
            // Data rows start at grid row 1, leaving row 0 for the header.
            var row = 1;
            var rowNo = 0;
            foreach (var item in items)
            {
                // Odd data rows get the configured alternate background, so 0, 2, 4 stay default
                // and 1, 3, 5 are shaded.
                var backgroundColor = rowNo % 2 != 0 ? UIHelper.GetUIColor("unEvenRowBackgroundColor") : Color.Default;
                TapGestureRecognizer gesture = new TapGestureRecognizer();
                // One recognizer is shared by every cell and the arrow in the row. Because the
                // foreach variable is fresh on each iteration, each row opens its own item.
                gesture.Tapped += (sender, args) =>
                {
                    Navigation.PushModalAsync(new AccountStatementDetail(item));
                };

                grid.Children.Add(CreateLabel(item.ExecutionDate, TextAlignment.Center,false,Color.Black, backgroundColor, gesture), 0, 3, row, row + 1);
                grid.Children.Add(CreateLabel(item.Reference, TextAlignment.Center, false, Color.Black,  backgroundColor, gesture), 3, 6, row, row + 1);
                // A missing amount shows as "-"; the running balance in Total is always formatted.
                grid.Children.Add(CreateLabel(item.Amount == null ? "-" : item.Amount.Value.ToString("$" + SysVar.IntegerFormat), TextAlignment.End, false, Color.Black,  backgroundColor, gesture), 6, 10, row, row + 1);      
                grid.Children.Add(CreateLabel(item.Total.ToString("$" + SysVar.IntegerFormat), TextAlignment.End, false, Color.Black,  backgroundColor, gesture), 10, 14, row, row + 1);      
                var gotoButton = new Image
                {
                    Source = "flecha_vin.png",
                    HorizontalOptions = LayoutOptions.End,
                    HeightRequest = 30,
                    BackgroundColor = backgroundColor
                };
                gotoButton.GestureRecognizers.Add(gesture);

                grid.Children.Add(gotoButton, 14, 15, row, row + 1);
                row++;
                rowNo++;
            }

            var innerStack = new List<View>
            {
                new BaseLabelTitle(currency),
                innerGrid,  
                grid 
            };

            return new BaseCard(innerStack, false);
        }





        internal override async Task<View> CreateView(AccountStatementModel model)
        {
            StackLayout containerStack = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Orientation = StackOrientation.Vertical, Padding = new Thickness(2) };
            var accountStatementCards = new List<BaseCard>();
            if (model.AccountStatementDetail.AccountStatementItems != null)
            {
                // In pesos mode the item list goes into one card titled PESOS. In dollar mode each
                // entry is a currency group that gets its own card, titled with its currency.
                if (_pesos)
                {
                    accountStatementCards.Add(GetAccountStatementsCards(model.AccountStatementDetail.AccountStatementItems, "PESOS"));
                }
                else
                {
                    foreach (var currencyGroup in model.AccountStatementDetail.AccountStatementItems)
                    {
                        accountStatementCards.Add(GetAccountStatementsCards(currencyGroup.Items, currencyGroup.Currency));  
                    }
                }
            }

            var decimalFormat = SysVar.GetClient("decimalStringFormat");
            // Totales
            var linesCounter = 0;
            foreach (var item in model.AccountStatementDetail.Brief)
            {
                // Totals lines alternate background like the table rows, and are bold at size 13
                // with the decimal format rather than the integer one.
                var backgroundColor = linesCounter % 2 != 0 ? UIHelper.GetUIColor("unEvenRowBackgroundColor") : Color.Default;
                var totalLabel = CreateLabel(item.Amount.ToString("$" + decimalFormat), TextAlignment.End, true, Color.Black, backgroundColor, null, 13);
                totalLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                var totalsStackInner = new StackLayout() { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand, BackgroundColor = backgroundColor };
                totalsStackInner.Children.Add(CreateLabel(item.Name, TextAlignment.Start, true, Color.Black, backgroundColor, null, 13));
                totalsStackInner.Children.Add(totalLabel);

                containerStack.Children.Add(totalsStackInner);
                ++linesCounter;
            }

            // Children are added in display order: search bar, activity indicator, currency cards,
            // then the totals card.
            BaseContentLayout contentView = new BaseContentLayout();
            contentView.Children.Add(CreateSearchBar());
            contentView.Children.Add(FormActivityIndicator);
            foreach (var card in accountStatementCards)
            {
                contentView.Children.Add(card);
            }
            contentView.Children.Add(new BaseCard(containerStack));
            return contentView;
         }
        #endregion

        private BaseCard CreateSearchBar()
        {
            // The pickers write straight into param, so the param array must already exist from
            // OnAppearing before a date is picked.
            var fromDate = new BaseDatePicker(GetStartDate(), dateSelected: (x, e) => { param[1] = e.NewDate.ToString(DateFormat); });
            var toDate = new BaseDatePicker(GetEndDate(), dateSelected: (x, e) => { param[2] = e.NewDate.ToString(DateFormat); });
            // The button stays disabled while GetExternalData runs, which blocks overlapping
            // searches from repeated taps.
            var searchButton = new BaseButton("Buscar", UIStyle.BaseHorizontal, onClick: async (b, e) =>
            {
                (b as BaseButton).IsEnabled = false;
                await GetExternalData();
                (b as BaseButton).IsEnabled = true;
            });

            StackLayout innerStack = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing=2, HorizontalOptions = LayoutOptions.CenterAndExpand};
            innerStack.Children.Add(fromDate);
            innerStack.Children.Add(toDate);
            innerStack.Children.Add(searchButton);
            return new BaseCard(innerStack);
        }

        /// <summary>
        /// The label is wrapped in a ContentView that fills the cell vertically, so the background
        /// colour and the tap area cover the whole cell, not just the text. A null bgColor keeps
        /// the default background.
        /// </summary>
        private ContentView CreateLabel(string text, TextAlignment textAlignment,  bool bold = false, Color? textColor = null, Color? bgColor = null, TapGestureRecognizer gesture = null, int fontSize = 11)
        {
            var label = UIHelper.CreateLabel(text, textAlignment, bold, textColor, null, null);
            label.FontSize = fontSize;
            var returnView = new ContentView()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(4,0),
                Content = label
            };
            if (bgColor != null) returnView.BackgroundColor = bgColor.Value;
            if (gesture != null) returnView.GestureRecognizers.Add(gesture);

            return returnView;
        }

        /// <summary>
        /// The header and footer are intentionally empty layouts, since the search bar and totals
        /// are placed inside the main view instead.
        /// </summary>
        internal override View CreateHeader(AccountStatementModel model)
        {
            return new StackLayout();
        }

        internal override View CreateFooter(AccountStatementModel model)
        {
            return new StackLayout();
        }
    }
}
