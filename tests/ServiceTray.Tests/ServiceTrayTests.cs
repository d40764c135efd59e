using SolvaVex.Core.ServiceTray;
using SolvaVex.Core.ServiceTray.WCF;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using AppContext = SolvaVex.Core.ServiceTray.AppContext;

namespace ServiceTray.Tests
{
    /// <summary>
    /// One tray on its own UI thread, as a host program runs it with Application.Run. Shared by the
    /// tests: every WCF host in a process subscribes to the same static event, so there is one per process.
    /// </summary>
    public class TrayFixture : IDisposable
    {
        public AppContext Tray;
        public string Address;

        public TrayFixture()
        {
            Address = ServiceTrayTests.FreeAddress();
            ManualResetEvent ready = new ManualResetEvent(false);
            Thread ui = new Thread(() =>
            {
                Tray = new AppContext("svc", "Demo", Address, false, SystemIcons.Warning, SystemIcons.Information, SystemIcons.Error);
                ready.Set();
                Application.Run(Tray);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            ready.WaitOne(20000);
        }

        public void Dispose()
        {
            Control menu = (Control)typeof(AppContext).GetField("MainMenu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Tray);
            menu.Invoke(new Action(Tray.ExitThread));
        }
    }

    public class ServiceTrayTests : IClassFixture<TrayFixture>
    {
        private readonly TrayFixture Fixture;

        public ServiceTrayTests(TrayFixture fixture)
        {
            Fixture = fixture;
        }

        public static string FreeAddress()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return "net.tcp://localhost:" + port + "/ServiceTray";
        }

        /// <summary>Collects every tooltip text the tray shows until the returned function is called.</summary>
        static Func<HashSet<string>> WatchTooltip(AppContext tray)
        {
            NotifyIcon icon = (NotifyIcon)typeof(AppContext).GetField("Tray", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tray);
            HashSet<string> seen = new HashSet<string>();
            bool stop = false;
            Thread t = new Thread(() => { while (!stop) { lock (seen) seen.Add(icon.Text); Thread.Sleep(2); } }) { IsBackground = true };
            t.Start();
            return () => { stop = true; t.Join(); return seen; };
        }

        [Fact]
        public void StatusMessagesReachTooltipAndKeepLastTwentyDistinct()
        {
            Func<HashSet<string>> seen = WatchTooltip(Fixture.Tray);
            WCFClient client = new WCFClient(Fixture.Address);
            Thread.Sleep(3000);
            // 22 distinct messages, then the third again: it moves to the top and the two oldest go.
            for (int i = 1; i <= 23; i++)
            {
                client.SendStatus(new StatusMessage { ServerName = "srv", Status = "Status " + (i == 23 ? 3 : i), StatusTime = DateTime.Now.AddSeconds(i), StatusIcon = new byte[0] });
                Thread.Sleep(250);
            }
            Thread.Sleep(1500);
            client.Disconnect();
            Assert.Contains("Status 3", seen());

            List<StatusMessage> list = Fixture.Tray.CommsManager.StatusMessageList;
            Assert.Equal(20, list.Count);
            Assert.Equal("Status 3", list[0].Status);
            Assert.Equal(20, list.Select(m => m.Status).Distinct().Count());
            Assert.DoesNotContain(list, m => m.Status == "Status 1" || m.Status == "Status 2");
        }

        [Fact]
        public void RestartRunsControlServiceAndShowsItsFailure()
        {
            Func<HashSet<string>> seen = WatchTooltip(Fixture.Tray);
            Fixture.Tray.RestartService(null);
            Thread.Sleep(200);
            Assert.Contains("Error: Could not Start  Demo", seen());
        }

        [Fact]
        public void ControlServiceExitsZeroWithoutServiceManager()
        {
            string exe = typeof(SolvaVex.Core.ServiceControl.ControlService).Assembly.Location;
            Process p = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" svc 1000 False") { UseShellExecute = false });
            Assert.True(p.WaitForExit(30000));
            Assert.Equal(0, p.ExitCode);
        }

        [Fact]
        public void ExitEndsTheTray()
        {
            // Exit closes every process with the tray's own name, so the tray runs as its own program here.
            string dir = Path.GetDirectoryName(typeof(AppContext).Assembly.Location);
            string exe = Path.Combine(dir, "TrayExitProbe.exe");
            string source = @"using System.Drawing; using System.Reflection; using System.Windows.Forms; using SolvaVex.Core.ServiceTray;
                class P { [System.STAThread] static void Main(string[] a) {
                  AppContext c = new AppContext(""svc"", ""Demo"", a[0], false, SystemIcons.Warning, SystemIcons.Information, SystemIcons.Error);
                  Timer t = new Timer { Interval = 2000 };
                  t.Tick += (s, e) => { t.Stop(); ((ToolStripMenuItem)typeof(AppContext).GetField(""mnuExit"", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c)).PerformClick(); };
                  t.Start(); Application.Run(c); } }";
            CompilerParameters options = new CompilerParameters(new[] { "System.dll", "System.Drawing.dll", "System.Windows.Forms.dll", typeof(AppContext).Assembly.Location }, exe) { GenerateExecutable = true };
            CompilerResults built = CodeDomProvider.CreateProvider("CSharp").CompileAssemblyFromSource(options, source);
            Assert.Empty(built.Errors);

            string address = FreeAddress();
            Process p = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + address) { UseShellExecute = false, WorkingDirectory = dir });
            bool exited = p.WaitForExit(30000);
            if (!exited)
            {
                p.Kill();
            }
            Assert.True(exited, "tray still running after Exit");
            // The status channel is closed too: its port is free again.
            TcpListener l = new TcpListener(IPAddress.Any, new Uri(address).Port);
            l.Start();
            l.Stop();
        }
    }
}
