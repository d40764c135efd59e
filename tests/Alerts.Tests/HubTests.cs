/*
 * Integration tests that start the hub web application once for the whole test class and drive it
 * the way its clients and browsers do: through a SignalR connection at "alerthub" and through
 * plain HTTP page requests. HubFixture owns the running app and exposes its MasterManager, whose
 * ConfigManager the tests read to check logged-in clients, stored alerts and event subscribers.
 * Tests that need clients open their own connections, log them in by invoking "Login" with a
 * HubLoginObject, and dispose them at the end. Every test shares one app, so each names its
 * clients uniquely (such as "PS-Alerts") to pick out its own rows. Waits use either Until polling
 * or a TaskCompletionSource set by a client handler, and both give up after the ten-second Wait.
 */
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using SolvaVex.Core.Constructs;
using welnoTia.Alerts.ServerHub;
using welnoTia.Alerts.ServerHub.Components;
using welnoTia.Milestone.Federated.Shared.Helpers;
using welnoTia.Alerts.Shared.Managers;
using welnoTia.Milestone.Federated.Shared.Models;
using Xunit;

namespace Alerts.Tests
{
    /// <summary>The real hub program, started once on a free localhost port.</summary>
    public sealed class HubFixture : IAsyncLifetime
    {
        /// <summary>
        /// Set by InitializeAsync, so it is only usable after xUnit has awaited that method, before
        /// any test runs.
        /// </summary>
        public WebApplication App;
        public string Url;
        public MasterManager Master => App.Services.GetRequiredService<MasterManager>();

        public async Task InitializeAsync()
        {
            // Port 0 asks the system for any free port, so the real address is only known after
            // StartAsync and has to be read back from App.Urls.
            Defaults.ServerHubAddress = "http://127.0.0.1:0";
            App = Program.CreateApp(new string[0]);
            await App.StartAsync();
            // The trailing slash is trimmed and added back, so Url ends in exactly one slash
            // whether or not the bound address had one; then hub.Url + "alerthub" and relative
            // paths such as "Servers" join without a doubled or missing slash.
            Url = App.Urls.First().TrimEnd('/') + "/";
        }

        public async Task DisposeAsync()
        {
            // The app is stopped before it is disposed, so the server shuts down first.
            await App.StopAsync();
            await App.DisposeAsync();
        }
    }

    public class HubTests : IClassFixture<HubFixture>
    {
        private readonly HubFixture hub;
        private readonly HttpClient http;
        /// <summary>
        /// Upper bound for every wait in these tests; a condition not met within it fails the test
        /// instead of hanging.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

        public HubTests(HubFixture fixture)
        {
            hub = fixture;
            // Redirects are not followed, so Root_SendsOnToServers can see the 302 and its
            // Location header itself. The base address ends in a slash, so "Servers" resolves to
            // Url + "Servers".
            http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri(hub.Url) };
        }

        /// <summary>
        /// A null login gives a started connection that has not logged in; otherwise the await on
        /// InvokeAsync returns only after the hub's Login method has completed.
        /// </summary>
        private async Task<HubConnection> ConnectAsync(HubLoginObject login)
        {
            var c = new HubConnectionBuilder().WithUrl(hub.Url + "alerthub").Build();
            await c.StartAsync();
            if (login != null) await c.InvokeAsync("Login", login);
            return c;
        }

        /// <summary>
        /// Each call makes a new PSServerId, so two calls with the same name describe different
        /// servers; the video-management server name is derived by prefixing "MS-", for example
        /// "PS-Alerts" gives "MS-PS-Alerts".
        /// </summary>
        private static HubLoginObject Ps(string name) => new HubLoginObject { HubClientGroup = HubClientGroup.ProcessingServer, PSServerId = Guid.NewGuid(), PSServerName = name, MSServerName = "MS-" + name };

        /// <summary>
        /// Builds the payload a processing server publishes: the alert serialized as JSON and then
        /// compressed with Gzip_Helper. The camera name is appended to the image URI so a page can
        /// be checked for it, for example "Cam-Published" gives
        /// "data:image/png;base64,AAAACam-Published".
        /// </summary>
        private static byte[] Alert(string camera, DateTime time) => Gzip_Helper.GZip_Compress(JsonConvert.SerializeObject(new welnoTiaAlert_Lite
        {
            FinalEventID = Guid.NewGuid(), ExternalSystemDeviceId = Guid.NewGuid(), CameraName = camera, AlertTimeUTC = time,
            Snapshots = new AlertImages { ImageUriList = new List<string> { "data:image/png;base64,AAAA" + camera } }
        }));

        /// <summary>
        /// Polls every 50 ms until the condition holds or Wait has passed, then asserts the
        /// condition once more. A timeout therefore fails the test, while a condition that turned
        /// true on the last poll still passes.
        /// </summary>
        private static async Task Until(Func<bool> condition)
        {
            var end = DateTime.UtcNow + Wait;
            while (!condition() && DateTime.UtcNow < end) await Task.Delay(50);
            Assert.True(condition());
        }

