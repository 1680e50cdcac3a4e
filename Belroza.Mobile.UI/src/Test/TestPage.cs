/*
 * Test screen with a button that posts a login request and reports the outcome in a status label.
 * The click handler sets the label, then Load raises IsBusy, which shows the inherited spinner
 * through its binding. Load awaits the request, which runs on the thread pool, and writes either a
 * done text or the general query error text before clearing IsBusy.
 */
using Xamarin.Forms;
using Belroza.Mobile.Services.Settings;
using Belroza.Mobile.Services.Helpers;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Belroza.Mobile.Services.Connectivity;
using Newtonsoft.Json;

namespace Belroza.Mobile.UI.Test
{
    public class TestPage : BaseContentPage
    {
        private Label statusLabel = new Label();
        public TestPage()
        {
            var loadButton = new Button { Text = "load data" };
            statusLabel.Text = "nada";

            loadButton.Clicked += async (sender, args) =>
            {
                statusLabel.Text = "pepe";
                await Load();
            };

            var stack = new StackLayout();
            // The inherited spinner only appears once it is added to a layout; after that, its
            // visibility follows IsBusy.
            stack.Children.Add(FormActivityIndicator);
            stack.Children.Add(loadButton);
            stack.Children.Add(statusLabel);
            this.Content = stack;
        }

        private async Task Load()
        {
            IsBusy = true;

            // A failed request or an answer that can't be read shows the query error instead.
            try
            {
                await LoadFromWebServer();

                statusLabel.Text = "Todo";
            }
            catch (System.Exception)
            {
                statusLabel.Text = GetGeneralText("queryError");
            }
            // This runs on both paths because the catch swallows every exception, so a failure
            // does not leave the spinner showing.
            IsBusy = false;

        }

        private Task<string> LoadFromWebServer()
        {
            return Task.Run(async () =>
            {
                var postParams = new FormUrlEncodedContent(new[]
{
                               new KeyValuePair<string, string>("id", "<ID>"),
                               new KeyValuePair<string, string>("usuario", "<USER>"),
                               new KeyValuePair<string, string>("pass", "<PASSWORD>")});

                var response = await ConnectionService.PostAsync(
                    url: SysVar.GetUrl("login"),
                    token: string.Empty,
                    parameters: postParams);

                // The login answer is deserialized and its Success flag is returned as text. A
                // body that does not parse throws here and ends up in Load's catch.
                return JsonConvert.DeserializeObject<Belroza.Mobile.Services.Security.UserResponse>(response).Success.ToString();
            });
        }
    }
}
