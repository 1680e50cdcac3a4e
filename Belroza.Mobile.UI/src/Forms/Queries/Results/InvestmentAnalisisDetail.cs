/*
 * Builds a read-only investment analysis page from a ResultsDetailModel. It stacks a header card
 * for each InvestmentTotals entry, followed by a detail table from CreateTable when that entry has
 * details. When the model holds more than one entry, every table also receives the first entry's
 * name and amount as an investment row, and this switches the table's columns. The finished body
 * goes under an account selector and a locked date range. Any exception during construction
 * replaces the whole content with an error label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Mobile.UI.Models.Queries;
using Belroza.Mobile.UI.Models.Queries.Results;
using Belroza.Mobile.UI.UI;
using Xamarin.Forms;
using Belroza.Mobile.Services.Settings;

namespace Belroza.Mobile.UI.Forms.Queries.Results
{
    public class InvestmentAnalisisDetail : BaseContentPage
    {
        public InvestmentAnalisisDetail()
        {
        }

        /// <summary>
        /// The parameterless constructor builds nothing, so only this overload produces usable
        /// content.
        /// </summary>
        public InvestmentAnalisisDetail(ResultsDetailModel model)
        {
            Title = "Análisis de Inversión";
            Icon = "@android:color/transparent";

            BackgroundColor = UIHelper.GetBackground();

            // Any exception while building shows the query error instead of crashing navigation.
            try {

            // This layout collects the per-entry cards and tables and is nested below the account
            // and date panels near the end of the constructor.
            StackLayout mainLayout = new StackLayout
            {
                Margin = new Thickness(0, 10),
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = UIHelper.GetBackground(),
                Spacing = 15,
                Padding = new Thickness(10, 0)
            };
            // This goes in before any card, so it always sits at the top of the results.
            mainLayout.Children.Add(noConnectionLayout);

            // A null Details collection throws here and ends up in the catch, which shows the
            // error label instead of an empty page.
            foreach (InvestmentTotals totals in model.Details)
            {      
                StackLayout headerLayout = new StackLayout
                {
                    BackgroundColor = Xamarin.Forms.Color.White,
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(10),
                    Spacing = 5,
                };

                // The icon file name is built from IconNumber, so an IconNumber of 2 loads
                // "investmentAnalysis2.png".
                headerLayout.Children.Add(new Image
                {
                    Source = string.Format("investmentAnalysis{0}.png", totals.IconNumber),
                    HorizontalOptions = LayoutOptions.Start,
                    HeightRequest = 60
                });

                headerLayout.Children.Add(new StackLayout {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Children = {
                        new Label
                        {
                            Text = string.Format("{0} {1}", totals.Name, totals.Date),
                            TextColor = Xamarin.Forms.Color.FromHex("#9B9B9A"),
                            FontSize = 20,
                            HorizontalOptions = LayoutOptions.Center
                        },
                        new Label
                        {
                            // A null amount is shown as 0.
                            Text = (totals.Amount ?? 0).ToString(SysVar.IntegerFormat),
                            TextColor = totals.Amount < 0 ? UIHelper.GetDangerRed() : Xamarin.Forms.Color.Default,
                            FontSize = 20,
                            HorizontalOptions = LayoutOptions.Center,
                            FontAttributes = FontAttributes.Bold
                        }
                    }
                });

                mainLayout.Children.Add(headerLayout);

                // Entries without details get only their header card and no table.
                if (totals.Details != null)
                {
                    // With two or more entries, each table, including the first entry's own,
                    // receives the first entry's name and amount as the investment arguments. If
                    // that first Amount is null, investment has no value, and the tables fall back
                    // to the Ticker/Cantidad/Precio layout with no extra footer.
                    if (model.Details.Count > 1)
                    {
                        mainLayout.Children.Add(CreateTable(totals.Details, totals.Name, totals.Amount, model.Details.First().Name, model.Details.First().Amount));
                    }
                    else
                    {
                        mainLayout.Children.Add(CreateTable(totals.Details, totals.Name, totals.Amount));
                    }
                }
            }

            StackLayout generalLayout = new StackLayout
            {
                Spacing = 0
            };

            // Tapping the account panel pops this page, returning to the page that pushed it.
            generalLayout.Children.Add(UIHelper.CreatePanelSelector(string.Format("Comitente Nro. {0}", App.AppInfo.AccountNumber), 
                delegate
                {
                    Navigation.PopAsync();
                }, true));
            
            // Disabled pickers display the queried StartDate and EndDate without letting the user
            // change them.
            generalLayout.Children.Add(UIHelper.CreateFromDateToDatePanel(new DatePicker { Date = model.StartDate, IsEnabled = false },
                new DatePicker { Date = model.EndDate, IsEnabled = false }));

            generalLayout.Children.Add(mainLayout);

            // Content is assigned only after every part has been built, so a failure partway
            // through never leaves a half-built page.
            Content = generalLayout;
            }catch(Exception)
            {
                // The message text comes from GetGeneralText with the "queryError" key.
                Content = new Label { Text = GetGeneralText("queryError"), TextColor = UIHelper.GetDangerRed(), HorizontalTextAlignment = TextAlignment.Center };
            }
        }

        /// <summary>
        /// Returns a scrollable table: a header row, one striped row per detail, a footer with
        /// totalString and amount, and a second footer when investment has a value. The presence of
        /// investment alone chooses between two column sets. With an investment, the columns are
        /// CPBT/Número/Fecha/Importe and read Number and Date. Without one, they are
        /// Ticker/Cantidad/Precio/Importe and read Quantity and Price.
        /// </summary>
        private View CreateTable(List<InvestmentDetail> details, string totalString, decimal? amount, string investmentLabel = null, decimal? investment = null)
        {
            var hasInvestment = investment.HasValue;
            StackLayout tableLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(5),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Xamarin.Forms.Color.White,
                Spacing = 0
            };

            var grid = new Grid
            {
                BackgroundColor = UIHelper.GetBackgroundHeader(),
                ColumnSpacing = 0,
                RowSpacing = 0
            };

            // The four header titles line up with grid columns 0 to 3 used for the row labels
            // below.
            TableHelper.CreateHeader(grid, new string[] {hasInvestment ?
                    "CPBT"
                    :
                    "Ticker",
                hasInvestment ?
                    "Número"
                    :
                    "Cantidad",
                    hasInvestment ?
                    "Fecha"
                    :
                    "Precio",
                "Importe"
            });
            tableLayout.Children.Add(grid);

            // The counter alternates the row backgrounds.
            var counter = 0;
            foreach (var detail in details)
            {
                var labelGrid = new Grid
                {
                    ColumnSpacing = 0,
                    RowSpacing = 0
                };
                // When Ticker is null or empty, the first column shows Reference instead.
                labelGrid.Children.Add(CreateLabel(string.IsNullOrEmpty(detail.Ticker)? detail.Reference : detail.Ticker, true), 0, 0);
                // Missing quantity, price or amount values are shown as "-" rather than 0, unlike
                // the footer totals.
                var quantity = detail.Quantity != null ? detail.Quantity.Value.ToString(SysVar.DecimalFormat) : "-";
                labelGrid.Children.Add(CreateLabel(hasInvestment ? detail.Number.ToString() : quantity, true, TextAlignment.End), 1, 0);
                var price = detail.Price != null ? detail.Price.Value.ToString(SysVar.DecimalFormat) : "-";
                // The date column is centred, while the numeric columns are right-aligned.
                labelGrid.Children.Add(CreateLabel(hasInvestment ? detail.Date : price, true, hasInvestment ? TextAlignment.Center : TextAlignment.End), 2, 0);
                labelGrid.Children.Add(CreateLabel(detail.Amount != null ? detail.Amount.Value.ToString(SysVar.IntegerFormat) : "-", true, TextAlignment.End), 3, 0);

                var cellLayout = new StackLayout
                {
                    BackgroundColor = ((counter++) % 2 == 0) ? UIHelper.GetUIColor("unEvenRowBackgroundColor") : Xamarin.Forms.Color.White,
                    Children = {
                        labelGrid
                    },
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(2)
                };
                tableLayout.Children.Add(cellLayout);
            }

            // Build totals section
            tableLayout.Children.Add(new StackLayout()
            {
                BackgroundColor = Xamarin.Forms.Color.FromHex("#8D8B90"),
                Children = {
                            new StackLayout {
                                // The label and amount sit at opposite ends of a horizontal row.
                                Orientation = StackOrientation.Horizontal,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                Padding = new Thickness(10,0),
                                Children = {
                                    new Label {
                                        HorizontalOptions = LayoutOptions.StartAndExpand,
                                        TextColor = Xamarin.Forms.Color.White,
                                        Text = totalString
                                    },
                                    new Label {
                                        HorizontalOptions = LayoutOptions.EndAndExpand,
                                        TextColor = Xamarin.Forms.Color.White,
                                        Text = string.Format("${0}",(amount ?? 0).ToString(SysVar.IntegerFormat))
                                    }
                                }
                            }
                        },
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(2)
            });

            // This second footer appears only on investment-style tables and shows investmentLabel
            // with the investment value.
            if (investment.HasValue)
            {
                tableLayout.Children.Add(new StackLayout()
                {
                    BackgroundColor = Xamarin.Forms.Color.FromHex("#606063"),
                    Children = {
                            new StackLayout {
                                Orientation = StackOrientation.Horizontal,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                Padding = new Thickness(10,0),
                                Children = {
                                    new Label {
                                        HorizontalOptions = LayoutOptions.StartAndExpand,
                                        TextColor = Xamarin.Forms.Color.White,
                                        Text = investmentLabel
                                    },
                                    new Label {
                                        HorizontalOptions = LayoutOptions.EndAndExpand,
                                        TextColor = Xamarin.Forms.Color.White,
                                        Text = string.Format("${0}",investment.Value.ToString(SysVar.IntegerFormat))
                                    }
                                }
                            }
                        },
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(2)
                });
            }

            // Each table gets its own ScrollView, so one page holds one scroll view per entry that
            // has details.
            var scrollView = new ScrollView
            {
                Content = tableLayout
            };
            return scrollView;
        }

        /// <summary>
        /// Builds a single table cell. The bold flag also forces black text, while non-bold labels
        /// keep the default colour and weight.
        /// </summary>
        private Label CreateLabel(string text, bool bold, TextAlignment horizontalTextAlignment = TextAlignment.Start)
        {
            Label label = new Label
            {
                Text = text,
                HorizontalTextAlignment = horizontalTextAlignment
            };

            if (bold)
            {
                label.FontAttributes = FontAttributes.Bold;
                label.TextColor = Xamarin.Forms.Color.Black;
            }
            return label;
        }
    }
}