        [Fact]
        public async Task Root_SendsOnToServers()
        {
            // An empty path requests the site root.
            var res = await http.GetAsync("");
            Assert.Equal(HttpStatusCode.Redirect, res.StatusCode);
            Assert.EndsWith("/Servers", res.Headers.Location.ToString());
        }

        [Fact]
        public async Task Servers_ListsLoggedInServersAndFollowsPingsSendsAndDisconnects()
        {
            await http.GetStringAsync("Servers");
            var ps = await ConnectAsync(Ps("PS-Servers"));
            var fed = await ConnectAsync(new HubLoginObject { HubClientGroup = HubClientGroup.WindowsService });
            var clients = hub.Master.ConfigManager;
            await Until(() => clients.GetLoggedInClients().Any(x => x.PSServerName == "PS-Servers"));
            // A second video-management server gets a row of its own.
            var second = new HubLoginObject { HubClientGroup = HubClientGroup.WindowsService, MSServerId = Guid.NewGuid() };
            var fed2 = await ConnectAsync(second);
            await Until(() => clients.GetLoggedInClients().Any(x => x.MSServerId == second.MSServerId));
            var html = await http.GetStringAsync("Servers");
            Assert.Contains("PS-Servers", html);
            Assert.Contains("WindowsService", html);

            // The handler is attached before Ping is invoked, so a quick reply cannot arrive
            // before anyone is listening for it.
            var pinged = new TaskCompletionSource();
            ps.On("PingReceived", () => pinged.TrySetResult());
            await ps.InvokeAsync("Ping", Ps("PS-Servers"));
            await pinged.Task.WaitAsync(Wait);
            await fed.InvokeAsync("UpdateMilestoneLastSent");
            // A LastPingReceived above DateTime.MinValue shows the hub has recorded the ping.
            await Until(() => clients.GetLoggedInClients().Any(x => x.PSServerName == "PS-Servers" && x.LastPingReceived > DateTime.MinValue));
            await Until(() => clients.GetLoggedInClients().Any(x => x.HubClientGroup == HubClientGroup.WindowsService && x.LastMilestoneSentTime > DateTime.MinValue));

            await ps.DisposeAsync();
            // Single requires exactly one row with this name, and the row keeps
            // ClientStatus.Disconnected after the connection closes instead of being removed from
            // the list.
            await Until(() => clients.GetLoggedInClients().Single(x => x.PSServerName == "PS-Servers").ClientStatus == ClientStatus.Disconnected);
            await fed.DisposeAsync(); await fed2.DisposeAsync();
        }

