/*
 * Base page that other screens derive from. It builds a busy spinner whose visibility follows the
 * page's IsBusy flag, and a hidden red banner with the no-connection text. It looks up texts, UI
 * values and colors in a section named after the concrete page type, and it has a hook that opens
 * the prices hub connection. Subclasses place FormActivityIndicator and noConnectionLayout in
 * their own layouts, then toggle IsBusy or the banner's IsVisible. NoConnection and Connection are
 * virtual so pages can react to connectivity changes.
 */
using System.Threading.Tasks;
using Belroza.Mobile.Services.Helpers;
using Belroza.Mobile.Services.Settings;
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Mobile.UI.Connectivity;
using Belroza.Model.Prices;
using Xamarin.Forms;

namespace Belroza.Mobile.UI
{
    public class BaseContentPage : ContentPage
    {
        /// <summary>
        /// The page owns this spinner, but it only appears once a subclass adds it to its layout.
        /// </summary>
        internal ActivityIndicator FormActivityIndicator; 
        /// <summary>
        /// No connection layout
        /// </summary>
        public Layout noConnectionLayout;

        public BaseContentPage()
        {
            //Creo el loading
            this.FormActivityIndicator = new ActivityIndicator();

            //Creo el layout de no connection.
            noConnectionLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = UIHelper.GetDangerRed(),
                Children =
                {
                    new Label
                    {
                        HorizontalOptions = LayoutOptions.Center,
                        HorizontalTextAlignment = TextAlignment.Center,
                        TextColor = Color.White,
                        Text = SysVar.GetText("general", "noConnectionMessage")
                    }
                },
                IsVisible = false
            };

            // IsRunning stays true for the page's lifetime and only visibility changes, through
            // the IsBusy binding below, so setting IsBusy alone shows or hides it.
            this.FormActivityIndicator.IsRunning = true;
            this.FormActivityIndicator.IsEnabled = true;
            this.FormActivityIndicator.BindingContext = this;
            this.FormActivityIndicator.Color = UIHelper.GetPrimaryColor();
            this.FormActivityIndicator.SetBinding(IsVisibleProperty, nameof(IsBusy));
        }

        public string GetText(string code)
        {
            // The section is the runtime type name run through ToCamelCase, so each subclass reads
            // from its own section while sharing this method.
            return SysVar.GetText(this.GetType().Name.ToCamelCase(), code);
        }

        public string GetUIProperty(string code)
        {
            return SysVar.GetUI(this.GetType().Name.ToCamelCase(), code);
        }

        public Color GetUIColor(string code)
        {
            return UIHelper.GetUIColor(this.GetType().Name.ToCamelCase(), code);
        }

        public string GetGeneralText(string code)
        {
            return SysVar.GetText("general", code);
        }

        internal virtual void NoConnection()
        {
            // The default does nothing; a page that shows noConnectionLayout overrides it.
            return;
        }

        internal virtual async Task Connection()
        {
            // The connection is opened and both stock handlers are registered only when no
            // connection exists, so calling this again while connected does not attach the
            // handlers a second time. Both events feed the same StockPrices.UpdateStockResult.
            if (!SignalRClient.IsConnected())
            {
                await SignalRClient.StablishConnection(SysVar.GetUrl("pricesHub"));
                SignalRClient.On<Stock>("sendStock", StockPrices.UpdateStockResult);
                SignalRClient.On<Stock>("sendStartStock", StockPrices.UpdateStockResult);
            }
        }
    }
}
