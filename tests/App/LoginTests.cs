/*
 * Logs the app in through LoginPage as a user would and checks what follows: the first account's
 * brief, a remembered login on restart, refused credentials, a rejected token sending the user
 * back, and the demo account after logging out. The other test classes share LogIn to reach a
 * logged-in app. Each test here starts from Screen.Boot, either directly or inside LogIn.
 */
using Belroza.Mobile.UI;
using Belroza.Mobile.UI.Forms.Queries.AccountBrief;
using Belroza.Mobile.UI.Forms.User;
using System.Linq;
using Xunit;

namespace Belroza.Tests.Ui
{
    public class LoginTests
    {
        /// <summary>
        /// Boots the app against the stand-in server and logs in from LoginPage as a user would.
        /// </summary>
        public static AccountBrief LogIn(string user = "jperez", string password = "clave123", string dni = "20111222", bool remember = false, string data = null)
        {
            Screen.Boot(StandInServer.SettingsUrl, data);
            var login = Screen.WaitFor<LoginPage>();
            Screen.Fill(login, "Usuario", user);
            Screen.Fill(login, "Contraseña", password);
            Screen.Fill(login, "DNI", dni);
            // The login page has a single switch, the remember option, so it is set directly
            // rather than found by a label.
            Screen.All<Xamarin.Forms.Switch>(login).Single().IsToggled = remember;
            Screen.Tap(login, "Ingresar");
            // The brief is returned only once its peso balance text is present, so callers can
            // read its texts straight away.
            var brief = Screen.WaitFor<AccountBrief>();
            Screen.Until(() => Screen.Texts(brief).Contains("Saldo en Pesos"), "the account brief");
            return brief;
        }

        [Fact]
        public void Login_opens_the_brief_of_the_first_account_and_remember_logs_in_by_itself_next_start()
        {
            var data = Screen.NewDataFolder();
            // The test logs in with remember on and its own data folder. The second Boot below
            // reuses that folder, which is what lets the app open AccountBrief without passing
            // through LoginPage.
            var brief = LogIn(remember: true, data: data);
            Assert.Equal(1001, App.AppInfo.AccountNumber);
            Assert.Contains(1775000m.ToString("#,##0.00"), Screen.Texts(brief));

            Screen.Boot(StandInServer.SettingsUrl, data);
            Screen.WaitFor<AccountBrief>();
            // The restored session belongs to the same user, shown by the DNI typed at the first
            // login.
            Assert.Equal("20111222", App.CurrentUser.IdNumber);
        }

        [Theory]
        [InlineData("jperez", "equivocada", "La contraseña ingresada es incorrecta.")]
        [InlineData("", "", "Usuario y/o contraseña incorrecto.")]
        public void A_refused_login_stays_on_LoginPage_with_its_message(string user, string password, string message)
        {
            Screen.Boot(StandInServer.SettingsUrl);
            var login = Screen.WaitFor<LoginPage>();
            Screen.Fill(login, "Usuario", user);
            Screen.Fill(login, "Contraseña", password);
            Screen.Fill(login, "DNI", "20111222");
            Screen.Tap(login, "Ingresar");
            Screen.Until(() => Screen.Texts(login).Contains(message), message);
            Assert.IsType<LoginPage>(Screen.Shown);
        }

        [Fact]
        public void A_session_the_server_no_longer_accepts_returns_to_LoginPage_with_the_session_end_text()
        {
            LogIn();
            // The server rejects this token, so the call SetPage triggers is refused. The app must
            // then fall back to LoginPage with the session-end text and an empty App.Pages.
            App.Token = "expired";
            App.SetPage("OrderStatus");
            Screen.Until(() => Screen.Shown is LoginPage login && Screen.Texts(login).Contains("Su sesión ha finalizado"), "the session end");
            Assert.Empty(App.Pages);
        }

        [Fact]
        public void Demo_after_a_session_opens_the_demo_account_with_nothing_of_the_previous_user()
        {
            LogIn("mgomez", "clave456", "27333444");
            Screen.Menu("Salir");
            // The test logs out first, so it can confirm the demo session does not carry over the
            // previous user's data, such as a contact only that user sees.
            Screen.Tap(Screen.WaitFor<LoginPage>(), "Ver Demo");
            var brief = Screen.WaitFor<AccountBrief>();
            Screen.Until(() => Screen.Texts(brief).Contains("Saldo en Pesos"), "the demo brief");
            // The demo account number and balance differ from every logged-in user's, so they
            // confirm which account is open.
            Assert.Equal(999999, App.AppInfo.AccountNumber);
            Assert.Contains(500000m.ToString("#,##0.00"), Screen.Texts(brief));
            Screen.Menu("Contactos");
            Assert.DoesNotContain("Laura Méndez", Screen.Texts(Screen.WaitFor<ContactInformationPage>()));
        }
    }
}
