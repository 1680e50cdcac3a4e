using System;
using System.IO;
using Belroza.Mobile.UI;
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Stubs.Device;
using Xamarin.Forms;

namespace Belroza.Host
{
    /// <summary>
    /// What a phone head does: puts the phone stand-in under Xamarin.Forms, registers the app's
    /// platform services, starts the app, runs its main thread and shows which page is on screen,
    /// until the app closes.
    /// Options: --settings-url URL (where the settings documents are read; default the app's own)
    ///          --data FOLDER (where saved texts and credentials are kept; default ./belroza-data)
    /// </summary>
    public static class Program
    {
        public static CloseApp Boot(string settingsUrl, string dataFolder)
        {
            var phone = Phone.Current;
            phone.TakeMainThread();
            if (settingsUrl != null) Const.SettingsUrl = settingsUrl;
            var closeApp = new CloseApp();
            DependencyService.RegisterSingleton<ISaveAndLoad>(new FileSaveAndLoad(dataFolder));
            DependencyService.RegisterSingleton<ICloseApp>(closeApp);
            new App();
            return closeApp;
        }

        public static int Main(string[] args)
        {
            string Option(string name, string fallback)
            {
                var i = Array.IndexOf(args, name);
                return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
            }

            var phone = Phone.Current;
            phone.PageShown += page => Console.WriteLine($"[screen] {page.GetType().Name}: {page.Title}");
            phone.Alerted += text => Console.WriteLine($"[alert] {text}");
            var closeApp = Boot(Option("--settings-url", null), Option("--data", Path.Combine(Directory.GetCurrentDirectory(), "belroza-data")));
            while (!closeApp.Closed && !phone.QuitRequested)
                phone.Pump(TimeSpan.FromMilliseconds(100));
            Console.WriteLine("[closed]");
            return 0;
        }
    }
}
