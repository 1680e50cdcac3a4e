/*
 * Builds the balance and valued-holdings query page. When the account number is 0, it sends the
 * user to the account change page. Otherwise it calls the inherited Initialize, and CreateView,
 * CreateHeader and CreateFooter override base members that receive the query model. CreateView
 * first copies tradeable assets into the shared App.Holdings list. It then renders one panel per
 * total detail, plus a chart fed with the same names, colors and amounts. GetPanelSetting maps
 * each detail type to an icon, a color from AccountBriefHelper and a tap target, so a type's panel
 * and chart slice share one color.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belroza.Mobile.Services.Settings;
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Mobile.UI.Forms.User.StockAccount;
using Belroza.Mobile.UI.Models.General;
using Belroza.Mobile.UI.Models.Queries;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Belroza.Mobile.UI.Forms.Queries.AccountBrief
{
    /// <summary>
    /// Define la página de saldo y tenencia valorizada.
    /// </summary>
    public class AccountBrief : BaseQueryPage<AccountBriefModel>
    {
        /// <summary>
        /// Constructor Class.
        /// </summary>
        public AccountBrief()
        {
            Title = "Saldo y Tenencia Valorizada";
            SysVarUrl = "SaldoTenenciaValorizada";

            Icon = "@android:color/transparent";
        }
        /// <summary>
        /// Al mostrarse la página
        /// </summary>
        protected override async void OnAppearing()
        {

            // An account number of 0 means no account is selected. The user is pushed to the
            // account change page and no query is run, so data loads only on a later appearance
            // with an account set.
            if (App.AppInfo.AccountNumber == 0)
            {
                await Navigation.PushAsync(new StockAccountChangePage());
            }
            else
            {
                await Initialize();
            }
        }


        /// <summary>
        /// Crea la vista del tema
        /// </summary>
        internal override async Task<View> CreateView(AccountBriefModel model)
        {

            // Holdings are synced before the error check, so App.Holdings is updated even when the
            // error dialog follows. The loop is skipped only when Header is null.
            if (model.Header != null)
            {
                foreach (var item in model.Header.Assets)
                {
                    await UpdateHolding(item);
                }
            }



            // noConnectionLayout is not declared in this class. It is placed first so it precedes
            // the panels and is still present on the error path.
            var mainLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = UIHelper.GetBackground(),
                Orientation = StackOrientation.Vertical,
                Spacing = 5,
                Padding = new Thickness(10, 5),
                Children = { noConnectionLayout },
                Margin = new Thickness(0, 0, 0, 10)

            };

            // When the model has an error description or no header, the alert is shown and only
            // the bare layout is returned, with no panels or chart.
            if (model.Error != null && !string.IsNullOrEmpty(model.Error.Descripcion) || model.Header == null)
            {
                // The generic queryError text is used when the branch was taken because Header is
                // null while the error description is empty or Error is null.
                ShowDialog(string.IsNullOrEmpty(model.Error?.Descripcion) ? GetGeneralText("queryError") : model.Error.Descripcion);
                return mainLayout;
            }

            var list = new List<ChartData>();

            // Each total detail yields one panel and one chart entry with the same name, color and
            // value, so panels and chart slices correspond one to one and in order.
            foreach (var item in model.Header.Totals.Details)
            {
                var tapGesture = new TapGestureRecognizer();

                var panelSettings = GetPanelSetting(item.Type, model);

                // The handler is wired for every detail, but it only reacts if CreateBriefLayout
                // attaches the gesture, which happens only when DoAction is true.
                tapGesture.Tapped += panelSettings.Event;

                // A missing amount is shown and charted as 0.
                var value = item.Amount ?? 0;

                var briefLayout = CreateBriefLayout(
                     panelSettings.Source,
                     item.Name,
                     value,
                     panelSettings.Color,
                     tapGesture,
                     panelSettings.DoAction);

                mainLayout.Children.Add(briefLayout);

                list.Add(new ChartData { Color = panelSettings.Color, Name = item.Name, Value = value });

            }

            // chart
            mainLayout.Children.Add(UIHelper.GetChart("Tenencia", list));

            return mainLayout;

        }

        /// <summary>
        /// This method is async void and is called without await. CreateView therefore returns the
        /// bare layout before the alert appears.
        /// </summary>
        private async void ShowDialog(string message)
        {
            // The alert is marshalled back to the main thread from a background task, because
            // DisplayAlert must run on the UI thread.
            await Task.Run(() =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DisplayAlert("Anular", message, "Aceptar", "Cancelar");
                });
            });
        }

        private StackLayout CreateBriefLayout(
            string icon,
            string header,
            decimal value,
            string colorHex,
            TapGestureRecognizer tapGesture,
            bool doAction)
        {
            // The number format comes from client settings. A negative value is drawn in the
            // danger red, and zero or positive values use the default color.
            var decimalFormat = SysVar.GetClient("decimalStringFormat");

            var mainLayout = new StackLayout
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
                        HeightRequest = 60
                    },
                    new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,
                        VerticalOptions = LayoutOptions.Start,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        Children =
                        {
                            new Label
                            {
                                Text = header,
                                TextColor = Color.FromHex("#9B9B9A"),
                                FontSize = 12,
                                HorizontalOptions = LayoutOptions.Center
                            },
                            new Label
                            {
                                Text = value.ToString(decimalFormat),
                                TextColor = value < 0 ? UIHelper.GetDangerRed() : Color.Default,
                                FontSize = 20,
                                HorizontalOptions = LayoutOptions.Center,
                                FontAttributes = FontAttributes.Bold
                            }

                        }

                    },

                }
            };

            // Only actionable panels get the arrow image and the tap recognizer. Other panels
            // render the same icon, name and value but do not respond to taps.
            if (doAction)
            {
                mainLayout.Children.Add(new Image
                {
                    Source = "flecha_vin.png",
                    HorizontalOptions = LayoutOptions.End,
                    HeightRequest = 60
                });

                mainLayout.GestureRecognizers.Add(tapGesture);
            }

            return mainLayout;
        }

        /// <summary>
        /// This method contains no awaits, so it completes synchronously even though CreateView
        /// awaits it for each asset in turn.
        /// </summary>
        private async Task UpdateHolding(AccountBriefItem item)
        {
            // Only assets with Tradeable of 1 or more and a nonzero quantity are synced. A zero or
            // null quantity leaves any existing holding untouched rather than removing it.
            // Example: ticker X with Quantity 100 and Tradeable 2 overwrites the matching
            // holding's Quantity with 100, or appends a new Holding if none matches.
            if (item.Tradeable >= 1 && item.Quantity != null && item.Quantity != 0)
            {
                // Matching is by exact ticker. If the list holds duplicates, only the first match
                // is updated.
                var holding = App.Holdings.FirstOrDefault(x => x.Ticker == item.Ticker);

                var isNew = false;

                if (holding == null)
                {
                    isNew = true;
                    holding = new Holding();
                }

                holding.Ticker = item.Ticker;
                holding.Quantity = item.Quantity;
                holding.Multiplier = item.Multiplier;
                holding.Type = item.Tradeable;


                // An existing holding is mutated in place inside the shared list. A new one is
                // appended only after all its fields are set.
                if (isNew)
                {
                    App.Holdings.Add(holding);
                }

            }

        }



        internal override View CreateHeader(AccountBriefModel model)
        {
            // An empty layout is returned, so this page contributes no header content.
            return new StackLayout();
        }

        internal override View CreateFooter(AccountBriefModel model)
        {
            // This method reads Header.Totals.Total, so it needs a model whose Header is non-null.
            // The "$" is prepended to the client decimal format string.
            var decimalFormat = SysVar.GetClient("decimalStringFormat");

            // Layout total
            var mainLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = UIHelper.GetBackgroundHeader(),
                Padding = new Thickness(30, 20),
                Children =
                {
                    new Label
                    {
                        TextColor = UIHelper.GetBackgroundHeaderContrast(),
                        FontSize = 20,
                        HorizontalOptions = LayoutOptions.Start,
                        Text = "TOTAL",
                        FontAttributes = FontAttributes.Bold
                    },
                    new Label
                    {
                        TextColor = UIHelper.GetBackgroundHeaderContrast(),
                        FontSize = 20,
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        Text = model.Header.Totals.Total.ToString("$"+ decimalFormat),
                        FontAttributes = FontAttributes.Bold
                    }
                }
            };

            return mainLayout;

        }

        private bool CheckQuantity(decimal? dec)
        {
            return dec != null && dec != 0;
        }

        /// <summary>
        /// Crea label loto
        /// </summary>
        private ContentView CreateLabel(string text, TextAlignment textAlignment, bool bold = false, Color? textColor = null, Color? bgColor = null)
        {
            // The shared helper builds the label, which is wrapped in a ContentView to add 2 units
            // of horizontal padding.
            var label = UIHelper.CreateLabel(text, textAlignment, bold, textColor, bgColor);
            var content = new ContentView { Padding = new Thickness(2, 0), Content = label };
            // The background is repeated on the container so the padding strip matches the label's
            // color.
            if (bgColor.HasValue)
            {
                content.BackgroundColor = bgColor.Value;

            }

            return content;
        }

        private AccountBriefPanelSetting GetPanelSetting(int type, AccountBriefModel model)
        {

            // A fresh setting is built for each detail, so each panel gets its own Event handler
            // list.
            var setting = new AccountBriefPanelSetting();

            int lastType = 12;

            string iconsFormat = "AccountBriefIcons{0}.png";



            // Types up to 11 use their own icon and color, and higher types share icon 12 and
            // GetColor(12). Example: type 14 gets AccountBriefIcons12.png and "#F7A800" from the
            // GetColors dictionary.
            setting.Source = type <= 11 ? string.Format(iconsFormat, type) : string.Format(iconsFormat, lastType);
            setting.Color = type > 11 ? AccountBriefHelper.GetColor(lastType) : AccountBriefHelper.GetColor(type);

            if (type > 12)
            {
                if (lastType < 16)
                {
                    lastType += 1;
                }
            }

            // Types 1–9 open the detail page with the same model, type 10 opens the account
            // statement, and 11 and above open the dollar statement. Types of 0 or below get no
            // handler, so DoAction stays false and the panel is not tappable.
            if (type >= 1 && type <= 9)
            {
                setting.Event += (sender, args) =>
                {
                    App.SetPage("AccountBriefDetail", model);
                };

                setting.DoAction = true;
            }

            if (type == 10)
            {
                setting.Event += (sender, args) =>
                {
                    App.SetPage("AccountStatement");
                };
                setting.DoAction = true;
            }

            if (type >= 11)
            {
                setting.Event += (sender, args) =>
                {
                    App.SetPage("AccountStatementDollar", false);
                };
                setting.DoAction = true;
            }

            return setting;
        }

    }
}
