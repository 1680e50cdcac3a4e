using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Belroza.Host;
using Belroza.Stubs.Device;
using Xamarin.Forms;
using Xunit;

namespace Belroza.Tests.Ui
{
    /// <summary>
    /// Drives the app as a user on the phone stand-in: boots it as the host does, runs its main
    /// thread until what is expected is on screen, and finds, fills and taps the views of a page.
    /// </summary>
    public static class Screen
    {
        public static Phone Phone => Phone.Current;

        public static string NewDataFolder() => Directory.CreateTempSubdirectory("belroza-test").FullName;

        public static CloseApp Boot(string settingsUrl, string dataFolder = null)
        {
            Phone.Alerts.Clear();
            Phone.AlertAnswer = true;
            // A new start is a new process: the app's session state starts empty.
            Belroza.Mobile.UI.App.Token = string.Empty;
            Belroza.Mobile.UI.App.Demo = false;
            Belroza.Mobile.UI.App.AppInfo = new Belroza.Mobile.UI.Models.Auth.AppModel();
            return Program.Boot(settingsUrl, dataFolder ?? NewDataFolder());
        }

        public static Page Shown => Phone.OnScreen(Application.Current?.MainPage);

        /// <summary>
        /// Runs the main thread until the condition holds; fails after the timeout.
        /// </summary>
        public static void Until(Func<bool> condition, string what, int seconds = 15)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (true)
            {
                Phone.Pump(TimeSpan.FromMilliseconds(20));
                bool done;
                try { done = condition(); } catch (Exception) { done = false; }
                if (done) return;
                Assert.True(DateTime.UtcNow < end, $"timed out waiting for {what}; on screen: {Shown?.GetType().Name}");
            }
        }

        public static T WaitFor<T>(int seconds = 15) where T : Page
        {
            Until(() => Shown is T, typeof(T).Name, seconds);
            return (T)Shown;
        }

        public static IEnumerable<Element> Tree(Element root)
        {
            yield return root;
            IEnumerable<Element> children = root switch
            {
                ContentPage page => new Element[] { page.Content },
                ContentView view => new Element[] { view.Content },
                ScrollView scroll => new Element[] { scroll.Content },
                Layout layout => layout.Children.OfType<Element>(),
                _ => Enumerable.Empty<Element>()
            };
            foreach (var child in children.Where(c => c != null))
                foreach (var element in Tree(child))
                    yield return element;
        }

        public static IEnumerable<T> All<T>(Element root) => Tree(root).OfType<T>();

        public static Button Button(Element root, string text) => All<Button>(root).First(b => b.Text == text);

        public static void Tap(Element root, string buttonText) => Button(root, buttonText).SendClicked();

        public static void Fill(Element root, string placeholder, string text) =>
            All<Entry>(root).First(e => e.Placeholder == placeholder).Text = text;

        /// <summary>
        /// Taps an entry of the side menu of the main page.
        /// </summary>
        public static void Menu(string title)
        {
            var master = (MasterDetailPage)Application.Current.MainPage;
            var list = ((Belroza.Mobile.UI.Forms.Main.Menu.MainMenuPage)master.Master).Menu.Single();
            var items = ((IEnumerable<Belroza.Mobile.Services.Menu.BelrozaMenuItem>)list.ItemsSource).ToList();
            list.NotifyRowTapped(items.FindIndex(i => i.Title == title), null);
        }

        /// <summary>
        /// Taps a view through its first tap gesture.
        /// </summary>
        public static void TapView(View view) =>
            ((TapGestureRecognizer)view.GestureRecognizers.First(g => g is TapGestureRecognizer)).SendTapped(view);

        public static string Texts(Element root) => string.Join(" | ", All<Label>(root).Select(l => l.Text).Where(t => !string.IsNullOrEmpty(t)));
    }
}
