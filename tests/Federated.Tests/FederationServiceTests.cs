/*
 * Integration tests that run MasterManager_Service inside a fresh temporary folder and check
 * login, seeded settings, alert forwarding to the video host and restart by custom command. The
 * constructor points the working folder, the Defaults paths and VIDEOHOST_SITE_FILE at that folder
 * before any manager is built. It also registers a receiver that queues the data of every
 * NewEventCommand message as an AnalyticsEvent, which NextEvent then polls. StartWithLogin starts
 * the service twice: the first start seeds the settings database, the test rewrites the stored
 * login, and the second start logs in with it. Dispose unregisters the receiver, closes any
 * manager and removes all servers, so the next test starts logged out.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using SolvaVex.Core.Constructs;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;
using welnoTia.Milestone.Federated.Service;
using welnoTia.Milestone.Federated.Service.Managers;
using welnoTia.Milestone.Federated.Shared.Helpers;
using welnoTia.Milestone.Federated.Shared.Models;
using Xunit;

namespace Federated.Tests
{
    /// <summary>
    /// The federation service's jobs, run through MasterManager_Service against the video-host
    /// stand-in (a site file in a temporary folder) and, for the hub job, the real alerts hub.
    /// </summary>
    public class FederationServiceTests : IDisposable
    {
        /// <summary>
        /// Camera id listed first in the site file under the name "Front Door"; alerts naming it
        /// are expected to become events, while an id missing from the file is expected to be
        /// dropped.
        /// </summary>
        const string FrontDoor = "6b0d2e4c-1f3a-4c5e-9a7b-2d8e1f0a3b41";
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own folder.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "fedtest-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Filled from the receiver callback, which may run on another thread, and drained by
        /// NextEvent.
        /// </summary>
        readonly ConcurrentQueue<AnalyticsEvent> received = new ConcurrentQueue<AnalyticsEvent>();
        /// <summary>
        /// Handle returned by RegisterReceiver, kept so Dispose can unregister the callback.
        /// </summary>
        readonly object receiver;
        /// <summary>
        /// Null until StartWithLogin runs; the restart test sets it back to null after closing it,
        /// so Dispose's null-conditional Close does nothing.
        /// </summary>
        MasterManager_Service master;

        public FederationServiceTests()
        {
            Directory.CreateDirectory(dir);
            // Process-wide setting, so relative paths used by the program resolve inside the test
            // folder.
            System.Environment.CurrentDirectory = dir;
            // The camera list goes to the program's fixed log path, taken relative to the working folder.
            Directory.CreateDirectory(Path.Combine(dir, "C:", "ProgramData", "SolvaVex", "Federation", "Logs"));
            // Defaults are static and read by the managers, so they must be set before the first
            // MasterManager_Service is constructed.
            Defaults.LogFolder = Path.Combine(dir, "Logs");
            Defaults.SettingsFolder = Path.Combine(dir, "Settings");
            Defaults.SettingsDbPath = Path.Combine(dir, "Settings\\SpSettingsDb.db");
            // The server, user and password here match the good login that StartWithLogin stores.
            // Only Intrusion is listed as an event, which lets the alert test see a new event name
            // added to the file.
            File.WriteAllText(Path.Combine(dir, "site.txt"), "server=http://localhost/\nname=Test Site\nuser=admin\npassword=Secret1\n"
                + "group=Entrance\ncamera=" + FrontDoor + ";Front Door\ncamera=8d2f4a6e-3b5c-4e7a-9c9d-4f0a3b2c5d63;Gate;11111111-2222-3333-4444-555555555555\nevent=Intrusion\n");
            System.Environment.SetEnvironmentVariable("VIDEOHOST_SITE_FILE", Path.Combine(dir, "site.txt"));
            // The callback casts every matching message's Data to AnalyticsEvent and returns null.
            receiver = EnvironmentManager.Instance.RegisterReceiver((m, d, s) => { received.Enqueue((AnalyticsEvent)m.Data); return null; },
                new MessageIdFilter(MessageId.Server.NewEventCommand));
        }

        public void Dispose()
        {
            EnvironmentManager.Instance.UnRegisterReceiver(receiver);
            master?.Close();
            VideoOS.Platform.SDK.Environment.RemoveAllServers();
        }

        /// <summary>
        /// Returns whether the SDK is logged in to the site after a restart that reads the login
        /// just written. Closing and rebuilding the manager is needed because the login is read
        /// during InitAsync, not when the setting changes.
        /// </summary>
        async Task<bool> StartWithLogin(string user, string password)
        {
            master = new MasterManager_Service();
            await master.InitAsync();
            var settings = Settings();
            // First throws unless the first InitAsync has seeded a login row.
            var login = settings.First(s => s.SettingId == Defaults.MilestoneLoginSetting_Id);
            login.SettingValue = JsonConvert.SerializeObject(new MilestoneLoginObject { ServerAddress = "http://localhost/", UserName = user, Password = password });
            ((welnoTia.Milestone.Federated.Shared.Managers.DataManager)master.DataManager).UpdateSetting(settings, out SqliteMessage msg);
            // UpdateSetting reports its outcome through msg, not by throwing.
            Assert.True(msg.Success);
            master.Close();
            master = new MasterManager_Service();
            await master.InitAsync();
            return VideoOS.Platform.SDK.Environment.IsLoggedIn(new Uri("http://localhost/"));
        }

        /// <summary>
        /// Builds an alert as the service receives one: a welnoTiaAlert_Lite serialized to JSON and
        /// gzipped. The fixed UTC time and the three-byte snapshot are what the alert test later
        /// expects to find in the event.
        /// </summary>
        static byte[] Alert(string cameraId, string rule)
        {
            var alert = new welnoTiaAlert_Lite { ExternalSystemDeviceId = new Guid(cameraId), CameraName = "cam", AppliedRule = rule, AlertTimeUTC = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc) };
            alert.Snapshots.ImageByteList = new System.Collections.Generic.List<byte[]> { new byte[] { 1, 2, 3 } };
            return Gzip_Helper.GZip_Compress(JsonConvert.SerializeObject(alert));
        }

        /// <summary>
        /// Polls the queue every 100 ms for seconds * 10 tries, so the default 15 gives 150 tries,
        /// about 15 s. It returns null on timeout, which tests use to assert that no event arrived.
        /// </summary>
        async Task<AnalyticsEvent> NextEvent(int seconds = 15)
        {
            for (int i = 0; i < seconds * 10; i++)
            {
                if (received.TryDequeue(out AnalyticsEvent ae)) return ae;
                await Task.Delay(100);
            }
            return null;
        }

        [Fact]
        public async Task FirstStartSeedsEncryptedSettings_StoredLoginLogsInAndWritesCameraList()
        {
            Assert.True(await StartWithLogin("admin", "Secret1"));
            // The first start is expected to seed exactly three settings rows.
            Assert.Equal(3, Settings().Count);
            Assert.Single(Directory.GetFiles(dir, "*CameraList_*", SearchOption.AllDirectories));
            // With no hub address stored, the seeded value is expected to be
            // Defaults.ServerHubAddress.
            Assert.Equal(Defaults.ServerHubAddress, master.DataManager.GetHubUrl(out SqliteMessage msg).ServerAddress);
            Assert.Equal("admin", master.DataManager.GetMilestoneLoginObject(out msg).UserName);
            // The interconnect camera scan writes the cameras' properties and reports success.
            Assert.True(await ((welnoTia.Milestone.Federated.Shared.Managers.MilestoneManager)master.MilestoneManager).GetInterConnectedCamerasAsync());
            Assert.Single(Directory.GetFiles(dir, "*Properties_*", SearchOption.AllDirectories));
            // The settings database is encrypted: SQLite's header is not in clear.
            Assert.NotEqual("SQLite format 3", System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(Directory.GetFiles(dir, "*SpSettingsDb.db", SearchOption.AllDirectories).Single()).Take(15).ToArray()));
        }

        [Fact]
        public async Task WrongCredentials_LoginFailsAndServiceKeepsRunning()
        {
            // With the wrong password the manager still initialises; only the login fails.
            Assert.False(await StartWithLogin("admin", "wrong"));
            Assert.False(master.SystemIsRunning);
            Assert.NotNull(master.DataManager);
            // No master site means no video-host session was opened.
            Assert.Null(EnvironmentManager.Instance.MasterSite);
        }

        [Fact]
        public async Task AlertForKnownCamera_BecomesAnalyticsEventInVideoHost_UnknownCameraDropped()
        {
            Assert.True(await StartWithLogin("admin", "Secret1"));
            // The unknown camera's alert is posted first. If it were not dropped, it would be the
            // first queued event and the name checks below would fail.
            await master.MilestoneManager.PostMilestoneEventAsync(Alert("00000000-0000-0000-0000-00000000dead", "Loitering"));
            await master.MilestoneManager.PostMilestoneEventAsync(Alert(FrontDoor, "Loitering"));
            AnalyticsEvent ae = await NextEvent();
            Assert.Equal("Loitering", ae.EventHeader.Name);
            Assert.Equal("Front Door", ae.EventHeader.Source.Name);
            Assert.Equal(new Guid(FrontDoor), ae.EventHeader.Source.FQID.ObjectId);
            // The event time is compared in UTC so that the local time zone does not matter.
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc), ae.EventHeader.Timestamp.ToUniversalTime());
            Assert.Equal(new byte[] { 1, 2, 3 }, ae.SnapshotList.Single().Image);
            // Loitering was not among the site's events, so finding it in the file shows the
            // service registered the new event type.
            Assert.Contains("event=Loitering", File.ReadAllText(Path.Combine(dir, "site.txt")));
            // Waits a further 4 s to show that no second event, which could only come from the
            // unknown camera, was produced.
            Assert.Null(await NextEvent(4));
        }

        [Fact]
        public async Task AlertPublishedToHub_ReachesVideoHost()
        {
            // The hub's built DLL is found five folders above the test assembly's folder.
            string hubDll = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(FederationServiceTests).Assembly.Location), "../../../../../005_welnoTiaAlertsServerHub/bin/Debug/net10.0/welnoTia.Alerts.ServerHub.dll"));
            Assert.True(File.Exists(hubDll), hubDll);
            // The hub listens on its fixed address (Defaults.ServerHubAddress); one already running there is used as it is.
            bool running = true;
            // A connection to port 8083 succeeding means a hub is already listening there.
            try { new TcpClient("localhost", 8083).Close(); } catch (SocketException) { running = false; }
            var psi = new ProcessStartInfo("dotnet", "\"" + hubDll + "\"") { UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(hubDll) };
            // hub is null when a hub was already running, so the finally block only kills a
            // process this test started.
            using (Process hub = running ? null : Process.Start(psi))
            {
                try
                {
                    Assert.True(await StartWithLogin("admin", "Secret1"));
                    // The service reaches the hub through a relay, so that the test can cut the connection as a network drop would.
                    var relay = new Relay();
                    // Points the service at the relay's free local port rather than at the hub
                    // directly.
                    var url = new ServiceEndpointObject { ServerAddress = "http://localhost:" + relay.Port + "/alerthub" };
                    bool connected = false;
                    // Up to 60 tries 500 ms apart, about 30 s, to let a freshly started hub begin
                    // accepting.
                    for (int i = 0; i < 60 && !connected; i++)
                    {
                        connected = await master.HubClientManager.InitHubClientAsync(url);
                        if (!connected) await Task.Delay(500);
                    }
                    Assert.True(connected);
                    // The publisher connects to the default hub address directly, so dropping the
                    // relay does not disconnect it.
                    var ps = new HubConnectionBuilder().WithUrl(new ServiceEndpointObject().ServerAddress).Build();
                    await ps.StartAsync();
                    await ps.InvokeAsync("PublishNewAlertMessage", "NewAlertMessage", Guid.NewGuid(), Alert(FrontDoor, "Intrusion"));
                    AnalyticsEvent ae = await NextEvent();
                    Assert.Equal("Front Door", ae.EventHeader.Source.Name);
                    // After the drop the client reconnects by itself; alerts reach it again well before its next ping.
                    relay.Drop();
                    ae = null;
                    // An alert published while the service is still disconnected can be missed, so
                    // it is republished up to 20 times, each followed by a 1 s wait.
                    for (int i = 0; i < 20 && ae == null; i++)
                    {
                        await ps.InvokeAsync("PublishNewAlertMessage", "NewAlertMessage", Guid.NewGuid(), Alert(FrontDoor, "Intrusion"));
                        ae = await NextEvent(1);
                    }
                    Assert.NotNull(ae);
                    await ps.StopAsync();
                }
                finally
                {
                    if (hub != null) hub.Kill();
                }
            }
        }

        [Fact]
        public async Task CustomCommand131_RestartsTheManager()
        {
            Assert.True(await StartWithLogin("admin", "Secret1"));
            // The test's manager is closed so that only the service's own manager is logged in.
            master.Close();
            master = null;
            var service = new CommandableService();
            service.StartService();
            // Gives the service's start time to finish its login before the servers are removed.
            await Task.Delay(3000);
            // After this a new login can only come from the restart that command 131 triggers.
            VideoOS.Platform.SDK.Environment.RemoveAllServers();
            service.Command(131);
            bool again = false;
            // Polls up to 100 times, 100 ms apart, for about 10 s.
            for (int i = 0; i < 100 && !again; i++)
            {
                again = VideoOS.Platform.SDK.Environment.IsLoggedIn(new Uri("http://localhost/"));
                await Task.Delay(100);
            }
            // Stopped before the assertion, so the service is shut down even when the check fails.
            service.StopService();
            Assert.True(again);
        }

        /// <summary>Forwards a local port to the hub's; Drop closes every forwarded connection.</summary>
        class Relay
        {
            /// <summary>
            /// Port 0 lets the system pick a free port, which Port reads back once the listener has
            /// started.
            /// </summary>
            readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            readonly ConcurrentBag<TcpClient> open = new ConcurrentBag<TcpClient>();
            public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;
            /// <summary>
            /// Accept is started without awaiting and runs for the relay's lifetime.
            /// </summary>
            public Relay() { listener.Start(); Accept(); }
            async void Accept()
            {
                try
                {
                    while (true)
                    {
                        // Each accepted client gets its own outgoing connection to the hub's port.
                        TcpClient a = await listener.AcceptTcpClientAsync(), b = new TcpClient();
                        // If the hub does not accept, the incoming client is closed and the loop
                        // waits for the next one.
                        try { await b.ConnectAsync("localhost", 8083); } catch (SocketException) { a.Close(); continue; }
                        open.Add(a); open.Add(b);
                        // One copy runs in each direction; closing either client in Drop ends both
                        // copies.
                        _ = a.GetStream().CopyToAsync(b.GetStream()); _ = b.GetStream().CopyToAsync(a.GetStream());
                    }
                }
                catch (Exception) { }
            }
            /// <summary>
            /// Closes only the connections open now. The listener keeps running, so the service's
            /// reconnect passes through the relay again.
            /// </summary>
            public void Drop() { while (open.TryTake(out TcpClient c)) c.Close(); }
        }

        class CommandableService : welnoTiaMilestoneFederationService
        {
            /// <summary>
            /// Exposes the protected OnCustomCommand so the test can send a command number
            /// directly.
            /// </summary>
            public void Command(int command) { OnCustomCommand(command); }
        }

        /// <summary>
        /// Reads every settings row through the service's DataManager; the status message is not
        /// checked.
        /// </summary>
        System.Collections.Generic.List<SettingsDbObject> Settings()
        {
            return ((welnoTia.Milestone.Federated.Shared.Managers.DataManager)master.DataManager).GetSettings(out SqliteMessage msg);
        }
    }
}
