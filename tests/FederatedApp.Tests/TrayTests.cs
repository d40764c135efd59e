/*
 * Tests of the tray app, run on the test thread with a Windows Forms synchronization context and a
 * message loop that the tests pump. The static constructor runs once before any test. It writes a
 * one-camera site file, points VIDEOHOST_SITE_FILE, the working folder and the Defaults paths at a
 * fresh temp folder, and stores a login with the right password. Tests build MasterManager_Tray,
 * wait with WaitFor until it is running, drive F_Settings controls looked up by name, and close
 * the tray. All tests share one settings database, so a test that stores or saves a login changes
 * what later tests start with.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using SolvaVex.Core.Constructs;
using SolvaVex.Core.SQL;
using welnoTia.Milestone.Federated.App.Forms;
using welnoTia.Milestone.Federated.App.Managers;
using welnoTia.Milestone.Federated.Shared.Managers;
using welnoTia.Milestone.Federated.Shared.Models;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FederatedApp.Tests
{
    /// <summary>Runs the tray as its users do: settings database and logs in a folder of its own, the video-host stand-in's site.</summary>
    public class TrayTests
    {
        /// <summary>
        /// Used in the site file, the stored login and every IsLoggedIn check, so all three must
        /// agree.
        /// </summary>
        const string SiteUri = "http://localhost:8081/";

        static TrayTests()
        {
            string work = Path.Combine(Path.GetTempPath(), "tray-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(work);
            // The password here matches the one Store writes just below, so a start logs in.
            File.WriteAllText(Path.Combine(work, "site.txt"), "server=" + SiteUri + "\nname=Tray site\nuser=admin\npassword=secret\ngroup=Lobby\ncamera=7d2f6a3e-1c44-4b7e-9a50-3c1f2e4d5a61;Entrance\n");
            Environment.SetEnvironmentVariable("VIDEOHOST_SITE_FILE", Path.Combine(work, "site.txt"));
            Environment.CurrentDirectory = work;
            // The tests' own folders, so that a run leaves nothing in the working folder.
            Defaults.LogFolder = Path.Combine(work, "Logs");
            Defaults.SettingsFolder = Path.Combine(work, "Settings");
            Defaults.SettingsDbPath = Path.Combine(work, "Settings\\SpSettingsDb.db");
            Directory.CreateDirectory(Defaults.SettingsFolder);
            Store("secret");
        }

        /// <summary>Writes the video-host login into the settings database, as an earlier save would have.</summary>
        static void Store(string password)
        {
            // The database is opened with Defaults.LocalSCSqliteDbPassword, the same one the
            // managers use to read it.
            Sqlite db = new Sqlite(Defaults.SettingsDbPath, Defaults.LocalSCSqliteDbPassword);
            // Creates the settings database before the login row is written into it.
            db.InitSettingsDb(out SqliteMessage msg);
            string login = JsonConvert.SerializeObject(new MilestoneLoginObject { ServerAddress = SiteUri, UserName = "admin", Password = password });
            db.SetSettings(new List<SettingsDbObject> { new SettingsDbObject { SettingId = Defaults.MilestoneLoginSetting_Id, SettingName = Defaults.MilestoneLoginSetting_Name, SettingValue = login } }, out msg);
            Assert.True(msg.Success, msg.ExMsg);
        }

        /// <summary>
        /// Checks the condition before each 50 ms step and pumps messages in between, so async
        /// continuations posted to the UI context can run. The default 15000 ms gives up to 300
        /// steps; the last check decides the result on timeout.
        /// </summary>
        static bool WaitFor(Func<bool> condition, int milliseconds = 15000)
        {
            for (int waited = 0; !condition() && waited < milliseconds; waited += 50)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return condition();
        }

        static MasterManager_Tray Start()
        {
            // The tray's async start continues on the UI thread's message loop, which the tests pump.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            // Must come after the synchronization context is set, since the constructor starts the
            // async initialisation.
            MasterManager_Tray tray = new MasterManager_Tray();
            // Waits both for the tray to report running and for its MilestoneManager to finish
            // initialising.
            Assert.True(WaitFor(() => tray.SystemIsRunning && (tray.MilestoneManager as MilestoneManager)?.ManagerIsInit == true));
            return tray;
        }

        /// <summary>
        /// Reads a private instance field of the object's runtime type by reflection.
        /// </summary>
        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>
        /// Searches all nested controls; Single throws unless exactly one control has the name.
        /// </summary>
        static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        [Fact]
        public void Start_LogsInShowsIconAndMenu_AndKeepsRunningWithoutServiceManager()
        {
            MasterManager_Tray tray = Start();
            Assert.True(VideoOS.Platform.SDK.Environment.IsLoggedIn(new Uri(SiteUri)));
            // The icon is a private field, so it is read by reflection.
            NotifyIcon icon = Field<NotifyIcon>(tray, "trayIcon");
            Assert.True(icon.Visible);
            Assert.NotNull(icon.Icon);
            // The menu's item texts must appear in this exact order.
            Assert.Equal(new[] { "Start", "Stop", "Restart", "Settings", "Exit" }, icon.ContextMenuStrip.Items.OfType<ToolStripMenuItem>().Select(i => i.Text));
            // Mono has no service manager: the status stays unknown and polling goes on without throwing.
            Thread.Sleep(2500);
            Application.DoEvents();
            Assert.Equal("Service : 0", icon.Text);
            tray.Close();
        }

        [Fact]
        public void Settings_TestLogin_ShowsFailureForWrongPasswordAndSuccessForRight()
        {
            MasterManager_Tray tray = Start();
            using (F_Settings form = new F_Settings(tray))
            {
                // Showing the form and pumping once lets it load the stored login into its fields.
                form.Show();
                Application.DoEvents();
                Assert.Equal(SiteUri, Find<TextBox>(form, "txtServerAddress").Text);
                Assert.Equal("admin", Find<TextBox>(form, "txtUserName").Text);
                Find<TextBox>(form, "txtPassword").Text = "wrong";
                // The result label is read straight after the click, so the test is expected to
                // finish before PerformClick returns.
                Find<Button>(form, "btnTestMilestone").PerformClick();
                Assert.StartsWith("Login failed: Invalid credentials", Find<Label>(form, "lblMilestoneResult").Text);
                Find<TextBox>(form, "txtPassword").Text = "secret";
                Find<Button>(form, "btnTestMilestone").PerformClick();
                Assert.StartsWith("Login succeeded", Find<Label>(form, "lblMilestoneResult").Text);
            }
            tray.Close();
        }

        [Fact]
        public void Settings_TestHub_ShowsThatNoHubAnswers()
        {
            MasterManager_Tray tray = Start();
            using (F_Settings form = new F_Settings(tray))
            {
                form.Show();
                Application.DoEvents();
                // Points the test at an address where no hub is expected to answer.
                Find<TextBox>(form, "txtHubAddress").Text = "http://127.0.0.1:1/alerthub";
                Find<Button>(form, "btnTestHub").PerformClick();
                // The hub test finishes later than the click, so the label is polled with WaitFor.
                Assert.True(WaitFor(() => Find<Label>(form, "lblHubResult").Text.Contains("did not answer")));
            }
            tray.Close();
        }

        [Fact]
        public void Settings_Save_WritesTheDatabaseThatTheServiceLogsInWith()
        {
            // Storing a wrong password means Start's login wait would fail, so this test waits
            // only for the DataManager to initialise.
            Store("wrong");
            MasterManager_Tray tray = new MasterManager_Tray();
            Assert.True(WaitFor(() => tray.DataManager is DataManager data && data.ManagerIsInit));
            using (F_Settings form = new F_Settings(tray))
            {
                form.Show();
                Application.DoEvents();
                Find<TextBox>(form, "txtPassword").Text = "secret";
                Find<TextBox>(form, "txtHubAddress").Text = "http://localhost:9083/alerthub";
                // Saves both the corrected password and the new hub address.
                Find<Button>(form, "btnSave").PerformClick();
                Assert.StartsWith("Settings saved", Find<Label>(form, "lblSaveResult").Text);
            }
            tray.Close();

            // The service's start reads the same database through its own managers.
            MasterManager_Tray next = Start();
            Assert.Equal("http://localhost:9083/alerthub", next.DataManager.GetHubUrl(out SqliteMessage msg).ServerAddress);
            Assert.Equal("secret", next.DataManager.GetMilestoneLoginObject(out msg).Password);
            next.Close();
        }

        [Fact]
        public void ExitWhileSettingsAreOpen_ClosesTheManagersHidesTheIconAndEndsTheRun()
        {
            MasterManager_Tray tray = Start();
            NotifyIcon icon = Field<NotifyIcon>(tray, "trayIcon");
            // The context that Start installed, captured so the callbacks below run on the UI
            // loop.
            SynchronizationContext ui = SynchronizationContext.Current;
            bool forced = false;
            // Exit is clicked from the icon's menu while the modal Settings window is open, inside the tray's own
            // Application.Run as Program.Main runs it; if the run does not end, the watchdog ends it so that the
            // test fails instead of hanging.
            System.Windows.Forms.Timer exit = new System.Windows.Forms.Timer { Interval = 1000 };
            // Runs once, about a second after the modal Settings window opens, inside that
            // window's loop.
            exit.Tick += (s, e) => { exit.Stop(); icon.ContextMenuStrip.Items["Exit"].PerformClick(); };
            // Posted work runs only after Application.Run below starts pumping, so Settings opens
            // inside the tray's run.
            ui.Post(_ => { exit.Start(); icon.ContextMenuStrip.Items["Settings"].PerformClick(); }, null);
            // A one-shot watchdog after 20 s that ends the run and sets forced, so a hang fails
            // the test instead.
            using (new System.Threading.Timer(_ => ui.Post(__ => { forced = true; tray.ExitThread(); }, null), null, 20000, Timeout.Infinite))
            {
                // The tray is passed to Application.Run as its application context.
                Application.Run(tray);
            }
            Assert.False(forced, "Application.Run did not return after Exit");
            // Exit is expected to release every manager and log out, as the following checks show.
            Assert.Null(tray.DataManager);
            Assert.Null(tray.MilestoneManager);
            Assert.Null(tray.ServiceManager);
            Assert.False(icon.Visible);
            Assert.False(VideoOS.Platform.SDK.Environment.IsLoggedIn(new Uri(SiteUri)));
        }
    }
}
