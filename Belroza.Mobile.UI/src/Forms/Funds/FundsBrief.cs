/*
 * Shows a fund operations menu of two tappable rows, one for subscription requests and one for
 * redemption requests, each built by the same row helper. Tapping a row passes a page key to
 * App.SetPage, which handles the navigation. The rows are stacked vertically below the base page's
 * noConnectionLayout.
 */
using Belroza.Mobile.UI.BaseHelpers;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.Forms.Funds
{
    public class FundsBrief : BaseContentPage
    {
        public FundsBrief()
        {
            // The tab icon points at a transparent Android colour resource, so it draws no visible
            // image.
            Icon = new FileImageSource { File = "@android:color/transparent" };
            BackgroundColor = UIHelper.GetBackground();

            var container = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 5,
                Padding = new Thickness(10, 10),
                Children = {noConnectionLayout}
            };

            TapGestureRecognizer purchaseTapGesture = new TapGestureRecognizer();
            purchaseTapGesture.Tapped += (sender, args) =>
            {
                // The subscription row opens the page keyed "DiaryResult". The key string must
                // match a key that App.SetPage recognises.
                App.SetPage("DiaryResult");
            };

            StackLayout purchaseButton = CreateBriefLayout("suscripcion.png", "Solicitud de Suscripción", "#498CC7", purchaseTapGesture);
            container.Children.Add(purchaseButton);

            TapGestureRecognizer saleTapGesture = new TapGestureRecognizer();
            saleTapGesture.Tapped += (sender, args) =>
            {
                // The redemption row opens the page keyed "StockResult".
                App.SetPage("StockResult");
            };

            StackLayout saleButton = CreateBriefLayout("rescate.png", "Solicitud de Rescate", "#EC7E23", saleTapGesture);
            container.Children.Add(saleButton);

            Content = container;
        }

        /// <summary>
        /// Each row is an icon, a header tinted from colorHex (for example "#498CC7" for
        /// subscription), and a trailing arrow image. colorHex must be a string that Color.FromHex
        /// can parse.
        /// </summary>
        private StackLayout CreateBriefLayout(string icon, string header, string colorHex, TapGestureRecognizer tapGesture, bool doAction = true)
        {
            var layout = new StackLayout
            {
                BackgroundColor = Color.White,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(10),
                Spacing = 5,
                Children =
                {
                    new Image {Source=icon, HeightRequest = 60, HorizontalOptions = LayoutOptions.Start},
                    new Label
                    {
                        Text = header,
                        TextColor = Color.FromHex(colorHex),
                        FontSize = 14,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand
                    },
                    new Image {Source= "flecha_vin.png", HeightRequest = 60, HorizontalOptions = LayoutOptions.End }
                }
            };
            // When doAction is false, the tap gesture is not attached and the row only displays.
            // Both callers here keep the default of true.
            if (doAction)
                layout.GestureRecognizers.Add(tapGesture);
            return layout;
        }
    }
}
