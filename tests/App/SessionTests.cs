using System;
using System.Collections.Generic;
using System.Linq;
using Belroza.Mobile.Services.Menu;
using Belroza.Mobile.Services.Settings;
using Belroza.Mobile.UI;
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Mobile.UI.Connectivity;
using Belroza.Mobile.UI.Forms.Login;
using Belroza.Mobile.UI.Forms.Onboarding;
using Belroza.Mobile.UI.Forms.Orders;
using Belroza.Mobile.UI.Forms.Prices;
using Belroza.Mobile.UI.Forms.Queries;
using Belroza.Mobile.UI.Forms.Queries.AccountBrief;
using Belroza.Mobile.UI.Forms.Queries.AccountStatement;
using Belroza.Mobile.UI.Forms.Test;
using Belroza.Mobile.UI.Forms.User;
using Belroza.Mobile.UI.Test;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xunit;

namespace Belroza.Tests.Ui
{
    public class SessionTests
    {
        [Fact]
        public void The_menu_opens_its_screens_back_goes_to_the_previous_and_exits_in_steps()
        {
            LoginTests.LogIn();
            var master = (MasterDetailPage)Application.Current.MainPage;
            // Reads the titles from the single ListView of the side menu. Only the last five are
            // asserted, so entries above them, such as the query screens, can change without
            // breaking this test.
            var titles = ((IEnumerable<BelrozaMenuItem>)((Belroza.Mobile.UI.Forms.Main.Menu.MainMenuPage)master.Master).Menu.Single().ItemsSource).Select(i => i.Title).ToList();
            Assert.Equal(new[] { "Contactos", "Salir", "Ordenes", "Estado de Ordenes", "Precios" }, titles.Skip(titles.Count - 5));

            // The dollar statement opens the AccountStatement type with _pesos false, so the flag,
            // not the page type, tells the two statements apart.
            Screen.Menu("Cuenta Corriente U$S");
            Assert.False(Screen.WaitFor<AccountStatement>()._pesos);
            Screen.Menu("Ordenes");
            Screen.WaitFor<OrdersPage>();
            // App.Pages keeps the navigation history by name and not by type. The dollar statement
            // is recorded as AccountStatementDollar even though its type is AccountStatement.
            Assert.Equal(new[] { "AccountBrief", "AccountStatementDollar", "OrdersPage" }, App.Pages.Select(p => p.Name));

            // Each GoBack pops one entry: Orders goes to the dollar statement, then to
            // AccountBrief, then to the login page. The last step raises the exit question, which
            // must appear among the recorded alerts.
            App.GoBack();
            Assert.False(Screen.WaitFor<AccountStatement>()._pesos);
            App.GoBack();
            Screen.WaitFor<AccountBrief>();
            App.GoBack();
            Screen.WaitFor<LoginPage>();
            Assert.Contains("Salir: Esta seguro que desea salir de la aplicación?", Screen.Phone.Alerts);

            // The history is cleared and the app is booted with Program.Boot directly rather than
            // Screen.Boot, so the alerts and alert answer are left as they were. With no history,
            // back from the login page closes the app, which shows in the CloseApp handle's Closed
            // flag while Until pumps.
            App.Pages.Clear();
            var closed = Belroza.Host.Program.Boot(StandInServer.SettingsUrl, Screen.NewDataFolder());
            Screen.WaitFor<LoginPage>();
            App.GoBack();
            Screen.Until(() => closed.Closed, "the app to close");
        }

        [Fact]
        public void Salir_asks_and_logs_out_only_when_accepted()
        {
            LoginTests.LogIn();
            // A false answer declines the question. The test waits until exactly one alert is
            // recorded and then checks that AccountBrief is still shown, so nothing was logged
            // out.
            Screen.Phone.AlertAnswer = false;
            Screen.Menu("Salir");
            Screen.Until(() => Screen.Phone.Alerts.Count == 1, "the question");
            Assert.IsType<AccountBrief>(Screen.Shown);
            Screen.Phone.AlertAnswer = true;
            Screen.Menu("Salir");
            Screen.WaitFor<LoginPage>();
        }

