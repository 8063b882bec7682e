using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Plugin.Connectivity;
using Plugin.LocalNotification;
using QuanoVio.Host;
using QuanoVio.Utilities;
using Rg.Plugins.Popup.Services;
using SQLite;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuanoVio.Tests
{
    /// <summary>
    /// Starts the server stand-in once for the whole run, on the loopback address in
    /// QUANOVIO_TEST_IP (127.0.0.2 unless set), and keeps the app's files in a folder of its own.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public static readonly string Ip = Environment.GetEnvironmentVariable("QUANOVIO_TEST_IP") ?? "127.0.0.2";
        public static readonly HttpClient Http = new HttpClient { BaseAddress = new Uri("http://" + Ip + ":5080") };
        readonly Process server;

        public ServerFixture()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("quanovio").FullName);
            var root = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs"))) root = Path.GetDirectoryName(root);
            var dll = Directory.GetFiles(Path.Combine(root, "stubs", "QuanoVio.Server", "bin"), "QuanoVio.Server.dll", SearchOption.AllDirectories).First();
            server = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls \"http://{Ip}:5080;http://{Ip}:80\"") { RedirectStandardOutput = true, WorkingDirectory = Path.GetDirectoryName(dll) });
            server.BeginOutputReadLine();
            for (int i = 0; i < 100 && !Reachable(Ip, 80); i++) Thread.Sleep(100);
        }

        static bool Reachable(string ip, int port)
        {
            try { using (new TcpClient(ip, port)) return true; } catch (SocketException) { return false; }
        }

        public void Dispose()
        {
            server.Kill();
            server.WaitForExit();
        }
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<ServerFixture>
    {
    }

    /// <summary>
    /// Each test starts from nothing: no database file, the statics as the app first sets them,
    /// the network on, no popups or notifications, and the settings pointed at the test server.
    /// The app then runs through the host as a person uses it, and a test fails where the app
    /// crashed (an exception that reached the host's main loop).
    /// </summary>
    [Collection("app")]
    public abstract class AppTest : IDisposable
    {
        protected PhoneHost Host;
        readonly StringWriter errors = new StringWriter();

        /// <summary>An address of the server's machine where nothing answers: a request that fails.</summary>
        protected static readonly string Nowhere = "http://" + ServerFixture.Ip + ":5081";

        protected AppTest()
        {
            Console.SetError(errors);
            SQLiteAsyncConnection.ResetPool();
            File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "QuanoVioDb.db3"));
            CrossConnectivity.Current.IsConnected = true;
            NotificationCenter.Current.Clear();
            ResetApp();
        }

        /// <summary>
        /// What a new launch of the app starts from: its statics as first set, no popups, no
        /// loading, the settings pointed at the test server. The database and the device's
        /// network and notifications stay.
        /// </summary>
        static void ResetApp()
        {
            typeof(App).GetField("database", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            ResetStatics(typeof(StaticVariables));
            ResetStatics(typeof(BindingClass));
            typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            var ip = ServerFixture.Ip;
            StaticVariables.ServerAddress = StaticVariables.ServerAddressR = ip;
            StaticVariables.APILinkXPRT = "http://" + ip + ":5080";
            StaticVariables.APILink = "http://" + ip + ":80";
            StaticVariables.DirectionsAPILink = "http://" + ip + ":5080/maps/api/directions";
            while (PopupNavigation.Instance.PopupStack.Count > 0) PopupNavigation.Instance.PopAsync();
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
        }

        static readonly System.Collections.Generic.Dictionary<FieldInfo, object> initial = new System.Collections.Generic.Dictionary<FieldInfo, object>();

        /// <summary>
        /// Puts each static field back as the first test found it: the same value, or a new
        /// object of the same type.
        /// </summary>
        static void ResetStatics(Type type)
        {
            foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!initial.TryGetValue(field, out var value))
                    initial[field] = value = field.GetValue(null);
                field.SetValue(null, value == null || value is string || field.FieldType.IsValueType ? value : Activator.CreateInstance(value.GetType()));
            }
        }

        /// <summary>Starts the app and waits for the Forex Rates screen after the splash.</summary>
        protected void Start(string firstScreen = "== Forex Rates ==")
        {
            Host = PhoneHost.Start();
            See(firstScreen, 20);
        }

        /// <summary>Ends this run of the app and launches it again on the same database.</summary>
        protected void Restart(string firstScreen = "== Forex Rates ==")
        {
            Host.End();
            ResetApp();
            Start(firstScreen);
        }

        protected void Do(string command) => Host.Do(command);

        /// <summary>Waits for the text on the screen, failing with the screen when it never shows.</summary>
        protected void See(string text, double seconds = 15)
        {
            Assert.True(Host.WaitFor(text, seconds), "Not on screen: " + text + "\n" + Host.Screen);
        }

        protected void DontSee(string text) => Assert.DoesNotContain(text, Host.Screen);

        /// <summary>Runs the code on the app's main loop and returns what it gives.</summary>
        protected T OnMain<T>(Func<T> get)
        {
            T value = default;
            Host.Loop.Invoke(() => value = get());
            return value;
        }

        /// <summary>Waits up to ten seconds for the condition.</summary>
        protected static bool Until(Func<bool> condition) => SpinWait.SpinUntil(condition, 10000);

        protected static string Server(HttpMethod method, string path)
        {
            var response = ServerFixture.Http.Send(new HttpRequestMessage(method, path));
            return response.Content.ReadAsStringAsync().Result;
        }

        public void Dispose()
        {
            Host?.End();
            Assert.DoesNotContain("Unhandled", errors.ToString());
        }
    }
}
