/*
 * Shows a modal form for changing the signed-in user's password and sends the change to a server.
 * The Save handler sends the request only when the new password and its repeat match; otherwise it
 * shows a message and stays on the form. GetExternalData posts the user id, new password and old
 * password as form data, toggling the page's IsBusy flag, which drives the spinner through a
 * binding. Whatever the request returns, the result or error lands in ResultLabel and the Return
 * button appears so the user can close the modal.
 */
using System.Collections.Generic;
using System.Net.Http;
using Belroza.Mobile.Services.Settings;
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Mobile.UI.CustomControls;
using Belroza.Mobile.UI.Models.User;
using Belroza.Mobile.UI.UI;
using Belroza.Model.UI;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.Forms.Login
{
    public class PasswordChangePage : BaseContentPage
    {
        public PasswordChangePage()
        {
            // These three controls are created first because the Save and Return handlers and
            // GetExternalData all reach them through the fields declared below the constructor.
            FormActivityIndicator = new ActivityIndicator();

            ResultLabel = new Label();

            ReturnButton = new Button
            {
                Text = "Volver",
                IsVisible = false
            };

            // The spinner always runs; only its visibility changes, because IsVisible is bound to
            // this page's IsBusy, so GetExternalData shows and hides it by setting IsBusy.
            FormActivityIndicator.IsRunning = true;
            FormActivityIndicator.IsEnabled = true;
            FormActivityIndicator.BindingContext = this;
            FormActivityIndicator.SetBinding(IsVisibleProperty, "IsBusy");

            var oldPassword = new CustomEntry(GetUIProperty("fontColor"))
            {
                Placeholder = "Contraseña Anterior",
                IsPassword = true
            };

            var password = new CustomEntry(GetUIProperty("fontColor"))
            {
                Placeholder = "Contraseña Nueva",
                IsPassword = true
            };
            var repeatPassword = new CustomEntry(GetUIProperty("fontColor"))
            {
                Placeholder = "Repetir Contraseña",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsPassword = true
            };

            var cancelButton = new BaseButton("Cancelar", UIStyle.Base, true, null, true,
                new LayoutOptions(LayoutAlignment.Fill, true));
            // Both Cancel and Return pop this page, because it is shown with PushModalAsync rather
            // than pushed onto a navigation stack.
            cancelButton.Clicked += (sender, args) => { Navigation.PopModalAsync(); };

            var registerButton = new BaseButton("Guardar", UIStyle.Accent, true, null, true,
                new LayoutOptions(LayoutAlignment.Fill, true));

            registerButton.Clicked += (sender, args) =>
            {
                // The two entries are compared as plain strings, so two empty fields count as a
                // match and still send a request.
                if (password.Text == repeatPassword.Text)
                {
                    // GetExternalData is async void, so this handler returns at once and the
                    // outcome appears later in ResultLabel.
                    GetExternalData(password.Text, oldPassword.Text);
                }
                else
                {
                    ResultLabel.Text = GetText("samePasswordRequirementText");
                }
            };

            ReturnButton.Clicked += (sender, args) => { Navigation.PopModalAsync(); };

            // Shows the value stored under Const.RegistrationToken at font size 8, loaded through
            // the platform's ISaveAndLoad service when the page is built.
            var registrationTokenEntry = new Entry
            {
                FontSize = 8,
                Text = DependencyService.Get<ISaveAndLoad>().LoadText(Const.RegistrationToken)
            };

            Content = new StackLayout
            {
                Padding = new Thickness(5, 2, 5, 2),
                BackgroundColor = GetUIColor("backgroundColor"),
                Children =
                {
                    new StackLayout
                    {
                        VerticalOptions = new LayoutOptions(LayoutAlignment.Center, true),
                        Children =
                        {
                            registrationTokenEntry,
                            new Image
                            {
                                Source = "logo.png"
                            },
                            new StackLayout
                            {
                                HorizontalOptions = new LayoutOptions(LayoutAlignment.Fill, true),
                                Children =
                                {
                                    new Label
                                    {
                                        Text = "Cambie su contraseña",
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                        HorizontalTextAlignment = TextAlignment.Center,
                                        FontAttributes = FontAttributes.Bold
                                    },
                                    oldPassword,
                                    password,
                                    repeatPassword,
                                    registerButton,
                                    cancelButton,
                                    FormActivityIndicator,
                                    ResultLabel,
                                    ReturnButton
                                }
                            }
                        }
                    }
                }
            };
        }

        internal ActivityIndicator FormActivityIndicator;
        internal Label ResultLabel;
        internal Button ReturnButton;

        private async void GetExternalData(string password, string oldPassword)
        {
            // Setting IsBusy makes the bound spinner visible until one of the paths below clears
            // it.
            IsBusy = true;

            // The server receives the fields "id", "pn" and "po", with the new password sent under
            // "pn" and the old one under "po".
            var content = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("id", App.CurrentUser.IdNumber),
                new KeyValuePair<string, string>("pn", password),
                new KeyValuePair<string, string>("po", oldPassword)
            });

            try
            {
                // The endpoint address is looked up by name through SysVar, and the response body
                // is read as a PasswordChangeModel.
                var result = await HttpRequestHelper
                    .PostAsync<PasswordChangeModel>(SysVar.GetUrl("CambiarContraseña"), content);

                IsBusy = false;

                // A null result leaves ResultLabel unchanged, but the finally block still reveals
                // the Return button.
                if (result == null)
                {
                    return;
                }

                if (result.Success)
                {
                    ResultLabel.Text = "Contraseña actualizada con exito.";
                }
                else
                {
                    // On failure the server's error description is shown as it came back.
                    ResultLabel.Text = result.Error.Descripcion;
                }
            }
            catch (System.Exception ex)
            {
                // IsBusy is cleared here as well as after the await, because an exception skips
                // that earlier line.
                IsBusy = false;
                ResultLabel.Text = ex.Message;
            }
            finally
            {
                // Runs on success, server error, null result and exception alike, so the user can
                // always leave through Return.
                ReturnButton.IsVisible = true;
            }
        }
    }
}