        [Fact]
        public void The_password_is_changed_on_the_server_and_the_new_one_logs_in()
        {
            LoginTests.LogIn("asosa", "clave000", "30555666");
            Screen.Menu("Cambiar Contraseña");
            var page = Screen.WaitFor<PasswordChangePage>();
            Screen.Fill(page, "Contraseña Anterior", "clave000");
            Screen.Fill(page, "Contraseña Nueva", "nueva789");
            // The mismatch is asserted right after the tap, with no Until. The check must
            // therefore run on the page itself before any request is sent.
            Screen.Fill(page, "Repetir Contraseña", "otra");
            Screen.Tap(page, "Guardar");
            Assert.Contains("La nueva contraseña y su repetición deben coincidir.", Screen.Texts(page));

            Screen.Fill(page, "Repetir Contraseña", "nueva789");
            Screen.Tap(page, "Guardar");
            // The successful change comes back from the server asynchronously, so the test pumps
            // until the confirmation text appears. It then logs in with the new password and
            // expects account 2001.
            Screen.Until(() => Screen.Texts(page).Contains("Contraseña actualizada con exito."), "the change");
            LoginTests.LogIn("asosa", "nueva789", "30555666");
            Assert.Equal(2001, App.AppInfo.AccountNumber);
        }

        [Fact]
        public void Password_recovery_answers_what_the_server_checked()
        {
            Screen.Boot(StandInServer.SettingsUrl);
            Screen.WaitFor<LoginPage>();
            // The recovery page is pushed modally over the login page. Fill and Tap work on the
            // page instance, so the test does not wait for it to be shown.
            var page = new PasswordRecoveryPage();
            Application.Current.MainPage.Navigation.PushModalAsync(page);
            Screen.Fill(page, "DNI", "20111222");
            Screen.Fill(page, "Correo electrónico", "otro@correo.com");
            Screen.Tap(page, "Recuperar");
            // The first email does not match the DNI on the server and is refused. The second one
            // does match and gets the confirmation.
            Screen.Until(() => Screen.Texts(page).Contains("Los datos ingresados no corresponden a un usuario."), "the refusal");
            Screen.Fill(page, "Correo electrónico", "jperez@correo.com.ar");
            Screen.Tap(page, "Recuperar");
            Screen.Until(() => Screen.Texts(page).Contains("Le enviamos un correo con su nueva contraseña."), "the answer");
        }

        [Fact]
        public void The_contact_form_sends_a_complete_message_and_the_phone_button_calls()
        {
            Screen.Boot(StandInServer.SettingsUrl);
            var login = Screen.WaitFor<LoginPage>();
            Screen.Tap(login, "Teléfono");
            Assert.Equal(new Uri("tel:+541143210000"), Screen.Phone.OpenedUris.Last());

            Screen.Tap(login, "Contacto");
            // The contact form is matched by its type name because the test does not reference
            // that type.
            Screen.Until(() => Screen.Shown.GetType().Name == "Contact", "the contact form");
            var contact = Screen.Shown;
            Screen.Fill(contact, "Nombre", "Ana");
            Screen.Tap(contact, "Enviar");
            // With only the name filled, the validation message shows at once, without a request
            // being sent.
            Assert.Contains("Debe completar todos los campos", Screen.Texts(contact));

            Screen.Fill(contact, "Apellido", "Paz");
            Screen.Fill(contact, "Teléfono", "1155550000");
            Screen.Fill(contact, "Correo electrónico", "ana@correo.com");
            Screen.All<Editor>(contact).Single().Text = "Quiero abrir una cuenta";
            // The current ContactUrl is kept, and the setting is pointed at a loopback address
            // where the send is expected to fail. The failure must show as text on the form, and
            // no alert may be raised.
            var contactUrl = SysVar.GetUrl("ContactUrl");
            SysVar.Vars["urls"]["ContactUrl"] = "http://127.0.0.1:9/";
            Screen.Tap(contact, "Enviar");
            Screen.Until(() => Screen.Texts(contact).Contains("No se pudo enviar el mensaje."), "the failed send");
            Assert.Empty(Screen.Phone.Alerts);

            // With the real URL restored, a successful send returns to the login page.
            SysVar.Vars["urls"]["ContactUrl"] = contactUrl;
            Screen.Tap(contact, "Enviar");
            Screen.WaitFor<LoginPage>();
            Screen.Until(() => new System.Net.Http.HttpClient().GetStringAsync(StandInServer.Url + "api/contacto/mensajes").Result.Contains("Quiero abrir una cuenta"), "the message on the server");
        }

        [Fact]
        public void Contacts_of_the_user_come_from_the_server()
        {
            LoginTests.LogIn();
            Screen.Menu("Contactos");
            var page = Screen.WaitFor<ContactInformationPage>();
            Assert.Contains("Laura Méndez", Screen.Texts(page));
            Assert.Contains("Manager", Screen.Texts(page));
            // Volver leaves the contacts page and returns to AccountBrief.
            Screen.Tap(page, "Volver");
            Screen.WaitFor<AccountBrief>();
        }

