/*
 * Builds the first step of account opening for a natural person. It covers name, birth date,
 * address, country, civil status and contact fields, all stacked on one card inside a scroll view.
 * All of the work happens in the constructor, and no entered value is read or kept. The
 * recommendation switch shows or hides a hidden email entry. The Continue button only pushes a new
 * second-step page onto the navigation stack.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using Belroza.Mobile.UI.UI;
using Belroza.Model.UI;

namespace Belroza.Mobile.UI.Forms.Onboarding
{
    internal class HumanPersonOnboarding : BaseContentPage
    {
        public HumanPersonOnboarding()
        {
            Title = "Apertura de cuenta para Persona Humana";

            ScrollView scroll = new ScrollView();

            var name = new BaseEntry("Nombre");
            var lastName = new BaseEntry("Apellido");
            var birthdate = new BaseDatePicker("Fecha de Nacimiento");
            var street = new BaseEntry("Calle");

            // Number, floor and apartment share one horizontal row, so the card receives them as a
            // single child rather than three separate lines.
            StackLayout addressNumber = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                     new BaseEntry("N°",Keyboard.Numeric),
                     new BaseEntry("Piso"),
                     new BaseEntry("Dto")
                }
            };

            var postalCode = new BaseEntry("Código Postal");
            var city = new BaseEntry("Localidad");
            var state = new BaseEntry("Provincia");
            var residenceCountry = new BasePicker<string>("País de Residencia", new List<string>() {"Argentina", "Brasil" }, 0);
            var nationality = new BasePicker<string>("Nacionalidad", new List<string>() { "Argentina", "Brasil" }, 0);
            var birthplace = new BaseEntry("Lugar de Nacimiento");
            var civilState = new BasePicker<string>("Estado Civil", new List<string>() { "Soltero", "Casado", "Viudo","Divorciado" });
            var cellphone = new BaseEntry("Celular", Keyboard.Numeric);
            var email = new BaseEntry("Email", Keyboard.Email);
            var phone = new BaseEntry("Teléfono", Keyboard.Numeric);
            // Starts hidden, and only the recommendation switch below ever shows it.
            var asesorEmail = new BaseEntry("Email", Keyboard.Email)
            {
                IsVisible = false
            };


            // PushAsync needs this page to sit inside a NavigationPage; the flow reaches it
            // through the one that OnboardingLanding wraps around StartNewOnboarding.
            var btnContinue = new BaseButton("Continuar", UIStyle.Secondary, true, null, true, null, null, async (s, e) => await Navigation.PushAsync(new HumanPersonOnboardingStep2()));


            // The handler reads IsToggled from the sender on every change, so the email entry is
            // visible exactly while the switch is on.
            var asesorMailSwitch = new BaseSwitch("¿Llegó a nosotros recomendado por alguien?", "No", "Si", 16, true, async (s, e) =>
            {
                asesorEmail.Visible((s as Switch).IsToggled);
            });


            // The list order is the on-screen order, which keeps the recommendation email directly
            // under the switch that controls it.
            scroll.Content = new BaseCard(new List<View>
            {
                name,
                lastName,
                birthdate,
                street,
                addressNumber,
                postalCode,
                city,
                state,
                residenceCountry,
                nationality,
                birthplace,
                civilState,
                cellphone,
                email,
                phone,
                asesorMailSwitch,
                asesorEmail,
                btnContinue,
            });


            // The scroll view goes inside BaseContainer, so the whole card can scroll when it is
            // taller than the screen.
            var container = new BaseContainer();

            container.Children.Add(scroll);

            Content = container;
        }
    }
}