        /// <summary>
        /// Counts the subscribers of a private event field of ConfigManager through reflection; a
        /// field holding no delegate counts as 0. The field names are hard-coded, so renaming a
        /// field makes GetField return null and the test fail with a NullReferenceException.
        /// </summary>
        private int Handlers(string name) => (typeof(ConfigManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(hub.Master.ConfigManager) as Delegate)?.GetInvocationList().Length ?? 0;

        [Fact]
        public async Task ClosedPages_StopFollowingTheManager()
        {
            // The counts are taken before any page is loaded and must come back to the same
            // numbers after three loads of each page. Any handler a page adds therefore has to be
            // removed once the page is done, and Until allows time for that removal.
            int status = Handlers("OnStatusReceived"), added = Handlers("OnNewAlertReceived"), removed = Handlers("OnAlertsRemoved");
            for (int i = 0; i < 3; i++) { await http.GetStringAsync("Servers"); await http.GetStringAsync("Alerts"); }
            await Until(() => Handlers("OnStatusReceived") == status && Handlers("OnNewAlertReceived") == added && Handlers("OnAlertsRemoved") == removed);
        }

        [Fact]
        public async Task ImageViewer_ControlsTargetItsCarousel()
        {
            // The scope supplies the app's scoped services to the renderer and is disposed
            // together with it at the end of the test.
            using var scope = hub.App.Services.CreateScope();
            await using var renderer = new HtmlRenderer(scope.ServiceProvider, NullLoggerFactory.Instance);
            // Rendering has to run on the renderer's Dispatcher; the component receives the image
            // list through the parameter named "imguris".
            var html = await renderer.Dispatcher.InvokeAsync(async () => (await renderer.RenderComponentAsync<ImageViewer>(ParameterView.FromDictionary(new Dictionary<string, object> { ["imguris"] = new List<string> { "a.png", "b.png" } }))).ToHtmlString());
            // Takes the first id attribute in the markup as the carousel's id.
            var id = Regex.Match(html, "id=\"([^\"]+)\"").Groups[1].Value;
            // With two images, the Bootstrap carousel markup has one indicator per image plus a
            // previous and a next control, 2 + 2 = 4, and each of them has to target this
            // carousel's id.
            Assert.Equal(4, Regex.Matches(html, "data-bs-target=\"#" + id + "\"").Count);
        }

        [Fact]
        public async Task PublishedAlert_ReachesFederationServiceAndWebAndAlertsPage()
        {
            var ps = await ConnectAsync(Ps("PS-Alerts"));
            var fed = await ConnectAsync(new HubLoginObject { HubClientGroup = HubClientGroup.WindowsService });
            var web = await ConnectAsync(new HubLoginObject { HubClientGroup = HubClientGroup.Web });
            var atFed = new TaskCompletionSource<byte[]>();
            var atWeb = new TaskCompletionSource<byte[]>();
            // Both handlers are attached before publishing so that neither delivery can be missed.
            fed.On<byte[]>("NewAlertMessage", b => atFed.TrySetResult(b));
            web.On<byte[]>("NewAlertMessage", b => atWeb.TrySetResult(b));

            var payload = Alert("Cam-Published", DateTime.UtcNow);
            await ps.InvokeAsync("PublishNewAlertMessage", "NewAlertMessage", Guid.NewGuid(), payload);
            // The federation service and the web client each receive the exact bytes that were
            // published, still compressed.
            Assert.Equal(payload, await atFed.Task.WaitAsync(Wait));
            Assert.Equal(payload, await atWeb.Task.WaitAsync(Wait));

            var html = await http.GetStringAsync("Alerts");
            Assert.Contains("Cam-Published", html);
            // The page shows both the camera name and the snapshot URI taken from the decompressed
            // payload.
            Assert.Contains("data:image/png;base64,AAAACam-Published", html);
            await ps.DisposeAsync(); await fed.DisposeAsync(); await web.DisposeAsync();
        }

        [Fact]
        public async Task UnreadablePayload_AnswersErrorToCaller()
        {
            var ps = await ConnectAsync(Ps("PS-Bad"));
            var error = new TaskCompletionSource<string>();
            ps.On<string>("NewAlertMessage_Error", s => error.TrySetResult(s));
            // These eleven bytes are not gzip data, so the payload cannot be read.
            await ps.InvokeAsync("PublishNewAlertMessage", "NewAlertMessage", Guid.NewGuid(), new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 });
            // The error arrives as JSON text of a SuccessErrorModel that names the hub method that
            // failed.
            var model = JsonConvert.DeserializeObject<SuccessErrorModel>(await error.Task.WaitAsync(Wait));
            Assert.True(model.HasError);
            Assert.Equal("PublishNewAlertMessage", model.MethodName);
            await ps.DisposeAsync();
        }

        [Fact]
        public async Task AlertList_KeepsNewestWithinHundred()
        {
            var ps = await ConnectAsync(Ps("PS-Many"));
            // The alerts are a minute apart starting a year back, so Many-0 is the oldest of them
            // and Many-100 the newest.
            var start = DateTime.UtcNow.AddYears(-1);
            for (int i = 0; i < 101; i++)
                await ps.InvokeAsync("PublishNewAlertMessage", "NewAlertMessage", Guid.NewGuid(), Alert("Many-" + i, start.AddMinutes(i)));
            // Each InvokeAsync above was awaited, so the hub has handled all 101 publishes before
            // the list is read.
            var alerts = hub.Master.ConfigManager.GetWelnotiaAlerts();
            // Other tests share this app and may have added alerts, so the assertion is that the
            // limit holds and the oldest was dropped, not an exact count of 100.
            Assert.True(alerts.Count <= 100);
            Assert.DoesNotContain(alerts, a => a.CameraName == "Many-0");
            Assert.Contains(alerts, a => a.CameraName == "Many-100");
            await ps.DisposeAsync();
        }

        [Fact]
        public async Task GetConnectedClients_ListsLoggedInClients()
        {
            var ps = await ConnectAsync(Ps("PS-List"));
            var list = new TaskCompletionSource<List<KeyValuePair<string, HubLoginObject>>>();
            // The client method name is used exactly as the hub sends it, including its lower-case
            // "c".
            ps.On<List<KeyValuePair<string, HubLoginObject>>>("LoggedInclientsReceiverAsync", l => list.TrySetResult(l));
            await ps.InvokeAsync("GetConnectedClientsAsync");
            var clients = await list.Task.WaitAsync(Wait);
            // The list contains this connection itself, marked Connected, because it logged in
            // through ConnectAsync.
            Assert.Contains(clients, c => c.Value.PSServerName == "PS-List" && c.Value.ClientStatus == ClientStatus.Connected);
            await ps.DisposeAsync();
        }

        [Fact]
        public async Task OtherPages_ShowTheirHeadingsAndNav()
        {
            Assert.Contains("<h3>Logs</h3>", await http.GetStringAsync("Logs"));
            Assert.Contains("<h3>Settings</h3>", await http.GetStringAsync("Settings"));
            var view = await http.GetStringAsync("AlertView");
            Assert.Contains("History", view);
            Assert.Contains("href=\"/Servers\"", view);
            // The AlertView page loads the Blazor Server script, which it needs to run
            // interactively.
            Assert.Contains("_framework/blazor.server.js", view);
        }
    }
}
