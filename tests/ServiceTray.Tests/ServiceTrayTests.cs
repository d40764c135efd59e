/*
 * Exercises the service tray end to end. A shared fixture runs one tray on its own STA thread. The
 * tests send status messages over its WCF address or straight into its handler, then read the
 * tooltip, the status list and the Status Messages window. They reach these through reflection on
 * private fields and through Invoke onto the tray thread. Background work inside the tray is
 * awaited by polling with WaitFor or by fixed sleeps, never by a signal from the tray.
 */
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
        /// <summary>
        /// Assigned on the UI thread just before ready is signalled.
        /// </summary>
        public AppContext Tray;
        /// <summary>
        /// A net.tcp address on a loopback port that was free when FreeAddress ran; WCFClient
        /// connects to it to send status messages.
        /// </summary>
        public string Address;

        public TrayFixture()
        {
            Address = ServiceTrayTests.FreeAddress();
            // Lets the constructor block until the tray exists; Application.Run never returns
            // while the tray lives, so the signal has to come before it.
            ManualResetEvent ready = new ManualResetEvent(false);
            Thread ui = new Thread(() =>
            {
                Tray = new AppContext("svc", "Demo", Address, false, SystemIcons.Warning, SystemIcons.Information, SystemIcons.Error);
                ready.Set();
                Application.Run(Tray);
            });
            // WinForms controls and the notify icon need a single-threaded apartment.
            ui.SetApartmentState(ApartmentState.STA);
            // A background thread cannot keep the test process alive after the tests end.
            ui.IsBackground = true;
            ui.Start();
            ready.WaitOne(20000);
        }

        public void Dispose()
        {
            Control menu = (Control)typeof(AppContext).GetField("MainMenu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Tray);
            // ExitThread has to run on the thread that owns the message loop; Invoke on a control
            // created there marshals it, and ending the loop makes Application.Run return.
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

        static T Field<T>(AppContext tray, string name)
        {
            // GetField returns null for an unknown name, so a misspelt field fails here with
            // NullReferenceException, and a wrong T fails the cast.
            return (T)typeof(AppContext).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tray);
        }

        /// <summary>Runs on the tray's UI thread, as a click on its menu does.</summary>
        static T OnTrayThread<T>(AppContext tray, Func<T> f)
        {
            // Invoke blocks until the delegate has run on the menu's thread and hands back its
            // result as object, hence the cast.
            return (T)Field<ContextMenuStrip>(tray, "MainMenu").Invoke(f);
        }

        static bool WaitFor(Func<bool> condition)
        {
            // Polls every 100 ms for about 30 s; the last call re-checks, so a condition that
            // turns true on the final step still counts, e.g. true after 2.5 s returns true with
            // waited at 2500.
            for (int waited = 0; !condition() && waited < 30000; waited += 100)
                Thread.Sleep(100);
            return condition();
        }

        /// <summary>Errors that SolvaVex.Core.ServiceControl.exe wrote to the logger's default file (beside CommonApplicationData, its
        /// folder and name joined with '\' on Linux).</summary>
        static int ControlServiceErrors()
        {
            string common = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // Lines are counted over all matching files; callers compare a count before and after,
            // so errors left by earlier runs do not matter.
            return Directory.GetFiles(Path.GetDirectoryName(common), Path.GetFileName(common) + "\\SolvaVex\\SolvaVexLog_*.log")
                .Sum(f => File.ReadAllLines(f).Count(l => l.Contains("Error: ControlService (Main)")));
        }

        /// <summary>Collects every tooltip text the tray shows until the returned function is called.</summary>
        static Func<HashSet<string>> WatchTooltip(AppContext tray)
        {
            NotifyIcon icon = Field<NotifyIcon>(tray, "Tray");
            HashSet<string> seen = new HashSet<string>();
            bool stop = false;
            // Sampling every 2 ms catches short-lived texts such as a transient starting state
            // that the final tooltip no longer shows; the lock guards seen against the reader.
            Thread t = new Thread(() => { while (!stop) { lock (seen) seen.Add(icon.Text); Thread.Sleep(2); } }) { IsBackground = true };
            t.Start();
            // Stopping and joining before returning the set means the caller reads it only after
            // collection has ended.
            return () => { stop = true; t.Join(); return seen; };
        }

        [Fact]
        public void StatusMessagesReachTooltipAndKeepLastTwentyDistinct()
        {
            Func<HashSet<string>> seen = WatchTooltip(Fixture.Tray);
            WCFClient client = new WCFClient(Fixture.Address);
            // Gives the tray's service host, which starts on a background thread, time to listen.
            Thread.Sleep(3000);
            // 22 distinct messages, then the third again: it moves to the top and the two oldest go.
            for (int i = 1; i <= 23; i++)
            {
                // After message 22 the list holds Status 3 to 22 (20 entries). Message 23 repeats
                // Status 3, so the count stays 20 and Status 3 moves to index 0.
                client.SendStatus(new StatusMessage { ServerName = "srv", Status = "Status " + (i == 23 ? 3 : i), StatusTime = DateTime.Now.AddSeconds(i), StatusIcon = new byte[0] });
                // Spacing keeps messages arriving in order rather than being handled at the same
                // time.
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

            // The Status Messages window lists the same, newest first.
            OnTrayThread(Fixture.Tray, () => { Fixture.Tray.mnuDisplayStatus.PerformClick(); return 0; });
            Form window = null;
            string[] lines = null;
            Assert.True(WaitFor(() =>
            {
                window = OnTrayThread(Fixture.Tray, () => Application.OpenForms.OfType<FStatus>().FirstOrDefault());
                // Form and control text belong to the tray thread, so each read hops there; empty
                // entries are dropped so a trailing newline adds no line.
                lines = window == null ? null : OnTrayThread(Fixture.Tray, () => window.Controls.Find("txtstatus", true)[0].Text).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                return lines?.Length == 20;
            }));
            OnTrayThread(Fixture.Tray, () => { window.Close(); return 0; });
            // Lines end in " - server - status", newest first: the repeated Status 3, then Status
            // 22.
            Assert.EndsWith(" - srv - Status 3", lines[0]);
            Assert.EndsWith(" - srv - Status 22", lines[1]);
            Assert.Equal(20, lines.Distinct().Count());
            Assert.DoesNotContain(lines, l => l.EndsWith(" - Status 1") || l.EndsWith(" - Status 2"));
        }

        [Fact]
        public void StatusWindowOpenedOnAnEmptyList_ShowsEveryMessageOfABurst()
        {
            AppContext tray = Fixture.Tray;
            Thread.Sleep(3000); // the tray's host starts on a background thread
            // The list may be null before the first message, hence the null-conditional Clear.
            lock (tray.CommsManager.StatusListLock)
                tray.CommsManager.StatusMessageList?.Clear();
            // Opening the window on an empty list covers the case of filling it from nothing.
            Form window = OnTrayThread(tray, () => { Form f = new FStatus(tray.CommsManager); f.Show(); return f; });
            string[] lines = null;
            // Each burst must appear in full before the next is sent.
            for (int burst = 1; burst <= 5; burst++)
            {
                // 20 distinct messages at once, as the channel delivers them: each is processed on a pool thread of its own.
                for (int i = 1; i <= 20; i++)
                    new ServiceTrayIcon().SubmitStatusMessage(new StatusMessage { ServerName = "srv", Status = "Burst " + burst + "." + i, StatusTime = DateTime.Now.AddMilliseconds(i), StatusIcon = new byte[0] });
                // Only lines with this burst's prefix are counted, so earlier bursts still shown
                // do not count; lines keeps the last read for the failure message.
                bool all = WaitFor(() => (lines = OnTrayThread(tray, () => window.Controls.Find("txtstatus", true)[0].Text).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)).Count(l => l.Contains(" - srv - Burst " + burst + ".")) == 20);
                Assert.True(all, "burst " + burst + ": " + string.Join(" | ", lines));
            }
            OnTrayThread(tray, () => { window.Close(); return 0; });
        }

        [Fact]
        public void StoppedServiceShowsStoppedIcon_AndStartFromTheMenuRunsControlService()
        {
            // Without a service manager the service reads as stopped: stopped icon, only Start enabled.
            AppContext tray = Fixture.Tray;
            ContextMenuStrip menu = Field<ContextMenuStrip>(tray, "MainMenu");
            // Icons are compared by reference to the tray's own StoppedIcon object.
            Assert.True(WaitFor(() => OnTrayThread(tray, () => Field<NotifyIcon>(tray, "Tray").Icon) == tray.StoppedIcon));
            // Start is the first item, the one clicked below.
            Assert.Equal(new[] { true, false, false }, OnTrayThread(tray, () => menu.Items.Cast<ToolStripItem>().Take(3).Select(i => i.Enabled).ToArray()));

            // Baseline, so only errors logged after the click count.
            int errors = ControlServiceErrors();
            // Started before the click so the transient starting text is recorded.
            Func<HashSet<string>> seen = WatchTooltip(tray);
            OnTrayThread(tray, () => { menu.Items[0].PerformClick(); return 0; });
            // ControlService fails and writes its error to the log; the wait loop's status read shows "Not Found".
            Assert.True(WaitFor(() => ControlServiceErrors() > errors));
            // Gives the tooltip time to settle after the error is logged.
            Thread.Sleep(1500);
            // Tooltips read "<display name>: <state>", with "Demo" as the name given to
            // AppContext.
            Assert.Contains("Demo: Starting . . .", seen());
            Assert.Equal("Demo: Not Found", OnTrayThread(tray, () => Field<NotifyIcon>(tray, "Tray").Text));
        }

        [Fact]
        public void ExitEndsTheTray()
        {
            // Exit closes every process with the tray's own name, so the tray runs as its own program here.
            string dir = Path.GetDirectoryName(typeof(AppContext).Assembly.Location);
            // The executable sits beside the tray assembly and runs from that folder, so the
            // reference resolves at run time.
            string exe = Path.Combine(dir, "TrayExitProbe.exe");
            // The timer gives the tray 2 s to start, then clicks the private Exit item; binding
            // the port throws if the channel still held it, so the output line is written only
            // after a full shutdown.
            string source = @"using System.Drawing; using System.Reflection; using System.Windows.Forms; using SolvaVex.Core.ServiceTray;
                class P { [System.STAThread] static void Main(string[] a) {
                  AppContext c = new AppContext(""svc"", ""Demo"", a[0], false, SystemIcons.Warning, SystemIcons.Information, SystemIcons.Error);
                  Timer t = new Timer { Interval = 2000 };
                  t.Tick += (s, e) => { t.Stop(); ((ToolStripMenuItem)typeof(AppContext).GetField(""mnuExit"", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c)).PerformClick(); };
                  t.Start(); Application.Run(c);
                  // Run has returned: the tray's context ended and closed its status channel, so its port is free.
                  System.Net.Sockets.TcpListener l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Any, new System.Uri(a[0]).Port);
                  l.Start(); l.Stop(); System.Console.WriteLine(""Run returned""); } }";
            // References the three framework assemblies plus the tray assembly and writes an
            // executable to exe.
            CompilerParameters options = new CompilerParameters(new[] { "System.dll", "System.Drawing.dll", "System.Windows.Forms.dll", typeof(AppContext).Assembly.Location }, exe) { GenerateExecutable = true };
            CompilerResults built = CodeDomProvider.CreateProvider("CSharp").CompileAssemblyFromSource(options, source);
            Assert.Empty(built.Errors);

            string address = FreeAddress();
            // The address becomes a[0] in the probe; its output is redirected so the one line it
            // prints can be checked.
            Process p = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + address) { UseShellExecute = false, WorkingDirectory = dir, RedirectStandardOutput = true });
            // Bounded wait; a probe still running is killed so it does not outlive the test.
            bool exited = p.WaitForExit(30000);
            if (!exited)
            {
                p.Kill();
            }
            Assert.True(exited, "tray still running after Exit");
            Assert.Equal("Run returned", p.StandardOutput.ReadToEnd().Trim());
        }
    }
}
