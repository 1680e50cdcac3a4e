/*
 * Shows a chart page for a single ticker: a header panel whose handler closes the page, the form's
 * activity indicator, and a web view that loads a chart URL built from a configured template with
 * the current user's id, the ticker and the session token. The web view's navigation events switch
 * IsBusy on while a page loads and off once it has loaded.
 */
using System;
using Belroza.Mobile.Services.Settings;
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Mobile.UI.UI;
using Belroza.Model;
using Belroza.Model.UI;
using Xamarin.Forms;
using Belroza.Mobile.UI.Models.Prices;

namespace Belroza.Mobile.UI.Forms.Prices
{
    /// <summary>
    /// Vista del precio de un instrumento
    /// </summary>
    public class PriceChartPage : BaseContentPage
    {
        /// <summary>
        /// Price
        /// </summary>
        public StockModel StockPrice;

        /// <summary>
        ///     Ticker a mostrar
        /// </summary>
        private readonly string Ticker = String.Empty;

        /// <summary>
        /// This initial instance is discarded, because CreateForm assigns a new configured WebView
        /// before anything is laid out.
        /// </summary>
        WebView webView = new WebView();

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="ticker"></param>
        public PriceChartPage(string ticker)
        {
            // Ticker must be set before CreateForm runs, because both the panel title and the
            // chart URL read it.
            Ticker = ticker;
            CreateForm();
        }

        /// <summary>
        ///     Crea el formulario
        /// </summary>
        private void CreateForm()
        {
            BindingContext = this;
            
            var panelSelector = UIHelper.CreatePanelSelector(Ticker, (s, e) =>
            {
                // Closing the panel pops the top page off the modal navigation stack.
                Navigation.PopModalAsync();
            });

            // The "Chart" template is filled positionally: {0} gets the user id, {1} the ticker
            // and {2} the token.
            var url = string.Format(SysVar.GetUrl("Chart"), App.CurrentUser.IdNumber, Ticker, App.Token);
            webView = new WebView() { Source = url, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand, BackgroundColor = Color.Aquamarine, Margin = new Thickness(0) };
            webView.Navigating += (x,e) =>
            {
                // IsBusy is true from the start of each web navigation until the matching
                // Navigated event clears it.
                IsBusy= true;
            };
            webView.Navigated += (x, e) =>
            {
                IsBusy = false;
            };

            var symbolStack = new StackLayout {Padding = new Thickness(0), Margin = new Thickness(0), VerticalOptions = LayoutOptions.FillAndExpand};
            symbolStack.Children.Add(panelSelector);
            symbolStack.Children.Add(FormActivityIndicator);
            symbolStack.Children.Add(webView);
            Content = symbolStack;
        }
    }
}
