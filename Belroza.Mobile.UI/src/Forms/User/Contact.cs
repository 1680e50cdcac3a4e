/*
 * Builds a modal contact form whose send button passes the five field values to SendMessage, while
 * cancel pops the modal. SendMessage stops when any field is empty, then disables the send button,
 * sets IsBusy and picks Post or Get from the client setting "messageIsPost". Post sends
 * form-encoded fields with App.Token to the formatted "ContactUrl"; Get packs the fields as JSON
 * into the same URL template and sends a GET through HttpRequestHelper. On a true result an alert
 * is shown and the modal closes; a false result or an exception restores the button and shows a
 * failure text.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using Belroza.Mobile.Services;
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Mobile.UI.CustomControls;
using Belroza.Mobile.UI.Models.Queries;
using Belroza.Mobile.UI.Connectivity;
using System.Collections.Generic;
using Belroza.Mobile.Services.Settings;
using Belroza.Mobile.UI.Models.General;
using Belroza.Mobile.UI.UI;
using Belroza.Mobile.UI.Models.User;
using Belroza.Mobile.UI.Forms.Main;
using Belroza.Mobile.Services.Connectivity;

namespace Belroza.Mobile.UI.Forms.User
{
    class Contact : BaseContentPage
    {
        /// <summary>
        /// Shows validation and failure messages; SendMessage clears it at the start of each
        /// attempt.
        /// </summary>
        Label _resultLabel;
        /// <summary>
        /// Kept as a field so SendMessage can disable it during a send and enable it again
        /// afterwards.
        /// </summary>
        Button _sendButton;
        /// <summary>
        /// Set by GetProviderToken from the response of the "ProviderUrl" request.
        /// </summary>
        string Token { get; set; }

        public Contact()
        {
            _resultLabel = new Label();

            // An empty "backgroundColor" property falls back to transparent instead of being
            // parsed as hex.
            BackgroundColor = string.IsNullOrEmpty(GetUIProperty("backgroundColor")) ? Color.Transparent : Xamarin.Forms.Color.FromHex(GetUIProperty("backgroundColor"));

            var fontColor = Color.FromHex(GetUIProperty("fontColor"));

            CustomEditor query = new CustomEditor
            {
                HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
                VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
                TextColor = fontColor
            };

            Xamarin.Forms.Button sendButton = new Xamarin.Forms.Button
            {
                Text = "Enviar",
                TextColor = GetUIColor("logInButtonTextColor"),
                BackgroundColor = GetUIColor("logInButtonBackColor")
            };

            _sendButton = sendButton;
            // Each entry gets the font color as the raw property string, while the editor above
            // uses the parsed Color.
            var name = new CustomEntry(GetUIProperty("fontColor")) { Placeholder = "Nombre" };
            var lastname = new CustomEntry(GetUIProperty("fontColor")) { Placeholder = "Apellido" };
            var telephone = new CustomEntry(GetUIProperty("fontColor")) { Placeholder = "Teléfono", Keyboard = Keyboard.Telephone };
            var email = new CustomEntry(GetUIProperty("fontColor")) { Placeholder = "Correo electrónico", Keyboard = Keyboard.Email };
            // The lambda reads each control's Text at click time, so edits made after the page was
            // built are the values sent.
            sendButton.Clicked += (sender, args) => SendMessage(name.Text, lastname.Text, telephone.Text, email.Text, query.Text);

            Xamarin.Forms.Button cancelButton = new Xamarin.Forms.Button
            {
                Text = "Cancelar",
                TextColor = Color.White,
                BackgroundColor = UIHelper.GetDangerRed(),
            };

            cancelButton.Clicked += (sender, args) =>
            {
                // Cancelling pops this page from the modal stack without sending anything.
                Navigation.PopModalAsync();
            };

            StackLayout layout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(5),
                Children = {
                    new Label
                    {
                        Text = "Consultas",
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalTextAlignment = TextAlignment.Center,
                        FontSize = 25,
                        TextColor = fontColor
                    },
                    new Label {
                        Text = "Háganos llegar su consulta completando los campos del siguiente formulario y a la brevedad un representante se pondra en contacto con usted.",
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalTextAlignment = TextAlignment.Center,
                        FontSize = 12,
                        TextColor = fontColor
                    },
                    name,
                    lastname,
                    telephone,
                    email,
                    new Label
                    {
                        Text = "Consulta:",
                        TextColor = fontColor
                    },
                    query,
                    _resultLabel,
                    UIHelper.CreateSideBySideGrid(_sendButton, cancelButton)
                }
            };

            Content = layout;
        }

        /// <summary>
        /// async void because it runs from a click handler; exceptions inside the try are caught
        /// below, so none reaches the caller.
        /// </summary>
        private async void SendMessage(string name, string lastname, string telephone, string email, string message)
        {
            // Null or empty text in any field stops here, before the button is disabled, so the
            // user can correct it and resend. Whitespace-only text passes this check.
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(lastname) || string.IsNullOrEmpty(telephone) || string.IsNullOrEmpty(email) || string.IsNullOrEmpty(message))
            {
                _resultLabel.Text = "Debe completar todos los campos";
                return;
            }

            // Disabling the button and setting IsBusy keep a second click from starting another
            // send while this one is pending.
            _sendButton.IsEnabled = false;
            IsBusy = true;

            try
            {
                _resultLabel.Text = string.Empty;

                bool sent;
                // A missing setting converts to false and selects Get; a value that can't be read
                // as a Boolean throws inside the try, so the catch reports the send as failed.
                if(Convert.ToBoolean(SysVar.GetClient("messageIsPost")))
                {
                    // Post and Get are awaited, so the success alert shows only once the request
                    // went through.
                    sent = await Post(name, lastname, telephone, email, message);
                }
                else
                {
                    sent = await Get(name, lastname, telephone, email, message);
                }

                // Busy state and button are restored before the result check, so both the failure
                // return and the success path leave the page usable.
                IsBusy = false;
                _sendButton.IsEnabled = true;
                if (!sent)
                {
                    _resultLabel.Text = "No se pudo enviar el mensaje.";
                    return;
                }

                // The alert is awaited, so the modal closes only after the user taps "Volver".
                await DisplayAlert("Exito", "Mensaje enviado exitosamente.", "Volver");
                Navigation.PopModalAsync();
            }
            catch (Exception)
            {
                // Any exception from either request path ends here with the same state reset and
                // message as a false result.
                IsBusy = false;
                _sendButton.IsEnabled = true;
                _resultLabel.Text = "No se pudo enviar el mensaje.";
            }
        }

        /// <summary>
        /// Returns true when ConnectionService.PostAsync answers with non-empty text.
        /// </summary>
        async Task<bool> Post(string name, string lastname, string telephone, string email, string message)
        {
            // The "ContactUrl" template may take placeholders {0} to {4}, filled in the order
            // name, lastname, telephone, email, message, each escaped for the URL.
            string url = string.Format(SysVar.GetUrl("ContactUrl"), Uri.EscapeDataString(name), Uri.EscapeDataString(lastname), Uri.EscapeDataString(telephone), Uri.EscapeDataString(email), Uri.EscapeDataString(message));

            // The form body carries the name as "name lastname", the opposite order to Get, plus
            // three fixed fields: urlFrom, about and urlBack.
            var content = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("name", name + " "+lastname),
                new KeyValuePair<string, string>("telephone",telephone),
                new KeyValuePair<string, string>("email",email),
                new KeyValuePair<string, string>("body",message),
                new KeyValuePair<string, string>("urlFrom","MobileApp"),
                new KeyValuePair<string, string>("about","Contacto"),
                new KeyValuePair<string, string>("urlBack","http://www.google.com"),
            });

            // Clears the result label again just before the request is sent.
            _resultLabel.Text = string.Empty;

            // An empty answer is a failed request.
            return !string.IsNullOrEmpty(await ConnectionService.PostAsync(url, App.Token, content));

        }
        /// <summary>
        /// Returns true when HttpRequestHelper yields a ContactModel, that is, a non-null result.
        /// </summary>
        async Task<bool> Get(string name, string lastname, string telephone, string email, string message)
        {
            // GetProviderToken is async void and not awaited, so it returns at its first await and
            // Token is filled in later, independently of this request.
            GetProviderToken();

            string url = SysVar.GetUrl("ContactUrl");

            // The JSON text is serialized, so no field changes its structure. Name is
            // "lastname name", for example "Perez Ana".
            var data = JsonConvert.SerializeObject(new { Name = $"{lastname} {name}", Telephone = telephone, Email = email, Body = message });

            // The "ContactUrl" template must contain a {0} placeholder; it receives the whole
            // object, braces included, escaped for the URL.
            url = string.Format(url, Uri.EscapeDataString(data));

            var httpResult = await HttpRequestHelper.RunAsync<ContactModel>(url, (int)RequestType.Get);
            return httpResult != null;
        }

        /// <summary>
        /// Stores the text returned by a GET to "ProviderUrl" in Token; callers can't await it
        /// because it returns void.
        /// </summary>
        public async void GetProviderToken(bool forceToken = false)
        {
            Token = await ConnectionService.RunAsync(SysVar.GetUrl("ProviderUrl"), (int)RequestType.Get);
        }

        /// <summary>
        /// Has an event-handler signature and pops this modal page, the same action as the cancel
        /// button.
        /// </summary>
        private void Close(object sender, EventArgs args)
        {
            Navigation.PopModalAsync();
        }
    }
}
