/*
 * Builds the second onboarding step, which collects the identity document, tax registration and
 * politically exposed person data. Several controls start hidden and are shown by handlers that
 * capture other local controls. Some controls are driven from more than one place: taxCountry
 * follows both the foreign-residence switch and the PEP switch, and parentType follows both the
 * PEP switch and the relationship picker. Whichever event fires last sets their visibility.
 * Continue pushes the third step without reading any field.
 */
using System;
using System.Collections.Generic;
using Belroza.Model.UI;
using Belroza.Mobile.UI.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Belroza.Mobile.UI.Forms.Onboarding
{
    internal class HumanPersonOnboardingStep2 : BaseContentPage
    {
        public HumanPersonOnboardingStep2()
        {
            Title = "Apertura de cuenta para Persona Humana";

            ScrollView scroll = new ScrollView();

            var documentType = new BasePicker<string>("Tipo de Documento", new List<string>() { "D.N.I", "L.C.", "L.E.", "Pasaporte", "Otro"}, 0);
            // Created disabled, and nothing on this page enables it.
            var documentNumber = new BaseEntry("N° de Documento", Keyboard.Numeric)
            {
                IsEnabled = false
            };
            var cuit = new BaseEntry("CUIT/CUIL/CDI", Keyboard.Numeric);
            var earningsTax = new BasePicker<string>("Inscripción en Ganancias", new List<string>() { "Inscripto", "No Inscripto", "No Responsable", "Extranjero", "Monotributo", "Inscripto Excento" }, 0);
            var ivaCondition = new BasePicker<string>("Condición de IVA", new List<string>() { "Consumidor Final", "Exento", "Monotributo", "No Categorizado", "No Responsable", "Resp. Inscripto" }, 0);
            // Hidden until the Ingresos Brutos picker moves away from its first option.
            var ingresosBrutosNumber = new BaseEntry("N° de inscripción ingresos brutos")
            {
                IsVisible = false
            };

            // Index 0 is "No", so any other regime shows the registration-number entry. For
            // example, choosing "Conv. Multilateral" (index 2) shows it, and going back to "No"
            // hides it again.
            var ingresosBrutos =
                new BasePicker<string>("Ingresos Brutos", new List<string>() { "No", "Contrib. Local", "Conv. Multilateral", "Reg. Simplificado" }, 0,
                    async (s, o) =>
                    {
                        var picker = s as BasePicker<string>;
                        ingresosBrutosNumber.Visible(picker.SelectedIndex != 0);
                    });
               
            var isReported = new BaseSwitch("¿Es Sujeto Obligado?", "No", "Si", 16, true);

            var taxCountry = new BasePicker<string>("País de Residencia Tributaria", new List<string>() { "Argentina","Brasil" }, 0)
                {
                    IsVisible = false
                };

            var nif = new BaseEntry("NIF")
                {
                    IsVisible = false
                };

            // The "Si"/"No" texts are passed in the opposite order from the other switches on this
            // page, and the fifth argument is false where the others pass true.
            var hasForeignTaxResidence = new BaseSwitch("¿Tiene residencia fiscal en otro país?", "Si", "No", 16, false, async (s, e) =>
            {
                // The NIF entry and the tax-country picker both follow this switch on every
                // change.
                nif.Visible((s as Switch).IsToggled);
                taxCountry.Visible((s as Switch).IsToggled);
            });

            var parentType = new BaseEntry("Tipo de Parentesco")
                {
                    IsVisible = false
                };

            // Index 0 is "Parentesco", so the relationship-type entry shows only for a family link
            // and hides for "Propio".
            var pepRelation = new BasePicker<string>("Vínculo", new List<string>() { "Parentesco", "Propio" }, 0, async (s, o) =>
                {
                    var picker = s as BasePicker<string>;
                   parentType.Visible(picker.SelectedIndex == 0);
                })
                {
                    IsVisible = false
                };
               
            var pepCharge = new BaseEntry("Cargo")
                {
                    IsVisible = false
                };

            var startDate = new BaseDatePicker("Fecha de Alta")
                {
                    IsVisible = false
                };

            var endDate = new BaseDatePicker("Fecha de Baja")
                {
                    IsVisible = false
                };

            // Every PEP detail field follows this one toggle. It sets the relationship-type entry
            // directly, overriding whatever the relationship picker last decided, until that
            // picker changes again. The tax-country picker keeps following the foreign-residence
            // switch, as the NIF entry does.
            var isPoliticallyExposed = new BaseSwitch("¿Usted es PEP?", "No", "Si", 16, true, async (s, e) =>
            {
                taxCountry.Visible(hasForeignTaxResidence.IsToggled());
                pepCharge.Visible((s as Switch).IsToggled);
                startDate.Visible((s as Switch).IsToggled);
                endDate.Visible((s as Switch).IsToggled);
                pepRelation.Visible((s as Switch).IsToggled);
                // Example: with "Propio" selected, parentType is hidden. Turning PEP off and on
                // again shows it, even though the picker still says "Propio".
                parentType.Visible((s as Switch).IsToggled);
            });
         

            // A new step-three page is pushed each time, on top of this one.
            var btnContinue = new BaseButton("Continuar", UIStyle.Secondary, true, null, true, null, null, async (s, e) => await Navigation.PushAsync(new HumanPersonOnboardingStep3()));

            // Each dependent control is listed right below the control that toggles it, so fields
            // appear where the user just acted.
            scroll.Content = new BaseCard(new List<View>
            {
                documentType,
                documentNumber,
                cuit,
                earningsTax,
                ivaCondition,
                ingresosBrutos,
                ingresosBrutosNumber,
                isReported,
                hasForeignTaxResidence,
                taxCountry,
                nif,
                isPoliticallyExposed,
                pepRelation,
                parentType,
                pepCharge,
                startDate,
                endDate,
                btnContinue,
            });

            var container = new BaseContainer();

            container.Children.Add(scroll);

            Content = container;
        }
    }
}
