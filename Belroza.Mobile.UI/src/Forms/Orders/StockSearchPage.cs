/*
 * Lets the user search stocks by ticker and pick one to open an order page. A search posts the
 * current user's id and the entered ticker to the configured lookup URL, then fills the list with
 * "Ticker - Description" strings. Tapping a row closes this modal page and passes the text before
 * the first dash to App.SetOrderPage. The page's IsBusy flag is set around each search and drives
 * whether the activity indicator is visible.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using Belroza.Mobile.Services.Settings;
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Mobile.UI.Models.Orders;
using Belroza.Mobile.UI.UI;
using Belroza.Model.UI;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.Forms.Orders
{
    /// <summary>
    /// Class StockSearchPage.
    /// </summary>
    public class StockSearchPage : BaseContentPage
    {
        internal ActivityIndicator FormActivityIndicator = new ActivityIndicator();
        internal ListView StockListView = new ListView();

        /// <summary>
        /// Initializes a new instance of the <see cref="StockSearchPage"/> class.
        /// </summary>
        /// <param name="ticker">The ticker.</param>
        public StockSearchPage(string ticker)
        {
            FormActivityIndicator.IsRunning = true;
            FormActivityIndicator.IsEnabled = true;
            FormActivityIndicator.BindingContext = this;
            FormActivityIndicator.Color = UIHelper.GetPrimaryColor();
            // The indicator's binding context is the page, so it is shown exactly while the page's
            // IsBusy is true, which GetExternalData sets and resets.
            FormActivityIndicator.SetBinding(IsVisibleProperty, new Binding("IsBusy"));

            BaseButton searchBtn = new BaseButton(GetText("searchButton"), style: UIStyle.Warning);

            var textbox = new Entry { Placeholder = "Especie", HorizontalOptions = LayoutOptions.FillAndExpand, Text = ticker };


            var returnBtn = new BaseButton("Volver", UIStyle.Warning);
            returnBtn.Clicked += (sender, args) =>
            {
                Navigation.PopModalAsync();
            };

           

            // Reads the entry at click time, so a user edit of the prefilled ticker is what gets
            // searched.
            searchBtn.Clicked += (sender, args) => GetExternalData(textbox.Text);



            // define an event listener
            StockListView.ItemTapped += (sender, args) =>
            {
                Navigation.PopModalAsync();
                
                // Recovers the ticker from the displayed string: for "XYZ - Some name", Split
                // gives "XYZ " and Trim yields "XYZ".
                App.SetOrderPage(args.Item.ToString().Split('-')[0].Trim());

                
             };


            StockListView.VerticalOptions = LayoutOptions.FillAndExpand;

            Title = GetText("title");
            BackgroundColor = UIHelper.GetBackground();

            Content = new StackLayout
            {
                BackgroundColor = Color.White,
                Children =
                {

                    new StackLayout {
                        Padding = new Thickness(10, 10),
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Children = 
                        {
                            new StackLayout{
                                Orientation = StackOrientation.Horizontal,
                                Children = { textbox, searchBtn }
                            },

                            StockListView,

                            // ActivityIndicator
                            FormActivityIndicator,

                          

                            returnBtn

                        }
                    }

                }
            };


            // Runs the first search at once only when a ticker was passed in; otherwise the list
            // stays empty until the button is clicked.
            if(!string.IsNullOrEmpty(ticker))
                GetExternalData(ticker);
        }



        /// <summary>
        /// Gets the external data.
        /// </summary>
        /// <param name="ticker">The ticker.</param>
        private async void GetExternalData(string ticker)
        {
            IsBusy = true;

            // The request body is form-encoded with the current user's IdNumber and the searched
            // ticker.
            var values = new FormUrlEncodedContent(new[] {
              new System.Collections.Generic.KeyValuePair<string, string>("id", App.CurrentUser.IdNumber),
              new System.Collections.Generic.KeyValuePair<string, string>("ticker", ticker)
            });

            try
            {
                var response = await HttpRequestHelper.PostAsync<StockSearchModel>(SysVar.GetUrl("BuscarEspecie"), values);

                // A null response or result returns early, leaving any earlier list in place; the
                // finally block still clears IsBusy.
                if (response == null || response.Result == null) return;

                // Each result is shown as "Ticker - Description"; the ItemTapped handler depends
                // on this format to read the ticker back.
                StockListView.ItemsSource = response.Result.Select(x => $"{x.Ticker} - {x.Description}");
            }
            catch (Exception)
            {
                // A failed search clears the earlier results and says so.
                StockListView.ItemsSource = null;
                await DisplayAlert("Error", GetGeneralText("queryError"), "Aceptar");
            }
            finally
            {
                IsBusy = false;
            }


        }


    }
}
