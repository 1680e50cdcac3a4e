/*
 * Checks how the app starts without settings. It traces a retry on NoConnectionPage, an offline
 * start from the settings copy saved in the data folder, and a refusal of empty settings.
 * FirestoreDocument wraps a settings string in the document shape the app reads.
 */
using System.IO;
using Belroza.Mobile.UI.Forms.Test;
using Belroza.Mobile.UI.Forms.User;
using Belroza.Tests.Services;
using Xunit;

namespace Belroza.Tests.Ui
{
    public class StartTests
    {
        /// <summary>
        /// The settings text goes, as one string, into fields.S.stringValue. For example, "{}"
        /// becomes {"name":"Routes/Belroza1.0","fields":{"S":{"stringValue":"{}"}}}.
        /// </summary>
        public static string FirestoreDocument(string settings) =>
            Newtonsoft.Json.JsonConvert.SerializeObject(new { name = "Routes/Belroza1.0", fields = new { S = new { stringValue = settings } } });

        [Fact]
        public void Without_settings_the_app_asks_to_retry_and_starts_once_they_can_be_had_then_starts_offline_from_the_saved_copy()
        {
            var data = Screen.NewDataFolder();
            using var settingsServer = new LoopbackServer();
            Screen.Boot("http://127.0.0.1:9/nothing/", data);
            var noConnection = Screen.WaitFor<NoConnectionPage>();
            Plugin.Connectivity.CrossConnectivity.Current.IsConnected = false;
            Plugin.Connectivity.CrossConnectivity.Current.IsConnected = true;

            settingsServer.Respond = form => FirestoreDocument(File.ReadAllText("settings.json"));
            // Const.SettingsUrl is overwritten so that the retry reads settings.json through the
            // loopback server.
            Belroza.Mobile.UI.BaseHelpers.Const.SettingsUrl = settingsServer.Url + "Routes/";
            Screen.Tap(noConnection, "Reintentar");
            Screen.WaitFor<LoginPage>();

            // The same data folder and the unreachable URL now reach the login page, which shows
            // the earlier start saved a copy.
            Screen.Boot("http://127.0.0.1:9/nothing/", data);
            Screen.WaitFor<LoginPage>();

            // "{}" as settings, with a new data folder, is expected to leave the app on
            // NoConnectionPage.
            settingsServer.Respond = form => FirestoreDocument("{}");
            Screen.Boot(settingsServer.Url + "Routes/");
            Screen.WaitFor<NoConnectionPage>();
        }
    }
}
