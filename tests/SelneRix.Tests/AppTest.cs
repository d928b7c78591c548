/*
 * Each test gets its own temporary data folder, exported as XDG_DATA_HOME, and has the static
 * category and township choices cleared. Start then seeds a ListingApiServer from a copy of
 * data.json that the test may edit, serves it on a free loopback port, and sends every HttpClient
 * request to it through a proxy. After that it launches App on Platform.Current. Do drives the
 * screen by text commands, Wait pumps the UI queue, and Dispose stops the server and deletes the
 * folder. Tests run one at a time because the proxy, the environment variable and Platform.Current
 * are process-wide.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ListingApi;
using SelneRix.Model;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelneRix.Tests
{
    // Starts the replacement API and App as the head does, with a fresh local database, and drives it by touch.
    public abstract class AppTest : IDisposable
    {
        /// <summary>
        /// Replaced on every StartApi; only the last server is stopped by Dispose.
        /// </summary>
        protected ListingApiServer Api;
        protected App app;
        // Requests this picks meet a closed port, as when the network drops.
        protected Func<Uri, bool> Unreachable = uri => false;
        /// <summary>
        /// The Guid in the name keeps each test's database and data.json apart from every other
        /// test.
        /// </summary>
        protected readonly string DataHome = Path.Combine(Path.GetTempPath(), "selnerix-" + Guid.NewGuid().ToString("N"));

        protected AppTest()
        {
            Directory.CreateDirectory(DataHome);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);
            // These selections are static and outlive a test, so one test's picked category or
            // township would otherwise leak into the next.
            CategoryPopupModel.selectedCategoryID = CategoryPopupModel.selectedCategoryName = "";
            TownshipPopupModel.selectedTownshipID = TownshipPopupModel.selectedTownshipName = "";
        }

        protected void StartApi(Action<JsonObject> changeData = null)
        {
            // A second Start in the same test stops the old server first, then reuses DataHome, so
            // the app sees its earlier database as on a relaunch.
            if (Api != null) Task.Run(Api.StopAsync).Wait();
            // Re-read from the build output on each start, so a changeData edit affects only this
            // start.
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json"))).AsObject();
            changeData?.Invoke(data);
            var path = Path.Combine(DataHome, "data.json");
            File.WriteAllText(path, data.ToJsonString());
            // Binding port 0 makes the OS pick a free port; the listener is stopped once the
            // number is read so the server can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Api = new ListingApiServer(path, url);
            Task.Run(Api.StartAsync).Wait();
            // Every HttpClient created after this goes through ApiProxy, so any host the app asks
            // for, for example api.search.example, lands on the local server.
            HttpClient.DefaultProxy = new ApiProxy { Api = new Uri(url), Test = this };
        }

        protected string Start(Action<JsonObject> changeData = null)
        {
            StartApi(changeData);
            Platform.Init();
            // Sizes that derive from screen height, such as the full-screen photo, then match the
            // console head.
            App.DisplayScreenHeight = SelneRix.Console.Program.ScreenHeight;
            app = new App();
            return Platform.Current.Start(app);
        }

        protected static string Do(string command) => Platform.Current.Do(command);

        // Awaits on the UI thread come back to its queue: pump it until the task is done.
        protected static T Wait<T>(Task<T> task)
        {
            // Fails the test if PumpUntil gives up before the task completes, instead of blocking
            // on Result.
            Assert.True(Platform.Current.PumpUntil(() => task.IsCompleted));
            return task.Result;
        }

        /// <summary>
        /// Counts only lines of the form two spaces, digits, colon, space, for example "  12: Hotel
        /// X"; header lines starting "==" are not counted.
        /// </summary>
        protected static int RowCount(string screen) => Regex.Matches(screen, @"^  \d+: ", RegexOptions.Multiline).Count;

        protected Page Top => ((NavigationPage)app.MainPage).CurrentPage;

        /// <summary>
        /// Null when nothing has been opened or alerted yet.
        /// </summary>
        protected static string LastEvent => Platform.Current.Events.LastOrDefault();

        class ApiProxy : IWebProxy
        {
            public Uri Api;
            public AppTest Test;
            public ICredentials Credentials { get; set; }
            /// <summary>
            /// Nothing listens on loopback port 1, so a picked request fails at connect while the
            /// others still reach the server.
            /// </summary>
            public Uri GetProxy(Uri destination) => Test.Unreachable(destination) ? new Uri("http://127.0.0.1:1") : Api;
            public bool IsBypassed(Uri host) => false;
        }

        public void Dispose()
        {
            if (Api != null) Task.Run(Api.StopAsync).Wait();
            try { Directory.Delete(DataHome, true); } catch (IOException) { }
        }
    }
}
