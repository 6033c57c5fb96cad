// The phone's part of the start, as MainActivity does it on a phone: the Forms platform stand-in
// (main thread, timers, named sizes, OpenUri, system resources, alerts), the phone's state that
// the service stand-ins share, and the start of App. Android is not rebuilt here.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

[assembly: Dependency(typeof(PhoneHost.SystemResources))]

namespace PhoneHost
{
    public class Phone
    {
        public static Phone Current { get; private set; }

        public string DataFolder { get; }
        public TorvemexDevice Camera { get; }
        public Servers Servers { get; }
        public double Latitude { get; set; } = 35.681236;
        public double Longitude { get; set; } = 139.767125;

        /// <summary>Open alerts and action sheets, oldest first.</summary>
        public List<object> Dialogs { get; } = new List<object>();
        /// <summary>Shares, opened links and analytics events, as the phone would hand them on.</summary>
        public ConcurrentQueue<string> Log { get; } = new ConcurrentQueue<string>();
        public Dictionary<string, string> RemoteConfig { get; } = new Dictionary<string, string>();
        public Dictionary<string, Dictionary<string, string>> Database { get; } = new Dictionary<string, Dictionary<string, string>>();
        public torvemex.IImagePicker Picker { get; set; }

        static bool s_platform;
        int m_frame;
        readonly BlockingCollection<Action> m_queue = new BlockingCollection<Action>();
        readonly Thread m_thread;

        public Phone(string dataFolder, string cameraFolder)
        {
            DataFolder = Path.GetFullPath(dataFolder);
            Directory.CreateDirectory(DataFolder);
            Camera = new TorvemexDevice(cameraFolder ?? Path.Combine(DataFolder, "camera"));
            Servers = new Servers(Path.Combine(DataFolder, "cloud"));
            if (!File.Exists(Path.Combine(Servers.Folder, "fw", "latest.json")))
                Servers.PublishFirmware(Camera.Version, "pr170421.bin", Encoding.ASCII.GetBytes("TORVEMEX FW " + Camera.Version));
            m_thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            m_thread.Start();
            Current = this;
            Plugin.Geolocator.CrossGeolocator.Current = new Gps();
            if (!s_platform)
            {
                s_platform = true;
                Device.PlatformServices = new Platform();
                typeof(Device).GetProperty("Info", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                    .SetValue(null, new Info());
                MessagingCenter.Subscribe<Page, AlertArguments>(this, "Xamarin.SendAlert", (p, a) => Current.Show(p, a));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, "Xamarin.ShowActionSheet", (p, a) => Current.Show(p, a));
                // exAbsoluteLayout's renderer answers with a picture of the layer; here the layer is blank.
                MessagingCenter.Subscribe<torvemex.libs.view.exAbsoluteLayout>(this, "GetSource", layer => Task.Run(() =>
                {
                    using (var image = new ImageMagick.MagickImage(ImageMagick.MagickColors.Transparent, (uint)Math.Max(1, layer.Width), (uint)Math.Max(1, layer.Height)))
                        layer.OnLayoutSources(image.ToByteArray(ImageMagick.MagickFormat.Png));
                }));
            }
        }

        /// <summary>Creates the app on the main thread, as MainActivity's LoadApplication does.</summary>
        public Application Start(Func<Application> create)
        {
            return Invoke(() =>
            {
                var app = create();
                Application.Current = app;
                app.DescendantAdded += (s, e) => Frame();
                // The platform tells a page that it appears when it is shown.
                app.ModalPushed += (s, e) => e.Modal.SendAppearing();
                EnablePages();
                return app;
            });
        }

        /// <summary>Shows a dialog of the running app (an app started before it on this process shows nothing).</summary>
        void Show(Page page, object dialog)
        {
            Element root = page;
            while (root.Parent != null) root = root.Parent;
            if (root != Application.Current) return;
            lock (Dialogs) Dialogs.Add(dialog);
        }

        /// <summary>Answers the oldest open dialog that has a button of that text.</summary>
        public bool Answer(string button)
        {
            object dialog;
            lock (Dialogs) dialog = Dialogs.FirstOrDefault(d => d is AlertArguments a ? button == a.Accept || button == a.Cancel
                : d is ActionSheetArguments s && (button == s.Cancel || button == s.Destruction || s.Buttons.Contains(button)));
            if (dialog is AlertArguments alert && (button == alert.Accept || button == alert.Cancel))
            {
                lock (Dialogs) Dialogs.Remove(dialog);
                Post(() => alert.SetResult(button == alert.Accept));
                return true;
            }
            if (dialog is ActionSheetArguments sheet && (button == sheet.Cancel || button == sheet.Destruction || sheet.Buttons.Contains(button)))
            {
                lock (Dialogs) Dialogs.Remove(dialog);
                Post(() => sheet.SetResult(button));
                return true;
            }
            return false;
        }

        static readonly PropertyInfo s_enabled = typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        static IEnumerable<Element> All(Element e) => new[] { e }.Concat(((IElementController)e).LogicalChildren.ToList().SelectMany(All));