        [Fact]
        public void The_scan_button_asks_the_camera_for_a_photo()
        {
            Screen.Boot(StandInServer.SettingsUrl);
            Screen.Tap(Screen.WaitFor<LoginPage>(), "Scan");
            var photo = Screen.WaitFor<TakePhoto>();
            // The media stub's request count is read before the tap, so the assertion holds
            // whatever earlier tests asked of the camera.
            var asked = Plugin.Media.CrossMedia.Current.Requests.Count;
            Screen.Tap(photo, "Take Photo");
            Assert.Equal(asked + 1, Plugin.Media.CrossMedia.Current.Requests.Count);
        }

        [Fact]
        public void The_test_page_posts_a_login_and_shows_it_is_done()
        {
            Screen.Boot(StandInServer.SettingsUrl);
            Screen.WaitFor<LoginPage>();
            var page = new TestPage();
            Application.Current.MainPage = page;
            Screen.Tap(page, "load data");
            Screen.Until(() => Screen.Texts(page).Contains("Todo"), "the loaded data");

            // The login URL is pointed where the request fails. The wait also requires IsBusy to
            // be false, so the page must clear its busy state after the failure.
            SysVar.Vars["urls"]["login"] = "http://127.0.0.1:9/";
            Screen.Tap(page, "load data");
            Screen.Until(() => Screen.Texts(page).Contains("No se pudo obtener la información") && !page.IsBusy, "the failed load");
        }

        [Fact]
        public void The_queries_menu_opens_the_chosen_query()
        {
            LoginTests.LogIn();
            // The history is cleared, and the queries page is created from its type name through
            // TypeHelper and set as the main page.
            App.Pages.Clear();
            var queries = (MasterDetailPage)Activator.CreateInstance(TypeHelper.GetType("QueriesMasterDetailPage"));
            Application.Current.MainPage = queries;
            // The queries menu is the only ListView inside the master. Its rows are tapped by
            // index, which is looked up from the item titles.
            var list = Screen.All<ListView>(queries.Master).Single();
            var items = ((IEnumerable<BelrozaMenuItem>)list.ItemsSource).ToList();
            list.NotifyRowTapped(items.FindIndex(i => i.Title == "Cuenta Corriente U$S"), null);
            var statement = Screen.WaitFor<AccountStatement>();
            Assert.False(statement._pesos);
        }

        [Fact]
        public void Onboarding_goes_from_the_landing_through_its_three_steps()
        {
            Screen.Boot(StandInServer.SettingsUrl);
            Screen.WaitFor<LoginPage>();
            var landing = new OnboardingLanding();
            Application.Current.MainPage = landing;
            // The landing page has two tabs. Screen.Shown resolves to its current tab, which is
            // expected to be StartNewOnboarding. The button text Iniciar Tramite has no accent,
            // unlike the tab title.
            Assert.Equal(new[] { "Iniciar Trámite", "Continuar Trámite" }, landing.Children.Select(c => c.Title));
            Screen.Tap(Screen.WaitFor<StartNewOnboarding>(), "Iniciar Tramite");
            Screen.Until(() => Screen.Shown.GetType().Name == "HumanPersonOnboarding", "step 1");
            Screen.Tap(Screen.Shown, "Continuar");
            Screen.Until(() => Screen.Shown.GetType().Name == "HumanPersonOnboardingStep2", "step 2");
            Screen.Tap(Screen.Shown, "Continuar");
            Screen.Until(() => Screen.Shown.GetType().Name == "HumanPersonOnboardingStep3", "step 3");
        }

        [Fact]
        public void Losing_the_network_shows_the_banner_and_regaining_it_reconnects()
        {
            LoginTests.LogIn();
            Screen.Menu("Precios");
            var prices = Screen.WaitFor<PricesPage>();
            // The test waits until the leaders panel holds five stocks, so the page is loaded and
            // subscribed before the network drops.
            Screen.Until(() => prices.Stocks.Count == 5, "the leaders panel");
            CrossConnectivity.Current.IsConnected = false;
            // A lost network drops the hub's socket, and with it the hub's groups.
            ((Microsoft.AspNetCore.SignalR.Client.HubConnection)typeof(SignalRClient).GetField("connection", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).StopAsync().Wait();
            // The banner follows IsConnected at once, without any pumping, both when the network
            // is lost and when it returns.
            Assert.True(prices.noConnectionLayout.IsVisible);
            CrossConnectivity.Current.IsConnected = true;
            Assert.False(prices.noConnectionLayout.IsVisible);
            // SignalRClient.IsConnected is passed as a method group. The test waits for the hub to
            // reconnect after connectivity returns.
            Screen.Until(SignalRClient.IsConnected, "the hub");
            StandInServer.Post("admin/cotizacion", ("ticker", "ALUA"), ("last", "1250"));
            Screen.Until(() => prices.Stocks.Single(s => s.Ticker == "ALUA").Price == 1250m, "quotes after the reconnect");
        }
    }
}
