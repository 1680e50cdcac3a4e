/*
 * Renders the detailed view of the balance and holdings query from a model passed in, without
 * running a query of its own. The constructor stacks, in order, a selector that navigates to
 * AccountBrief, the no-connection view, a scrollable asset table with a chart by asset type, and a
 * footer of totals. The footer sits outside the scroll area. Rows of tradeable assets open a buy
 * order for their ticker when App.Opera() returns true.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;


using Belroza.Mobile.Services.Settings;
using Belroza.Mobile.UI.Models.Queries;
using Belroza.Mobile.UI.BaseHelpers;
using System.Linq;
using Belroza.Mobile.UI.Models.General;

namespace Belroza.Mobile.UI.Forms.Queries.AccountBrief
{
	public class AccountBriefDetail : BaseContentPage
	{
		public AccountBriefDetail(AccountBriefModel model)
		{
            BackgroundColor = UIHelper.GetBackground();

            Title = "Saldo y Tenencia Valorizada";

            var mainLayout = new StackLayout
            {
                Spacing = 0
            };

            // The selector shows the current account number and calls App.SetPage("AccountBrief")
            // when tapped.
            mainLayout.Children.Add(UIHelper.CreatePanelSelector($"Comitente Nro. {App.AppInfo.AccountNumber}", (s, e) =>
            {
                App.SetPage("AccountBrief");
            }, true));

            mainLayout.Children.Add(noConnectionLayout);

            mainLayout.Children.Add(new ScrollView
            {
                Padding = new Thickness(5),
                Content = DataLayout(model)
            });

            // The footer is added after the ScrollView rather than inside it, so totals stay
            // visible while the asset table scrolls.
            mainLayout.Children.Add(FooterLayout(model));

            Content = mainLayout;


		}

        private Layout FooterLayout(AccountBriefModel model)
        {
            var mainLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.White
            };

            // Each detail name is colored by AccountBriefHelper.GetColor(item.Type), the same
            // lookup the brief panels use for types up to 11. Amount.Value requires every detail
            // amount to be non-null here.
            foreach (var item in model.Header.Totals.Details)
            {
                mainLayout.Children.Add(new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(5,0,5,0),
                    Children = {
                        new Label { Text = item.Name, HorizontalOptions = LayoutOptions.StartAndExpand, TextColor = Color.FromHex(AccountBriefHelper.GetColor(item.Type)), FontAttributes = FontAttributes.Bold },
                        new Label { Text = item.Amount.Value.ToString(SysVar.IntegerFormat), HorizontalOptions = LayoutOptions.End, TextColor = item.Amount.Value < 0 ? UIHelper.GetDangerRed() : Color.Default, FontAttributes = FontAttributes.Bold }
                    }
                });
            }

            mainLayout.Children.Add(UIHelper.CreateTotalLayout("TOTAL", model.Header.Totals.Total, fontSize: 20));

            return mainLayout;

        }

        private Layout DataLayout(AccountBriefModel model)
        {
            var mainLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.White,
                Padding = new Thickness(5)

            };

            var tableHeader = new Grid
            {
                Padding = new Thickness(5, 5),
                ColumnSpacing = 0,
                RowSpacing = 0,
            }; 

            // The header has four equal-weight columns. Each asset grid below puts its cells in
            // column indexes 0–3 to line up under these titles.
            UI.TableHelper.CreateHeader(tableHeader, new string[] { "Ticker", "Cantidad", "Precio", "Valor" }, new int[] { 1, 1, 1, 1 });


            mainLayout.Children.Add(tableHeader);

            // This counts rendered assets to alternate row backgrounds. Even indexes (the first,
            // third, and so on) get unEvenRowBackgroundColor, and odd ones get white.
            int dataColor = 0;

            foreach (var item in model.Header.Assets)
            {

                var table = new Grid
                {
                    ColumnSpacing = 0,
                    RowSpacing = 0
                };

                // Row 0 of each asset grid holds the bold summary: ticker, quantity, price and
                // amount. Rows after it hold details and the name.
                table.Children.Add(CreateLabel(item.Ticker, true), 0, 0);

                if (item.Quantity != null)
                    table.Children.Add(CreateLabel(((decimal)item.Quantity).ToString(SysVar.IntegerFormat), true, TextAlignment.End), 1, 0);

                // A price of exactly 1 leaves the price cell empty.
                if(item.Price != 1)
                    table.Children.Add(CreateLabel(item.Price.ToString(SysVar.DecimalFormat), true, TextAlignment.End), 2, 0);

                table.Children.Add(CreateLabel(item.Amount != null ? ((decimal)item.Amount).ToString(SysVar.IntegerFormat) : "-", true, TextAlignment.End), 3, 0);

                int row = 1;

                // Detail rows appear only when at least one detail is named something other than
                // "Disponible", and then every detail is listed, including "Disponible". Example:
                // details [Disponible] produce no rows, while [Disponible, X] produce two.
                if(item.Details.Any(x => x.Name != "Disponible"))
                {
                    // details

                    foreach (var rowDetail in item.Details)
                    {
                        table.Children.Add(CreateLabel(rowDetail.Name, false), 0, row);

                        if (rowDetail.Quantity != null)
                            table.Children.Add(CreateLabel(((decimal)rowDetail.Quantity).ToString(SysVar.IntegerFormat), false, TextAlignment.End), 1, row);

                        // Detail amounts use the decimal format, unlike the asset amount in row 0,
                        // which uses the integer format. A null amount shows "-".
                        table.Children.Add(CreateLabel(rowDetail.Amount != null ? ((decimal)rowDetail.Amount).ToString(SysVar.DecimalFormat) : "-", false, TextAlignment.End), 3, row);

                        row++;
                    }

                }

                // The name goes in the row after the last detail, or in row 1 when no details were
                // listed. It is added only when it is non-empty and differs from the ticker.
                if (!string.IsNullOrEmpty(item.Name) && item.Name != item.Ticker)
                {
                    table.Children.Add(CreateLabel(item.Name, false), 0, row);
                }


                var tableLayout = new StackLayout
                {
                    BackgroundColor = (dataColor % 2) == 0 ? UIHelper.GetUIColor("unEvenRowBackgroundColor") : Color.White,
                    Children = { table },
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(2)
                };

                dataColor++;

                if (item.Tradeable >= 1 && App.Opera())
                {
                    var tap = new TapGestureRecognizer();
                    tap.Tapped += (sender, args) =>
                    {
                        // Tapping opens a BUY order for this ticker, prefilled with the quantity
                        // shown in the row.
                        App.SetOrderPage(item.Ticker, OperationType.BUY, item.Quantity, null, null, true, 4);
                    };
                    tableLayout.GestureRecognizers.Add(tap);
                }

                mainLayout.Children.Add(tableLayout);
            }

            var grid = new Grid();

            var list = new List<ChartData>();

            // The counter from the row loop is reset so chart colors start at index 0.
            dataColor = 0;
            int index = 0;
            // Chart data groups assets by AssetType and sums their amounts, counting null as 0.
            // Each group also gets a name and total row in the grid, at the same index and in the
            // same color as its chart entry.
            foreach (var item in model.Header.Assets.GroupBy(x => x.AssetType))
            {
                var total = item.Sum(x => x.Amount ?? 0);
                list.Add(new ChartData { Color = UIHelper.Colors[dataColor], Name = item.Key, Value = total });
                grid.Children.Add(new Label { Text = item.Key, FontSize = 12, TextColor = Color.FromHex(UIHelper.Colors[dataColor]), HorizontalOptions = LayoutOptions.StartAndExpand }, 0, index);
                grid.Children.Add(new Label { Text = total.ToString(SysVar.IntegerFormat), FontSize = 12, TextColor = Color.FromHex(UIHelper.Colors[dataColor]), HorizontalTextAlignment = TextAlignment.End, HorizontalOptions = LayoutOptions.End }, 1, index);
                dataColor++;
                index++;
                // The color index wraps after 12 groups, so the 13th group reuses Colors[0]. This
                // relies on UIHelper.Colors having at least 12 entries.
                if (dataColor > 11)
                {
                    dataColor = 0;
                }
            }


            // chart
            mainLayout.Children.Add(UIHelper.GetChart("Tenencia por Tipo de Activo", list));
            mainLayout.Children.Add(grid);

            return mainLayout;

        }

        /// <summary>
        /// Crea label loto
        /// </summary>
        private Label CreateLabel(string text, bool bold, TextAlignment horizontalTextAlignment = TextAlignment.Start)
        {

            var label = new Label
            {
                Text = text,
                HorizontalTextAlignment = horizontalTextAlignment,
                FontSize = 12
            };
            // Bold labels are also forced to black text, while non-bold ones keep the default text
            // color.
            if (bold)
            {
                label.FontAttributes = FontAttributes.Bold;
                label.TextColor = Color.Black;
            }

            return label;
        }


    }
}
