/*
 * Two tabs, each wrapped in its own NavigationPage. Every tab therefore keeps its own push stack
 * for pages opened from it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Belroza.Mobile.UI.Forms.Onboarding
{
    public class OnboardingLanding : TabbedPage
    {
        public OnboardingLanding()
        {
            // StartNewOnboarding depends on this wrapper for its PushAsync calls.
            var startNewOnboardingNavPage = new NavigationPage(new StartNewOnboarding()) { Title = "Iniciar Trámite"};
            var continueOnboardingNavPage = new NavigationPage(new ContinueOnboarding()) { Title = "Continuar Trámite" };

            Children.Add(startNewOnboardingNavPage);
            Children.Add(continueOnboardingNavPage);
        }
    }
}
