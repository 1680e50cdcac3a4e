/*
 * Displays a menu of results queries as tappable cards, each opening a page through App.SetPage
 * with a page key. The daily result and purchase-price result cards are always shown. The global
 * investment card is added only when the client setting "availableAnalisisInversionGlobal" equals
 * exactly "True", so any other value or casing hides it.
 */
using Belroza.Mobile.UI.BaseHelpers;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.Forms.Queries.Results
{
    public class ResultsBrief : BaseContentPage
    {
        public ResultsBrief()
        {
            Title = "Consultas de Resultados";
            Icon = "@android:color/transparent";

            BackgroundColor = UIHelper.GetBackground();

            StackLayout mainLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 5,
                Padding = new Thickness(10, 10),
            };
            // This is added before the cards, so it appears above them.
            mainLayout.Children.Add(noConnectionLayout);

            // Each card gets its own recognizer and handler; adding a handler to the previous
            // recognizer would make one tap open more than one page.
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (sender, args) =>
            {
                App.SetPage("DiaryResult");
            };

            var column = CreateBriefLayout("res_dia.png", "Resultado del Día", "#498CC7", tapGestureRecognizer, true);
            mainLayout.Children.Add(column);


            tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (sender, args) =>
            {
                App.SetPage("StockResult");
            };

            column = CreateBriefLayout("prec_comp.png", "Resultado Prec. Cpra.", "#EC7E23", tapGestureRecognizer, true);
            mainLayout.Children.Add(column);

            // This is a case-sensitive string comparison against the stored setting.
            if (Services.Settings.SysVar.GetClient("availableAnalisisInversionGlobal") == "True")
            {
                tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += (sender, args) =>
                {
                    App.SetPage("InvestmentAnalysis");
                };

                column = CreateBriefLayout("inv_glob.png", "Inversión Global", "#4DAF83", tapGestureRecognizer, true);
                mainLayout.Children.Add(column);
            }

            Content = mainLayout;
        }

        /// <summary>
        /// Builds one card with an icon, a coloured title and an arrow image. The tap gesture is
        /// attached only when doAction is true; otherwise the card is display-only, and the default
        /// is false. Every call in this page passes true.
        /// </summary>
        private StackLayout CreateBriefLayout(string icon, string header, string colorHex, TapGestureRecognizer tapGesture, bool doAction = false)
        {
            var column = new StackLayout
            {
                BackgroundColor = Xamarin.Forms.Color.White,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(10),
                Spacing = 5,
                Children = {
                    new Image
                    {
                        Source = icon,
                        HorizontalOptions = LayoutOptions.Start,
                        HeightRequest = 60
                    },
                    new Label
                    {
                        Text = header,
                        TextColor = Xamarin.Forms.Color.FromHex(colorHex),
                        FontSize = 14,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand
                    },
                    new Image
                    {
                        Source = "flecha_vin.png",
                        HorizontalOptions = LayoutOptions.End,
                        HeightRequest = 60
                    }
                }
            };
            if (doAction)
                column.GestureRecognizers.Add(tapGesture);
            return column;
        }
    }
}
