/*
 * Builds a modal page that posts an ID number and an email to a recovery URL and shows the outcome
 * in a label that stays hidden until there is something to show. The accept button's handler runs
 * only when both fields are non-empty. It disables the button for the whole awaited request and
 * enables it again afterwards. GetExternalData sets the page's IsBusy around the call and writes
 * one of three texts into the result label: a localized success text, the server's error
 * description or the exception message. The back button closes the modal.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Mobile.UI.Models.User;
using Belroza.Mobile.UI.UI;
using Belroza.Mobile.Services.Settings;
using Belroza.Model.UI;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.Forms.Login
{
    public class PasswordRecoveryPage : BaseContentPage
    {
        internal BaseLabel _resultLabel;
        BaseButton _acceptButton;
        /// <summary>
        /// Spins from creation; only its visibility changes, through the IsBusy binding set in the
        /// constructor.
        /// </summary>
        internal ActivityIndicator FormActivityIndicator = new ActivityIndicator { IsRunning = true, IsEnabled = true };

        public PasswordRecoveryPage()
        {
            // With the page as binding context, the "IsBusy" path resolves to the page's own
            // IsBusy, which GetExternalData switches on and off.
            FormActivityIndicator.BindingContext = this;
            FormActivityIndicator.SetBinding(ActivityIndicator.IsVisibleProperty, "IsBusy");
            var recoveryLabel = new BaseLabel(GetText("recoveryText"),UIStyle.NORMAL);

            // Numeric keyboard, at most 10 digits.
            var idNumberEntry = new BaseEntry(GetText("idNumberEntryPlaceHolder"), Keyboard.Numeric, 10);
            var emailEntry = new BaseEntry(GetText("emailEntryPlaceHolder"), Keyboard.Email);




            _acceptButton = new BaseButton(GetText("recoverButton"), UIStyle.Secondary, true, null, true, new LayoutOptions(LayoutAlignment.Fill, true), null, async (sender, args) => 
            {
                // A field holding only spaces passes this check; if either field is empty, the tap
                // does nothing and shows no message.
                if (!string.IsNullOrEmpty(idNumberEntry.Text) && !string.IsNullOrEmpty(emailEntry.Text))
                {
                    // Disabling before the await blocks a second tap from sending a duplicate
                    // request while the first is pending. GetExternalData catches its own
                    // exceptions, so the re-enable line always runs once the call returns.
                    _acceptButton.IsEnabled = false;
                    await GetExternalData(idNumberEntry.Text, emailEntry.Text);
                    _acceptButton.IsEnabled = true;
                }
            });



            // Hidden until a response or an exception gives it text; later results overwrite the
            // previous text.
            _resultLabel = new BaseLabel(null,UIStyle.DARK,18) { IsVisible = false };

            var backButton = new BaseButton(GetText("backButton"), UIStyle.NORMAL, true, null, true, null, null, async (s, e) => 
            {
                await Navigation.PopModalAsync();
            });
            

            var container = new BaseContainer{ HorizontalOptions = LayoutOptions.FillAndExpand } .
                AddChild(new BaseCard(new List<View> { new StackLayout { Orientation = StackOrientation.Horizontal, HeightRequest = 80, VerticalOptions = LayoutOptions.Center, BackgroundColor = UIHelper.GetPrimaryColor(), Children = { new BaseLabel(GetText("title"), UIStyle.NORMAL, 20, null, UIHelper.GetBackgroundHeaderContrast()) { Padding = new Thickness(5), Margin = Device.OS == TargetPlatform.iOS ? new Thickness(10, 5, 10, 5) : new Thickness(10), HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.CenterAndExpand }, new AbsoluteLayout {Children = { new Frame { CornerRadius = Device.OS == TargetPlatform.iOS ? 40 : 100, HeightRequest = Device.OS == TargetPlatform.iOS ? 80 : 100, WidthRequest = Device.OS == TargetPlatform.iOS ? 80 : 100, HorizontalOptions = LayoutOptions.Center, IsClippedToBounds = true, BackgroundColor = UIHelper.GetPrimaryColor(), HasShadow = false, Margin = new Thickness(30,0), Padding = new Thickness(0), Content = new Image { Source = "lock.png", IsVisible = true, Aspect = Aspect.AspectFit, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center } } } } } } ,new StackLayout { Children = { recoveryLabel, idNumberEntry, emailEntry, _resultLabel, UIHelper.CreateSideBySideGrid(_acceptButton, backButton)}, Margin = new Thickness(0,20,0,0)} }, false));

            Content = container;
        }

        async Task GetExternalData(string idNumber, string email) 
        {
            IsBusy = true;
            // These keys are the form field names the endpoint receives, with "dni" carrying the
            // ID number.
            var parameters = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("dni", idNumber),
                new KeyValuePair<string, string>("email", email)
            });

            try
            {
                var result = await HttpRequestHelper.PostAsync<PasswordRecoveryModel>(SysVar.GetUrl("PasswordRecovery"), parameters);
                // Cleared right after the await so the indicator hides even when the result is
                // null. In that case the method returns without touching the label.
                IsBusy = false;
                if (result == null) return;

                _resultLabel.IsVisible = true;
                if (result.Success)
                {
                    _resultLabel.Text = GetText("success");
                }
                else 
                {
                    // Unlike the success text, the error description comes straight from the
                    // response rather than from localized text.
                    _resultLabel.Text = result.Error.Descripcion;
                }
            }
            catch (Exception e)
            {
                // Any failure while sending the request or reading its result lands here, and the
                // raw exception message is shown to the user.
                IsBusy = false;
                _resultLabel.IsVisible = true;
                _resultLabel.Text = e.Message;
            }   
        }
    }
}
