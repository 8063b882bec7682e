// Stand-in for the phone's platform (Android) that loads App: platform services with one main
// loop thread, the platform-service implementations the app takes from DependencyService, pages
// appearing as they are shown, the printed screen, and the commands a person gives.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Connectivity;
using Plugin.LocalNotification;
using QuanoVio.Services;
using QuanoVio.Utilities;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Internals;

namespace QuanoVio.Host
{
    /// <summary>
    /// The main loop: one thread runs every posted action, awaits and timer; after each action the
    /// shown pages are brought up to date and the screen is drawn again.
    /// </summary>
    public class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        public Thread Thread { get; private set; }
        public Action AfterEach;

        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

        public void Post(Action action)
        {
            try { queue.Add(action); } catch (InvalidOperationException) { }
        }

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

        /// <summary>Runs the action on the loop and waits for it.</summary>
        public void Invoke(Action action)
        {
            if (Thread.CurrentThread == Thread) { action(); return; }
            var done = new TaskCompletionSource<bool>();
            Post(() => { try { action(); done.SetResult(true); } catch (Exception e) { done.SetException(e); } });
            done.Task.Wait();
        }

        public void Start()
        {
            Thread = new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var action in queue.GetConsumingEnumerable())
                {
                    // An exception from a posted action is written to standard error and the loop
                    // goes on. On Android, an unhandled exception on the main thread ends the app.
                    try { action(); }
                    catch (Exception e) { Console.Error.WriteLine("Unhandled: " + e); }
                    try { AfterEach?.Invoke(); }
                    catch (Exception e) { Console.Error.WriteLine("Host: " + e); }
                }
            }) { IsBackground = true, Name = "main" };
            Thread.Start();
        }

        public void Stop() => queue.CompleteAdding();
    }

    class PlatformServices : IPlatformServices
    {
        readonly PhoneHost host;
        public PlatformServices(PhoneHost host) { this.host = host; }
        public bool IsInvokeRequired => Thread.CurrentThread != host.Loop.Thread;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// This is always Light here, while Android follows the device's theme setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public void BeginInvokeOnMainThread(Action action) => host.Loop.Post(action);
        public Ticker CreateTicker() => new LoopTicker(host.Loop);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);
        /// <summary>
        /// This throws here, while Xamarin.Forms on Android returns the app's isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        /// <summary>
        /// This prints the address instead of handing it to another app as Android does.
        /// </summary>
        public void OpenUriAction(Uri uri) => host.Print("[open " + uri + "]");
        public void QuitApplication() => host.End();
        /// <summary>
        /// Every view measures 0 by 0 here, while Android measures the native view against the
        /// given constraints.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));

        /// <summary>Android's named font sizes.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => host.Loop.Post(() =>
            {
                if (callback()) timer.Change(interval, Timeout.InfiniteTimeSpan);
                else timer.Dispose();
            }), null, interval, Timeout.InfiniteTimeSpan);
        }
    }

    class LoopTicker : Ticker
    {
        readonly MainLoop loop;
        Timer timer;
        public LoopTicker(MainLoop loop) { this.loop = loop; }
        protected override void EnableTimer() => timer = new Timer(_ => loop.Post(() => SendSignals()), null, 16, 16);
        protected override void DisableTimer() => timer?.Dispose();
    }

    class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    class NativeHelper : INativeHelper
    {
        readonly PhoneHost host;
        public NativeHelper(PhoneHost host) { this.host = host; }
        public void CloseApplication() => host.End();
    }

    class GPSLocationHelper : IGPSLocationHelper
    {
        readonly PhoneHost host;
        public GPSLocationHelper(PhoneHost host) { this.host = host; }
        public void DisplayLocationSettingsRequest() => host.Print("[location settings asked for]");
    }

    /// <summary>Scales a picture down so its longer side is at most 600 pixels, as a JPEG.</summary>
    class ImageResizer : IImageResizer
    {
        public byte[] ResizeImage(byte[] imageData)
        {
            using (var bitmap = SKBitmap.Decode(imageData))
            {
                float scale = Math.Min(1f, 600f / Math.Max(bitmap.Width, bitmap.Height));
                using (var resized = bitmap.Resize(new SKImageInfo((int)(bitmap.Width * scale), (int)(bitmap.Height * scale)), SKSamplingOptions.Default))
                using (var image = SKImage.FromBitmap(resized))
                    return image.Encode(SKEncodedImageFormat.Jpeg, 80).ToArray();
            }
        }
    }

    /// <summary>
    /// What the phone answers where Xamarin.Essentials has no platform here: the permission dialog,
    /// answered "Allow"; the location, the last fix (gps), with location turned off before one; and
    /// the apps that open a web address, which print it and fetch nothing.
    /// </summary>
    static class PhoneEssentials
    {
        static bool patched;

        /// <summary>The last location fix; null while there is none.</summary>
        public static Xamarin.Essentials.Location Fix;

        public static void Patch()
        {
            if (patched) return;
            patched = true;
            var harmony = new HarmonyLib.Harmony("QuanoVio.Host");
            void Prefix(Type type, string method, string prefix, params Type[] args) =>
                harmony.Patch(HarmonyLib.AccessTools.Method(type, method, args.Length == 0 ? null : args), prefix: new HarmonyLib.HarmonyMethod(typeof(PhoneEssentials), prefix));
            Prefix(typeof(Xamarin.Essentials.Permissions.BasePlatformPermission), "CheckStatusAsync", nameof(Granted));
            Prefix(typeof(Xamarin.Essentials.Permissions.BasePlatformPermission), "RequestAsync", nameof(Granted));
            Prefix(typeof(Xamarin.Essentials.Geolocation), "PlatformLocationAsync", nameof(Located));
            Prefix(typeof(Xamarin.Essentials.Launcher), "PlatformCanOpenAsync", nameof(CanOpen), typeof(Uri));
            Prefix(typeof(Xamarin.Essentials.Launcher), "PlatformOpenAsync", nameof(Open), typeof(Uri));
        }

        /// <summary>
        /// Every permission check and request answers Granted at once. Android would report the
        /// real status and show its dialog.
        /// </summary>
        static bool Granted(ref Task<Xamarin.Essentials.PermissionStatus> __result)
        {
            __result = Task.FromResult(Xamarin.Essentials.PermissionStatus.Granted);
            return false;
        }

        /// <summary>
        /// Before the first gps command there is no fix, and the call fails as if location were
        /// turned off. After one, it returns that same fix until the next gps command.
        /// </summary>
        static bool Located(ref Task<Xamarin.Essentials.Location> __result)
        {
            __result = Fix == null ? Task.FromException<Xamarin.Essentials.Location>(new Xamarin.Essentials.FeatureNotEnabledException("Location is turned off.")) : Task.FromResult(Fix);
            return false;
        }

        /// <summary>
        /// Only http and https addresses count as openable here. Android instead asks whether any
        /// installed app handles the address.
        /// </summary>
        static bool CanOpen(Uri uri, ref Task<bool> __result)
        {
            __result = Task.FromResult(uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
            return false;
        }

        /// <summary>
        /// Opening an address only prints it through OpenUriAction and finishes at once, with no
        /// app launched.
        /// </summary>
        static bool Open(Uri uri, ref Task __result)
        {
            Device.PlatformServices.OpenUriAction(uri);
            __result = Task.CompletedTask;
            return false;
        }
    }

    /// <summary>There is no SMS inbox here, so nothing is listened to.</summary>
    class SmsRetriever : IListenToSmsRetriever
    {
        public void ListenToSmsRetriever() { }
    }

    /// <summary>
    /// One run of the app. Start builds App on the main loop; Do runs one command; Screen is the
    /// screen as last drawn.
    /// </summary>
    public class PhoneHost
    {
        public MainLoop Loop { get; } = new MainLoop();
        public App App { get; private set; }
        public string Screen { get; private set; } = "";
        public bool Ended { get; private set; }
        public readonly ManualResetEventSlim EndedEvent = new ManualResetEventSlim();
        readonly Action<string> print;
        readonly List<AlertArguments> dialogs = new List<AlertArguments>();
        List<Page> shown = new List<Page>();
        List<(string text, Action tap)> targets = new List<(string, Action)>();

        public PhoneHost(Action<string> print) { this.print = print; }

        public void Print(string line) => print?.Invoke(line);

        public static PhoneHost Start(Action<string> print = null)
        {
            var host = new PhoneHost(print);
            host.Loop.AfterEach = host.Refresh;
            host.Loop.Start();
            host.Loop.Invoke(() =>
            {
                PhoneEssentials.Patch();
                PhoneEssentials.Fix = null;
                NotificationCenter.Current.Notified += host.Notify;
                Device.PlatformServices = new PlatformServices(host);
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
                DependencyService.RegisterSingleton<INativeHelper>(new NativeHelper(host));
                DependencyService.RegisterSingleton<IGPSLocationHelper>(new GPSLocationHelper(host));
                DependencyService.RegisterSingleton<IImageResizer>(new ImageResizer());
                DependencyService.RegisterSingleton<IListenToSmsRetriever>(new SmsRetriever());
                MessagingCenter.Subscribe<Page, AlertArguments>(host, Page.AlertSignalName, (page, args) => host.dialogs.Add(args));
                host.App = new App();
                Application.SetCurrentApplication(host.App);
                host.App.SendStart();
            });
            return host;
        }

        public void End()
        {
            if (Ended) return;
            Ended = true;
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            NotificationCenter.Current.Notified -= Notify;
            Loop.Stop();
            Print("[app closed]");
            EndedEvent.Set();
        }

        /// <summary>The phone's tray shows a notification: printed once, as the app shows it.</summary>
        void Notify(NotificationRequest request) => Print("[notification] " + request.Title + " / " + request.Description);

        /// <summary>Runs one command: tap, type, menu, back, pull, wait, gps, network or quit.</summary>
        public void Do(string command)
        {
            var parts = command.Trim().Split(' ', 2);
            var arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "wait": Thread.Sleep(TimeSpan.FromSeconds(double.Parse(arg, System.Globalization.CultureInfo.InvariantCulture))); return;
                case "quit": End(); return;
                case "": return;
            }
            if (Ended) return;
            Loop.Invoke(() =>
            {
                switch (parts[0])
                {
                    case "tap": Tap(arg); break;
                    case "type": Type(arg); break;
                    case "menu":
                        var md = Chain().OfType<MasterDetailPage>().FirstOrDefault();
                        if (md == null) Print("[no menu here]");
                        else md.IsPresented = true;
                        break;
                    case "back": Back(); break;
                    case "pull": Pull(); break;
                    case "gps":
                        var ll = arg.Split(' ').Select(x => double.Parse(x, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                        StaticVariables.CurrentPosition = PhoneEssentials.Fix = new Xamarin.Essentials.Location(ll[0], ll[1]);
                        break;
                    case "network":
                        if (arg == "on" || arg == "off") CrossConnectivity.Current.IsConnected = arg == "on";
                        else Print("[network on or network off: " + arg + "]");
                        break;
                    default: Print("[unknown command: " + command + "]"); break;
                }
            });
        }

        /// <summary>Waits until the screen shows the text; false after the timeout.</summary>
        public bool WaitFor(string text, double seconds = 15)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < until)
            {
                if (Screen.Contains(text)) return true;
                Thread.Sleep(50);
            }
            return Screen.Contains(text);
        }

        /// <summary>The element with that x:Name on the shown pages and popups.</summary>
        public T Find<T>(string name) where T : class
        {
            T found = null;
            Loop.Invoke(() => found = Chain().Concat(PopupNavigation.Instance.PopupStack).Select(p => p.FindByName(name) as T).LastOrDefault(x => x != null));
            return found;
        }

        void Tap(string text)
        {
            var target = targets.FirstOrDefault(t => t.text == text);
            if (target.tap == null) target = targets.FirstOrDefault(t => t.text != null && t.text.Contains(text));
            if (target.tap == null) Print("[nothing to tap: " + text + "]");
            else target.tap();
        }

        /// <summary>Types into the entry whose placeholder or x:Name starts the argument.</summary>
        void Type(string arg)
        {
            foreach (var root in Roots().Reverse())
                foreach (var entry in Views(root).OfType<Entry>().Where(e => e.IsVisible))
                {
                    var name = new[] { entry.Placeholder, arg.Split(' ')[0] }.FirstOrDefault(n => n != null && (arg == n || arg.StartsWith(n + " ")) && (n == entry.Placeholder || root.FindByName(n) == entry));
                    if (name == null) continue;
                    entry.Text = arg.Length > name.Length ? arg.Substring(name.Length + 1) : "";
                    return;
                }
            Print("[no field: " + arg + "]");
        }

        /// <summary>
        /// Pulls down the shown list that refreshes on a pull, the topmost popup's first, else the
        /// page's: the list starts refreshing and its RefreshCommand runs, as under a finger.
        /// </summary>
        void Pull()
        {
            var list = new Page[] { PopupNavigation.Instance.PopupStack.LastOrDefault(), Chain().Last() }.Where(p => p != null)
                .SelectMany(Views).OfType<ListView>().FirstOrDefault(l => l.IsVisible && l.IsPullToRefreshEnabled);
            if (list == null) Print("[nothing to pull]");
            else list.BeginRefresh();
        }

        void Back()
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0)
                PopupNavigation.Instance.PopAsync();
            else if (!Application.Current.MainPage.SendBackButtonPressed())
                End();
        }

        /// <summary>The pages shown now, outermost first.</summary>
        IEnumerable<Page> Chain()
        {
            var page = App?.MainPage;
            while (page != null)
            {
                yield return page;
                if (page is MasterDetailPage md)
                {
                    yield return md.Master;
                    page = md.Detail;
                }
                else page = (page as NavigationPage)?.CurrentPage;
            }
        }

        IEnumerable<Page> Roots() => Chain().Concat(PopupNavigation.Instance.PopupStack);

        /// <summary>
        /// Sends Disappearing and Appearing as the shown pages change, marks shown pages as having
        /// a platform, and draws the screen again when it changed.
        /// </summary>
        void Refresh()
        {
            if (Ended || App == null) return;
            var now = Chain().ToList();
            foreach (var page in shown.Where(p => !now.Contains(p)).Reverse().ToList())
                page.SendDisappearing();
            shown = now;
            foreach (var page in Roots().ToList())
            {
                ((IVisualElementController)page).IsPlatformEnabled = true;
                if (now.Contains(page)) page.SendAppearing();
            }
            var screen = Draw();
            if (screen != Screen)
            {
                Screen = screen;
                Print(screen);
            }
        }

        string Draw()
        {
            var sb = new StringBuilder();
            targets = new List<(string, Action)>();
            foreach (var dialog in dialogs.Where(d => !d.Result.Task.IsCompleted).Take(1))
            {
                sb.AppendLine("[dialog] " + dialog.Title + (string.IsNullOrEmpty(dialog.Message) ? "" : " / " + dialog.Message));
                if (dialog.Accept != null) Add(sb, "[" + dialog.Accept + "]", dialog.Accept, () => dialog.SetResult(true), 1);
                if (dialog.Cancel != null) Add(sb, "[" + dialog.Cancel + "]", dialog.Cancel, () => dialog.SetResult(false), 1);
            }
            foreach (var popup in PopupNavigation.Instance.PopupStack.Reverse())
            {
                sb.AppendLine("-- popup --");
                Walk(popup.Content, sb, null, 1);
            }
            var page = Chain().Last();
            var md = Chain().OfType<MasterDetailPage>().LastOrDefault();
            if (md != null && md.IsPresented)
            {
                sb.AppendLine("-- menu --");
                Walk(((ContentPage)md.Master).Content, sb, null, 1);
            }
            sb.AppendLine("== " + page.Title + " ==");
            var titleView = NavigationPage.GetTitleView(page);
            if (titleView != null) Walk(titleView, sb, null, 1);
            if (page is ContentPage content) Walk(content.Content, sb, null, 1);
            if (Acr.UserDialogs.UserDialogs.Instance.IsLoading) sb.AppendLine("[loading]");
            return sb.ToString();
        }

        void Add(StringBuilder sb, string line, string text, Action tap, int depth)
        {
            sb.Append(' ', depth * 2).AppendLine(line);
            if (tap != null) targets.Add((text, tap));
        }

        static IEnumerable<Element> Children(Element element) => ((IElementController)element).LogicalChildren;

        static IEnumerable<Element> Views(Element root) => new[] { root }.Concat(Children(root).SelectMany(Views));

        static Action TapOf(Element element)
        {
            if (element is Button button) return button.SendClicked;
            var tap = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            return tap == null ? null : () => tap.SendTapped((View)element);
        }

        /// <summary>Draws the visible texts under the element and notes what each one taps.</summary>
        void Walk(Element element, StringBuilder sb, Action tap, int depth)
        {
            if (element == null || (element is VisualElement visual && !visual.IsVisible)) return;
            tap = TapOf(element) ?? tap;
            switch (element)
            {
                case Label label:
                    if (label.FormattedText != null)
                    {
                        foreach (var span in label.FormattedText.Spans)
                        {
                            var spanTap = span.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                            Add(sb, span.Text, span.Text?.Trim(), spanTap == null ? tap : () => spanTap.SendTapped(label), depth);
                        }
                    }
                    else if (!string.IsNullOrEmpty(label.Text)) Add(sb, label.Text, label.Text, tap, depth);
                    return;
                case Button button:
                    Add(sb, "[" + (button.Text ?? (button.ImageSource as FileImageSource)?.File) + "]", button.Text ?? (button.ImageSource as FileImageSource)?.File, tap, depth);
                    return;
                case Entry entry:
                    Add(sb, "[entry " + (entry.Placeholder ?? "") + ": " + entry.Text + "]", entry.Placeholder, null, depth);
                    return;
                case Image image:
                    var source = image.Source is FileImageSource file ? file.File : image.Source != null ? "picture" : null;
                    if (source != null) Add(sb, "(" + source + ")", source, tap, depth);
                    return;
                case WebView web:
                    if (web.Source is HtmlWebViewSource html && html.Html != null)
                        Add(sb, Regex.Replace(Regex.Replace(html.Html, "<head>.*?</head>|<[^>]+>", " "), @"\s+", " ").Trim(), null, null, depth);
                    return;
                case Map map:
                    foreach (var pin in map.Pins)
                        Add(sb, "(pin " + pin.Label + ")", pin.Label, () => map.SendPinClicked(pin), depth);
                    foreach (var line in map.Polylines)
                        Add(sb, "(route " + string.Join(" -> ", line.Positions.Select(p => p.Latitude + "," + p.Longitude)) + ")", null, null, depth);
                    return;
                case ListView list:
                    var controller = (IListViewController)list;
                    Walk(controller.HeaderElement, sb, tap, depth);
                    var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                    for (int i = 0; i < cells.Count; i++)
                    {
                        var cell = cells[i];
                        int index = i;
                        sb.Append(' ', depth * 2).AppendLine("-");
                        if (cell is ViewCell viewCell) Walk(viewCell.View, sb, () => list.NotifyRowTapped(index, cell), depth + 1);
                        else if (cell is TextCell textCell) Add(sb, textCell.Text, textCell.Text, () => list.NotifyRowTapped(index, cell), depth + 1);
                    }
                    Walk(controller.FooterElement, sb, tap, depth);
                    return;
            }
            foreach (var child in Children(element))
                Walk(child, sb, tap, depth);
        }
    }
}
