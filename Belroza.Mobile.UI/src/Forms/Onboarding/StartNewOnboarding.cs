/*
 * Entry page for a new procedure: it asks for the document number, the procedure number from the
 * DNI and gender. The submit button opens the first onboarding step without reading or checking
 * any of these values. Because this page sits in a NavigationPage tab, pushed pages stack within
 * that tab.
 */
using System.Collections.Generic;
using Belroza.Model.UI;
using Belroza.Mobile.UI.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Belroza.Mobile.UI.Forms.Onboarding
{
    public class StartNewOnboarding : BaseContentPage
    {
        public StartNewOnboarding()
        {
            Title = "Iniciar Trámite";

            var documentNumber = new BaseEntry("N° Documento", Keyboard.Numeric);
            var tramiteDni = new BaseEntry("N° de trámite del DNI", Keyboard.Numeric);
            // The two gender labels are passed as the switch's texts, and 20 is passed where the
            // other forms pass 16.
            var sex = new BaseSwitch("Género", "Masculino", "Femenino", 20, false);

            // The push lands on the NavigationPage stack that OnboardingLanding built for the
            // first tab.
            var btnSubmit = new BaseButton("Iniciar Tramite", UIStyle.Secondary, true, new Thickness(5), true, LayoutOptions.FillAndExpand,
                                          null,
                                          async (s, e) => await Navigation.PushAsync(new HumanPersonOnboarding()));

            

            // Unlike the later steps, the card is placed in the container without a scroll view.
            var card = new BaseCard(new List<View>
            {
                documentNumber,tramiteDni,sex,btnSubmit
            });


            var container = new BaseContainer();

            container.Children.Add(card);

            Content = container;
        }
    }
}