        /// <summary>After views are added, the next frame enables and lays them out.</summary>
        void Frame()
        {
            if (Interlocked.Exchange(ref m_frame, 1) == 0)
                Post(() => { m_frame = 0; EnablePages(); });
        }

        /// <summary>
        /// A renderer enables each view it shows and lays it out; here every view of the pages on the
        /// stacks is.
        /// </summary>
        public void EnablePages()
        {
            var app = Application.Current;
            if (app?.MainPage == null) return;
            foreach (var page in new[] { app.MainPage }.Concat(app.MainPage.Navigation.ModalStack).ToList())
            {
                var added = new List<Element>();
                foreach (var e in All(page).OfType<VisualElement>())
                {
                    if (!e.IsPlatformEnabled)
                    {
                        s_enabled.SetValue(e, true);
                        added.Add(e.Parent);
                        if (e is WebView web) Post(() => Web.Show(web));
                    }
                    else if (e.Width < 0 && e.IsVisible) added.Add(e.Parent);
                }
                // A page with no size yet is laid out at the fixed 360 × 640 screen in place of a
                // renderer's measure.
                if (page.Width <= 0) page.Layout(new Rectangle(0, 0, 360, 640));
                // Lays the new views out in place, parents first; the parents keep their sizes.
                foreach (var parent in added.Distinct().OfType<VisualElement>().Where(p => p.Width > 0))
                    parent.GetType().GetMethod("UpdateChildrenLayout", BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(parent, null);
            }
        }

        public bool IsMainThread => Thread.CurrentThread == m_thread;

        public void Post(Action action) => m_queue.Add(action);

        public T Invoke<T>(Func<T> func)
        {
            if (IsMainThread) return func();
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() => { try { done.SetResult(func()); } catch (Exception e) { done.SetException(e); } });
            return done.Task.GetAwaiter().GetResult();
        }

        public void Invoke(Action action) => Invoke(() => { action(); return 0; });

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new MainContext(this));
            foreach (var action in m_queue.GetConsumingEnumerable())
            {
                try { action(); }
                // An unhandled exception is reported and the app goes on, as MainActivity marks it handled.
                catch (Exception e) { Console.Error.WriteLine("unhandled: " + e); }
            }
        }

        class MainContext : SynchronizationContext
        {
            readonly Phone m_phone;
            public MainContext(Phone phone) { m_phone = phone; }
            public override void Post(SendOrPostCallback d, object state) => m_phone.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => m_phone.Invoke(() => d(state));
        }

        class Info : DeviceInfo
        {
            /// <summary>
            /// A fixed 1080 × 1920 screen at scale 3, which is 360 × 640 units, in place of the
            /// device's real display metrics.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        class Ticker : Xamarin.Forms.Internals.Ticker
        {
            Timer m_timer;
            /// <summary>
            /// A fixed 16 ms timer queues each tick on the main thread, where Android ticks with
            /// the display's frames.
            /// </summary>
            protected override void EnableTimer() => m_timer = new Timer(_ => Current.Post(() => SendSignals()), null, 16, 16);
            protected override void DisableTimer() { m_timer?.Dispose(); m_timer = null; }
        }

        class Platform : IPlatformServices
        {
            public bool IsInvokeRequired => !Current.IsMainThread;
            /// <summary>
            /// Always the light theme whatever the system setting, unlike Android, which follows
            /// the night mode.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public string RuntimePlatform => Device.Android;
            public void BeginInvokeOnMainThread(Action action) => Current.Post(action);
            public Xamarin.Forms.Internals.Ticker CreateTicker() => new Ticker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input) => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 12;
                    case NamedSize.Large: return 22;
                    default: return 14;
                }
            }
            /// <summary>
            /// Every name gives Color.Default here, whereas Android resolves its named platform
            /// colours.
            /// </summary>
            public Color GetNamedColor(string name) => Color.Default;
            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                using (var http = new System.Net.Http.HttpClient())
                    return new MemoryStream(await http.GetByteArrayAsync(uri, cancellationToken));
            }
            /// <summary>
            /// Isolated storage throws here, while Forms on Android returns the app's isolated
            /// store.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
            public void OpenUriAction(Uri uri) { Current.Log.Enqueue("open " + uri); Console.WriteLine("(opens " + uri + ")"); }
            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => Current.Post(() => { if (!callback()) timer.Dispose(); }), null, interval, interval);
            }
            public void QuitApplication() => Environment.Exit(0);
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                // No native control measures the view. The width is 8 units per character plus 16,
                // capped by the constraint (360 when unbounded), and the height is always 24; a
                // Button "Start" asks for 56 × 24.
                var text = (view as Label)?.Text ?? (view as Button)?.Text ?? "";
                var w = Math.Min(double.IsInfinity(widthConstraint) ? 360 : widthConstraint, 8 * text.Length + 16);
                return new SizeRequest(new Size(w, 24));
            }
        }
    }

    public class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
