/*
 * Builds a results page for one account's investment analysis over a date range chosen with two
 * pickers. The constructor seeds param with the account number and both picker dates as dd/MM/yyyy
 * strings. Each date change posts RefreshData to the main thread, which rebuilds param and awaits
 * GetExternalData only when the range really differs. CreateView and CreateFooter turn the
 * returned model into views, and both index model.Header.Totals directly, so they need at least
 * five entries. Each visible panel gets its icon, arrow flag and tap handler from GetPanelSetting,
 * and a tap pushes a detail page with that panel's totals and the parsed date range.
 */
using Belroza.Mobile.Services.Settings;
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Mobile.UI.Models;
using Belroza.Mobile.UI.Models.Queries;
using Belroza.Mobile.UI.Models.Queries.Results;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.Forms.Queries.Results
{
    public class InvestmentAnalysis : Belroza.Mobile.UI.BaseHelpers.BaseQueryPage<InvestmentAnalysisModel>
    {
        /// <summary>
        /// The default range runs from the first of January of the current year to today. Both
        /// pickers are shown and read back as dd/MM/yyyy.
        /// </summary>
        public DatePicker endDatePicker = new DatePicker
        {
            Date = DateTime.Now,
            HorizontalOptions = LayoutOptions.Start,
            Format = "dd/MM/yyyy"
        };
        /// <summary>
        /// Guards RefreshData. It stays true until SetDatePickersAction has attached both
        /// DateSelected handlers.
        /// </summary>
        private bool Loading = true;
        public DatePicker startDatePicker = new DatePicker
        {
            Date = new DateTime(DateTime.Now.Year, 1, 1),
            Format = "dd/MM/yyyy"
        };
        public InvestmentAnalysis()
        {
            HasCustomTitle = true;
            Title = "Análisis de Inversión";
            SysVarUrl = "AnalisisInversionGlobal";
            Icon = "@android:color/transparent";
            // param[1] and param[2] hold the start and end dates as strings. RefreshData compares
            // the pickers against these exact strings to decide whether a reload is needed.
            param = new object[] { App.AppInfo.AccountNumber, startDatePicker.Date.ToString("dd/MM/yyyy"), endDatePicker.Date.ToString("dd/MM/yyyy") };
            // The title panel shows the account number and, when selected, switches to the
            // ResultsBrief page.
            CustomTitle = UIHelper.CreatePanelSelector($"Comitente Nro. {App.AppInfo.AccountNumber}", (s, e) =>
            {
                App.SetPage("ResultsBrief");
            }, true);
            SetDatePickersAction();
        }

        protected override async void OnAppearing()
        {
            // Runs on every appearance, so each return to the page awaits the base page's
            // Initialize again.
            await Initialize();
        }


        private void SetDatePickersAction()
        {
            startDatePicker.DateSelected += (sender, args) =>
            {
                // RefreshData is posted to the main thread, so rebuilding param and the reload
                // that follows run there rather than in the picker callback.
                Device.BeginInvokeOnMainThread(RefreshData);
            };
            endDatePicker.DateSelected += (sender, args) =>
            {
                Device.BeginInvokeOnMainThread(RefreshData);
            };
            Loading = false;
        }

        /// <summary>
        /// Returns without reloading while Loading is set, or when both picker dates, formatted as
        /// dd/MM/yyyy, equal the strings already in param. Otherwise it rebuilds param with the
        /// same account number and the new dates before GetExternalData runs, so the reload sees
        /// the new range.
        /// </summary>
        private async void RefreshData()
        {
            if (Loading)
                return;
            if (param != null)
                if (param[1].ToString() == startDatePicker.Date.ToString("dd/MM/yyyy"))
                    if (param[2].ToString() == endDatePicker.Date.ToString("dd/MM/yyyy"))
                        return;
            param = new object[] { App.AppInfo.AccountNumber, startDatePicker.Date.ToString("dd/MM/yyyy"), endDatePicker.Date.ToString("dd/MM/yyyy") };
            await GetExternalData();
        }

        internal override async Task<View> CreateView(InvestmentAnalysisModel model)
        {
            var culture = CultureInfo.InvariantCulture;
            // Totals[0] and Totals[4] carry the period's start and end dates as dd/MM/yy strings.
            // ParseExact throws if either has another shape, and fewer than five totals throws on
            // the index.
            var startDate = DateTime.ParseExact(model.Header.Totals[0].Date, "dd/MM/yy", culture);
            var endDate = DateTime.ParseExact(model.Header.Totals[4].Date, "dd/MM/yy", culture);
            // Every open DiaryResult page refreshes its holdings whenever this view is rebuilt.
            // The cast assumes each page registered under that name is a DiaryResult.
            if (App.Pages.Any(x => x.Name == "DiaryResult"))
                foreach (var prevPage in App.Pages.Where(x => x.Name == "DiaryResult"))
                    ((DiaryResult) prevPage.Page).UpdateHolding();
            // The picker panel comes first, then a column hosting the base page's error, date,
            // no-connection and activity views. The total panels are appended below these.
            var layout = new StackLayout
            {
                Children =
                {
                    UIHelper.CreateFromDateToDatePanel(startDatePicker, endDatePicker),
                    new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        BackgroundColor = UIHelper.GetBackground(),
                        Spacing = 15,
                        Children =
                        {
                            ErrorLabel,
                            DateLabel,
                            noConnectionLayout,
                            FormActivityIndicator
                        }
                    }
                }
            };
            // index follows the position in Totals only up to the fifth entry. Positions 0 and 3
            // become single-amount panels, and 1 is skipped because its amount appears inside
            // panel 2. At 4 the loop continues without incrementing, so the fifth entry and any
            // after it get no panel. With five totals the page shows three panels: 0, 2 (with 1)
            // and 3.
            var index = 0;
            foreach (var detail in model.Header.Totals)
            {
                var details = new List<InvestmentTotals> { detail };
                if (index == 1)
                {
                    index++;
                    continue;
                }
                if (index == 2)
                    details.Add(model.Header.Totals[index-1]);

                var tapGesture = new TapGestureRecognizer();
                // This also runs for position 4 before that entry is skipped, so it still stamps
                // IconNumber on it.
                var panelSetting = GetPanelSetting(index, details, startDate, endDate);
                tapGesture.Tapped += panelSetting.Event;

                // A null amount is shown as zero, and negative single amounts are drawn red.
                var amount = detail.Amount ?? decimal.Zero;
                var header = string.Empty;
                View viewControl = null;
                if (index == 0 || index == 3)
                {
                    viewControl = new Label
                    {
                        Text = amount.ToString(SysVar.IntegerFormat),
                        TextColor = amount < 0
                            ? UIHelper.GetDangerRed()
                            : Color.Default,
                        FontSize = 20,
                        HorizontalOptions = LayoutOptions.Center,
                        FontAttributes = FontAttributes.Bold
                    };
                    header = $"{detail.Name} {detail.Date}";
                }
                if (index == 2)
                {
                    // Totals[1] is drawn red when negative and green otherwise, including zero.
                    // The second line always uses the panel-2 orange.
                    var increases = model.Header.Totals[1].Amount ?? decimal.Zero;
                    viewControl = new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,
                        Children =
                        {
                            new Label
                            {
                                Text = $"{model.Header.Totals[1].Name} {increases.ToString(SysVar.IntegerFormat)}",
                                TextColor = increases < 0
                                    ? UIHelper.GetDangerRed()
                                    : UIHelper.GetSuccessGreen(),
                                FontSize = 12,
                                HorizontalOptions = LayoutOptions.Center,
                                FontAttributes = FontAttributes.Bold
                            },
                            new Label
                            {
                                Text = $"{detail.Name} {amount.ToString(SysVar.IntegerFormat)}",
                                TextColor = Color.FromHex("#E97017"),
                                FontSize = 12,
                                HorizontalOptions = LayoutOptions.Center,
                                FontAttributes = FontAttributes.Bold
                            }
                        }
                    };
                    header = "INCREMENTOS/DECREMENTOS";
                }
                if(index == 4)
                    continue;
                // DoAction decides whether the row gets an arrow and the tap gesture. Rows without
                // it are display only.
                var detailLayout = CreateBriefLayout(panelSetting.Source, header, viewControl, panelSetting.Color, tapGesture, panelSetting.DoAction);
                layout.Children.Add(detailLayout);
                index++;
            }
            return layout;
        }

        /// <summary>
        /// Lays out one horizontal row: the icon image, then a column with the grey header above
        /// the given control. Only when doAction is true is an arrow appended and the tap gesture
        /// attached to the whole row, so tapping anywhere on the row fires the handler.
        /// </summary>
        private StackLayout CreateBriefLayout(string icon, string header, View control, string colorHex, TapGestureRecognizer tapGesture, bool doAction)
        {
            var decimalStringFormat = SysVar.GetClient("decimalStringFormat");
            var layout = new StackLayout
            {
                BackgroundColor = Color.White,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10),
                Spacing = 5,
                Children =
                {
                    new Image
                    {
                        Source = icon,
                        HorizontalOptions = LayoutOptions.Start,
                        HeightRequest = 60,
                    },
                    new StackLayout
                    {
                        VerticalOptions = LayoutOptions.Start,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Orientation = StackOrientation.Vertical,
                        Children =
                        {
                            new Label
                            {
                                Text = header,
                                TextColor = Color.FromHex("#9B9B9A"),
                                FontSize = 12,
                                HorizontalOptions = LayoutOptions.Center
                            },
                            control
                        }
                    }
                }
            };
            if (doAction)
            {
                layout.Children.Add(new Image()
                {
                    Source = "flecha_vin.png",
                    HorizontalOptions = LayoutOptions.End,
                    HeightRequest = 60
                });
                layout.GestureRecognizers.Add(tapGesture);
            }
            return layout;
        }

        internal override View CreateHeader(InvestmentAnalysisModel model)
        {
            // No header content; the header area gets an empty layout.
            return new StackLayout();
        }

        internal override View CreateFooter(InvestmentAnalysisModel model)
        {
            // Totals[4] is the closing figure for the period. The footer is green only when it is
            // strictly above zero, so zero and negative values show red.
            var itemValue = model.Header.Totals[4].Amount ?? decimal.Zero;
            var layout = new StackLayout
            {
                Padding = new Thickness(30, 20),
                BackgroundColor = itemValue > decimal.Zero
                    ? UIHelper.GetSuccessGreen()
                    : UIHelper.GetDangerRed(),
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new Label
                    {
                        TextColor = UIHelper.GetBackgroundHeaderContrast(),
                        FontSize = 20,
                        HorizontalOptions = LayoutOptions.Start,
                        Text = model.Header.Totals[4].Name,
                        FontAttributes = FontAttributes.Bold
                    },
                    new Label
                    {
                        TextColor = UIHelper.GetBackgroundHeaderContrast(),
                        FontSize = 20,
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        Text = itemValue.ToString("$" + SysVar.IntegerFormat),
                        FontAttributes = FontAttributes.Bold
                    }
                }
            };
            return layout;
        }

        private ContentView CreateLabel(string text, TextAlignment textAlignment, bool bold = false,
            Color? textColor = null, Color? bgColor = null)
        {
            // Wraps a UIHelper label in a ContentView with 2 units of horizontal padding. When
            // bgColor is given, the wrapper takes it too, so the padding matches the label's
            // background.
            var label = UIHelper.CreateLabel(text, textAlignment, bold, textColor, bgColor);
            var contentView = new ContentView
            {
                Padding = new Thickness(2, 0),
                Content = label
            };

            if (bgColor != null)
                contentView.BackgroundColor = bgColor.Value;
            return contentView;
        }

        private AccountBriefPanelSetting GetPanelSetting(int type, List<InvestmentTotals> model, DateTime startDate,
            DateTime endDate)
        {
            // Builds the icon, color, arrow flag and tap handler for the panel at position type.
            // Types 0, 2 and 3 are marked actionable and get fixed colors in place of GetColor's.
            // Other types get the yellow color and no arrow.
            var setting = new AccountBriefPanelSetting();
            var imgBaseName = "investmentAnalysis{0}.png";
            // The icon name embeds the position; for example, type 2 gives
            // investmentAnalysis2.png.
            setting.Source = string.Format(imgBaseName, type);
            setting.Color = GetColor(type);
            switch (type)
            {
                case 0:
                    setting.Event += (sender, args) =>
                    {
                        App.SetPage("AccountStatement");
                    };
                    setting.DoAction = true;
                    setting.Color = "#F7B817";
                    break;
                case 2:
                    setting.Event += (sender, args) =>
                    {
                        App.SetPage("AccountStatement");
                    };
                    setting.DoAction = true;
                    setting.Color = "#E97017";
                    break;
                case 3:
                    setting.Event += (sender, args) =>
                    {
                        App.SetPage("AccountStatement");
                    };
                    setting.DoAction = true;
                    setting.Color = "#498CC7";
                    break;
                default:
                    setting.Color = "#F7B817";
                    break;
            }
            // Stamps the panel position on the first total in the list, which for panel 2 is
            // Totals[2], not Totals[1].
            model.First().IconNumber = type;
            // This assignment sets the handler that CreateView attaches to the tap. It pushes
            // InvestmentAnalisisDetail with this panel's totals and the start and end dates parsed
            // from the model.
            setting.Event = (sender, args) => Navigation.PushAsync(
                new InvestmentAnalisisDetail(new ResultsDetailModel
                {
                    Details = model,
                    StartDate = startDate,
                    EndDate = endDate
                }));
            return setting;
        }

        /// <summary>
        /// Maps a panel position to a hex color. Positions 0 and 1 share a value, and anything from
        /// 3 up falls through to the default.
        /// </summary>
        private static string GetColor(int type)
        {
            switch (type)
            {
                case 0:
                    return "#F7B817";
                case 1:
                    return "#F7B817";
                case 2:
                    return "#498CC7";
                default:
                    return "#36B07A";
            }
        }
    }
}
