// Stand-in for the phone, as Xamarin.Forms sees it (an Android head): platform services with a
// main-thread queue and timers, system resources, screen info, and the screen itself: which page
// is shown, its Appearing/Disappearing, and the alerts a user answers. It renders nothing.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Belroza.Stubs.Device
{
    public sealed class Phone : IPlatformServices
    {
        public static Phone Current { get; } = new Phone();

        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        int mainThread;
        Page shown, main;

        /// <summary>What the user answers to an alert with two buttons: true is the accept button.</summary>
        public bool AlertAnswer { get; set; } = true;
        public List<string> Alerts { get; } = new List<string>();
        public List<Uri> OpenedUris { get; } = new List<Uri>();
        public bool QuitRequested { get; private set; }
        public event Action<Page> PageShown;
        public event Action<string> Alerted;

        Phone()
        {
            Xamarin.Forms.Device.PlatformServices = this;
            Xamarin.Forms.Device.Info = new PhoneInfo();
            Xamarin.Forms.Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) =>
            {
                Alert($"{args.Title}: {args.Message}");
                args.SetResult(args.Cancel == null || AlertAnswer);
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) =>
            {
                Alert($"{args.Title}: {string.Join(" | ", args.Buttons)}");
                args.SetResult(args.Cancel);
            });
        }

        void Alert(string text)
        {
            Alerts.Add(text);
            Alerted?.Invoke(text);
        }

        /// <summary>
        /// Makes the calling thread the main (UI) thread: the queue runs there, and awaits there
        /// resume through it.
        /// </summary>
        public void TakeMainThread()
        {
            mainThread = Thread.CurrentThread.ManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext(this));
            shown = main = null;
            QuitRequested = false;
        }

        /// <summary>
        /// Runs the main-thread work queued so far, then shows the page now on screen.
        /// </summary>
        public void Pump(TimeSpan wait)
        {
            if (queue.TryTake(out var first, wait)) first();
            while (queue.TryTake(out var next)) next();
            // A new main page is a new screen: the modal pages of the old one are gone.
            if (Application.Current != null && Application.Current.MainPage != main)
            {
                main = Application.Current.MainPage;
                while (main != null && main.Navigation.ModalStack.Any(m => m != main)) main.Navigation.PopModalAsync(false);
            }
            var page = Application.Current == null ? null : OnScreen(Application.Current.MainPage);
            if (page != shown)
            {
                Enable(Application.Current.MainPage);
                var old = shown;
                shown = page;
                old?.SendDisappearing();
                page?.SendAppearing();
                if (page != null) PageShown?.Invoke(page);
            }
        }

        /// <summary>
        /// The pages on the phone's screen and in its stacks have their platform: they can show
        /// alerts.
        /// </summary>
        static void Enable(Page page, HashSet<Page> seen = null)
        {
            seen = seen ?? new HashSet<Page>();
            if (page == null || !seen.Add(page)) return;
            page.IsPlatformEnabled = true;
            foreach (var modal in page.Navigation.ModalStack) Enable(modal, seen);
            switch (page)
            {
                case MasterDetailPage master: Enable(master.Master, seen); Enable(master.Detail, seen); break;
                case NavigationPage navigation: foreach (var inner in navigation.Navigation.NavigationStack) Enable(inner, seen); break;
                case TabbedPage tabs: foreach (var tab in tabs.Children) Enable(tab, seen); break;
            }
        }

        /// <summary>
        /// The page the user sees: the top modal page, or the main page, and inside either the
        /// detail of a master-detail page, the top of a navigation page or the selected tab.
        /// </summary>
        public static Page OnScreen(Page page)
        {
            if (page == null) return null;
            var modal = page.Navigation.ModalStack.LastOrDefault();
            if (modal != null) page = modal;
            while (true)
            {
                switch (page)
                {
                    case MasterDetailPage master when master.Detail != null: page = master.Detail; break;
                    case NavigationPage navigation when navigation.CurrentPage != null: page = navigation.CurrentPage; break;
                    case TabbedPage tabs when tabs.CurrentPage != null: page = tabs.CurrentPage; break;
                    default: return page;
                }
            }
        }

        public bool IsInvokeRequired => Thread.CurrentThread.ManagedThreadId != mainThread;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Xamarin.Forms.Device.Android;

        public void BeginInvokeOnMainThread(Action action) => queue.Add(action);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (!callback()) timer.Dispose();
            }), null, interval, interval);
        }

        public Ticker CreateTicker() => new PhoneTicker(this);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: case NamedSize.Caption: return 12;
                case NamedSize.Medium: case NamedSize.Body: case NamedSize.Subtitle: return 16;
                case NamedSize.Large: case NamedSize.Header: return 20;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
                return new MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken));
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("no isolated storage on the phone stand-in");

        public void OpenUriAction(Uri uri)
        {
            OpenedUris.Add(uri);
            Console.WriteLine($"[phone] open {uri}");
        }

        public void QuitApplication() => QuitRequested = true;

        /// <summary>
        /// Native views measure as one line of text.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            => new SizeRequest(new Size(Math.Min(widthConstraint, 320), Math.Min(heightConstraint, 20)));

        sealed class MainThreadContext : SynchronizationContext
        {
            readonly Phone phone;
            public MainThreadContext(Phone phone) => this.phone = phone;
            public override void Post(SendOrPostCallback d, object state) => phone.BeginInvokeOnMainThread(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }

        sealed class PhoneTicker : Ticker
        {
            readonly Phone phone;
            Timer timer;
            public PhoneTicker(Phone phone) => this.phone = phone;
            protected override void EnableTimer() => timer = new Timer(_ => phone.BeginInvokeOnMainThread(() => SendSignals()), null, 16, 16);
            protected override void DisableTimer() => timer?.Dispose();
        }

        sealed class PhoneInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        sealed class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }
    }
}
