using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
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
        protected ListingApiServer Api;
        protected App app;
        protected readonly string DataHome = Path.Combine(Path.GetTempPath(), "selnerix-" + Guid.NewGuid().ToString("N"));

        protected AppTest()
        {
            Directory.CreateDirectory(DataHome);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);
            CategoryPopupModel.selectedCategoryID = CategoryPopupModel.selectedCategoryName = "";
            TownshipPopupModel.selectedTownshipID = TownshipPopupModel.selectedTownshipName = "";
        }

        protected void StartApi(Action<JsonObject> changeData = null)
        {
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json"))).AsObject();
            changeData?.Invoke(data);
            var path = Path.Combine(DataHome, "data.json");
            File.WriteAllText(path, data.ToJsonString());
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Api = new ListingApiServer(path, url);
            Api.StartAsync().Wait();
            HttpClient.DefaultProxy = new WebProxy(url);
        }

        protected string Start(Action<JsonObject> changeData = null)
        {
            StartApi(changeData);
            Platform.Init();
            App.DisplayScreenHeight = SelneRix.Console.Program.ScreenHeight;
            app = new App();
            return Platform.Current.Start(app);
        }

        protected static string Do(string command) => Platform.Current.Do(command);

        protected static int RowCount(string screen) => Regex.Matches(screen, @"^  \d+: ", RegexOptions.Multiline).Count;

        protected Page Top => ((NavigationPage)app.MainPage).CurrentPage;

        protected static string LastEvent => Platform.Current.Events.LastOrDefault();

        public void Dispose()
        {
            Api?.StopAsync().Wait();
            try { Directory.Delete(DataHome, true); } catch (IOException) { }
        }
    }
}
