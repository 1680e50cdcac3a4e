/*
 * Shows a header with a title and a headset image, then one block of views per contact, then a
 * back button that closes the modal. CreateContact reads the list from App.Contacts and turns each
 * contact into views for its name, role text, mail, phone and a separator bar. The constructor
 * appends those views in order to a padded stack. The whole card sits in a ScrollView, so long
 * lists scroll.
 */
using System;
using System.Collections.Generic;
using Belroza.Mobile.UI.Models.User;
using Belroza.Mobile.UI.UI;
using Xamarin.Forms;
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Model.UI;

namespace Belroza.Mobile.UI.Forms.User
{
    public class ContactInformationPage : BaseContentPage
    {
        public ContactInformationPage()
        {
            // Android gets a 30-unit top margin; iOS gets none.
            var contacts = new StackLayout { Padding = new Thickness(20), Margin = new Thickness(0, Device.OS == TargetPlatform.iOS ? 0 : 30 , 0, 0) };
             
            CreateContact().ForEach(x=>contacts.Children.Add(x));
           
           


            // The image frame is 100 by 100 with corner radius 40 on iOS, and 135 by 135 with
            // radius 100 elsewhere.
            var container = new BaseContainer { HorizontalOptions = LayoutOptions.FillAndExpand }.
                AddChild(new BaseCard(new List<View> { 
                    new StackLayout { Orientation = StackOrientation.Horizontal, HeightRequest = 80, VerticalOptions = LayoutOptions.Center, BackgroundColor = UIHelper.GetPrimaryColor(), Children = { new BaseLabel(GetText("title"), UIStyle.NORMAL, 25, null, UIHelper.GetBackgroundHeaderContrast()) { Padding = new Thickness(5), Margin = Device.OS == TargetPlatform.iOS ? new Thickness(20,20,10,20) : new Thickness(20,20,10,20), HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.Center }, new AbsoluteLayout {Children = { new Frame { CornerRadius = Device.OS == TargetPlatform.iOS ? 40 : 100, HeightRequest = Device.OS == TargetPlatform.iOS ? 100 : 135, WidthRequest = Device.OS == TargetPlatform.iOS ? 100 : 135, HorizontalOptions = LayoutOptions.Center, IsClippedToBounds = true, BackgroundColor = UIHelper.GetPrimaryColor(), HasShadow = false, Padding = new Thickness(0), Content = new Image { Source = "headset.png",  IsVisible = true, Aspect = Aspect.AspectFit, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center } } } } } },
                    contacts,
                    new BaseButton(GetText("backButton"), UIStyle.NORMAL, true, null, true, null, null, async (s, e) =>
            {
                await Navigation.PopModalAsync();
            })
                }, false));

            Content = new ScrollView { Content = container };
        }

        public List<View> CreateContact() 
        {
            // The page builds its list from shared App data once, at construction, so the contact
            // list must already be filled by then.
            var contacts = App.Contacts;
            var result = new List<View>();
            // Each contact adds exactly five views, so two contacts give ten children; an empty
            // list leaves only the header and the back button.
            foreach (var contact in contacts.Result.ContactList)
            {

                result.Add(new BaseLabel(contact.Name, UIStyle.NORMAL, 25, null, Color.Black) { HorizontalOptions = LayoutOptions.Start });
                // Figure is computed from ManagerNumber and is not a field of the response.
                result.Add(new BaseLabel(contact.Figure, UIStyle.NORMAL, 22, null, Color.Black));
                result.Add(new StackLayout { Orientation = StackOrientation.Horizontal, Children = { new Image { Source = "mail.png", HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, WidthRequest = 40 }, new BaseLabel(contact.Email, UIStyle.NORMAL, 16, null, Color.Black) { VerticalOptions = LayoutOptions.Center } } });
                result.Add(new StackLayout { Orientation = StackOrientation.Horizontal, Children = { new Image { Source = "tel.png", HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, WidthRequest = 40 }, new BaseLabel(contact.Telephone, UIStyle.NORMAL, 16, null, Color.Black) { VerticalOptions = LayoutOptions.Center } } });
                // A 2-unit-high bar in the primary color separates one contact's block from the
                // next.
                result.Add(new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, HeightRequest = 2, BackgroundColor = UIHelper.GetPrimaryColor(), Margin = new Thickness(0, 10) });
            }

            return result;

        }
    }
}
