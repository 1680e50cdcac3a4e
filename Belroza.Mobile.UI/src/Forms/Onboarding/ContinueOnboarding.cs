/*
 * Lays out a card with a numeric CUIT entry, an access-code entry and a continue button under a
 * fixed Spanish title. The button gets a null handler, so this page never reads the entered
 * values.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Belroza.Mobile.UI.UI;
using Belroza.Model.UI;

namespace Belroza.Mobile.UI.Forms.Onboarding
{
    public class ContinueOnboarding : BaseContentPage
    {
        public ContinueOnboarding()
        {
            Title = "Continuar Trámite";

            var cuitEntry = new BaseEntry("N° de CUIT", Keyboard.Numeric);
            var codeEntry = new BaseEntry("Código de Ingreso");

            var continueButton = new BaseButton("Continuar Tramite", UIStyle.Secondary, true, new Thickness(5), true, LayoutOptions.FillAndExpand, null, null);

            var container = new BaseContainer().AddChild(new BaseCard(new List<View> { cuitEntry, codeEntry, continueButton }, true));
            Content = container;
        }
    }
}
