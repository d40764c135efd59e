/*
 * Tests the SolvaVex.Core helpers. It covers static and instance file loggers with level
 * filtering, retention cleanup and error dialogs, the older text logger, a password-protected
 * SQLite settings store, string encryption, the two serializer pairs, the timer, GIF building, the
 * menu button, and SQL helpers against an unreachable server. Files go under Root, with paths
 * joined by a backslash to match how the loggers and store build theirs. The database tests use
 * localhost port 1 with a two-second timeout, so connections fail quickly, and then check that
 * failures are reported or that earlier values are kept.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SolvaVex.Core.Constructs;
using SolvaVex.Core.Logger;
using SolvaVex.Core.Settings;
using SolvaVex.Core.SQL;
using SolvaVex.Core.UI;
using SolvaVex.Core.Utilities;
using Xunit;

namespace SolvaVex.Core.Tests
{
    public class CoreTests
    {
        /// <summary>
        /// Unique per run, so files from earlier runs cannot satisfy the assertions.
        /// </summary>
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "svcore-" + Guid.NewGuid().ToString("N"));

        // The loggers join folder and file with a backslash, so on Linux the file lands beside the folder.
        private static string ReadLog(string folder, string name)
        {
            // Expected name is name_1_ followed by today's yyyyMMdd and ".log".
            string today = DateTime.Now.ToString("yyyyMMdd");
            // Polls up to 50 times at 100 ms. If the file never appears it returns an empty
            // string, so the Contains assertions fail.
            for (int i = 0; i < 50; i++)
            {
                string file = folder + "\\" + name + "_1_" + today + ".log";
                if (File.Exists(file))
                {
                    // Gives the logger time to finish writing entries after the file first
                    // appears.
                    Thread.Sleep(300);
                    return File.ReadAllText(file);
                }
                Thread.Sleep(100);
            }
            return "";
        }

        [Fact]
        public void LoggersWriteEntriesUpToTheirLevel()
        {
            string folder = Path.Combine(Root, "logs");
            // At Normal level a Normal entry is kept and a Trace entry dropped; the instance
            // logger at Intermediate keeps Intermediate and drops Full. Errors are expected in
            // both files.
            Log.StartLog(LogPriority.Normal, folder, "StaticLog");
            Log.LogEvent(LogPriority.Normal, "kept-event", "", "CoreTests", "Log");
            Log.LogEvent(LogPriority.Trace, "dropped-event", "", "CoreTests", "Log");
            Log.LogError("logged-error", "CoreTests", "Log");
            LogInstance logger = new LogInstance(LogPriority.Intermediate, folder, "InstanceLog");
            logger.LogEvent(LogPriority.Intermediate, "kept-event", "", "CoreTests", "Log");
            logger.LogEvent(LogPriority.Full, "dropped-event", "", "CoreTests", "Log");
            logger.LogError(new InvalidOperationException("logged-error"), "CoreTests", "Log");

            foreach (string text in new[] { ReadLog(folder, "StaticLog"), ReadLog(folder, "InstanceLog") })
            {
                Assert.Contains("kept-event", text);
                Assert.Contains("logged-error", text);
                Assert.DoesNotContain("dropped-event", text);
            }
        }

        [Fact]
        public void LogCleanupDeletesFilesPastTheRetentionDays()
        {
            string folder = Path.Combine(Root, "cleanup");
            Directory.CreateDirectory(folder);
            // With 14 retention days, the file dated 15 days ago must be removed and the one dated
            // 3 days ago kept.
            Log.Log_Cleanup_Days = 14;
            string old = folder + "\\Cleaned_1_" + DateTime.Now.AddDays(-15).ToString("yyyyMMdd") + ".log";
            string recent = folder + "\\Cleaned_1_" + DateTime.Now.AddDays(-3).ToString("yyyyMMdd") + ".log";
            File.WriteAllText(old, "old");
            File.WriteAllText(recent, "recent");
            // Exception log names have no "_1" part, unlike the regular log files.
            string[] oldExceptions = new[] { "Log_Exceptions1", "Log_Exceptions2" }.Select(n => folder + "\\" + n + "_" + DateTime.Now.AddDays(-15).ToString("yyyyMMdd") + ".log").ToArray();
            Array.ForEach(oldExceptions, f => File.WriteAllText(f, "old"));

            Individual_Log_Item item = new Individual_Log_Item(14, "Cleaned", folder);
            // The private LastCleanupTime is moved two hours back by reflection, so the following
            // write finds cleanup due.
            typeof(Individual_Log_Item).GetField("LastCleanupTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(item, DateTime.Now.AddHours(-2));
            item.WriteLogEntry(new[] { "CoreTests", "False", "Cleanup", "entry" });
            item.WriteLogDataToDisk();

            Assert.False(File.Exists(old));
            Assert.True(File.Exists(recent));
            // Passes if none of the old exception files still exists.
            Assert.DoesNotContain(oldExceptions, File.Exists);
        }

        [Fact]
        public void ErrorDialogIsShownAgainAfterTheFirstIsClosed()
        {
            int shown = 0;
            bool done = false;
            // A background thread closes every visible error dialog. Tag marks a dialog already
            // being closed so it is counted once, and BeginInvoke runs Close on the dialog's own
            // thread.
            Thread closer = new Thread(() =>
            {
                while (!done)
                {
                    foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Text == "An Error has Occurred" && f.Visible && f.Tag == null).ToArray())
                    {
                        dialog.Tag = "closing";
                        shown++;
                        dialog.BeginInvoke(new Action(dialog.Close));
                    }
                    Thread.Sleep(100);
                }
            });
            closer.IsBackground = true;
            closer.Start();

            LogInstance logger = new LogInstance(LogPriority.Normal, Path.Combine(Root, "logs"), "DialogLog");
            // The trailing true asks for a dialog. The count is checked straight after the last
            // call, so each dialog must have been shown and counted by then.
            logger.LogError("first failure", "CoreTests", "Dialog", true);
            logger.LogError("second failure", "CoreTests", "Dialog", true);
            Log.LogError("first failure", "CoreTests", "Dialog", true);
            Log.LogError("second failure", "CoreTests", "Dialog", true);
            done = true;
            Assert.Equal(4, shown);
        }

        [Fact]
        public void OldStaticLoggerWritesBeforeAnyInstanceIsMade()
        {
            string message = "info-" + Guid.NewGuid().ToString("N");
            TextFileLog.LogInfo(LogPriority.Normal, "CoreTests", "TextFileLog", message);
            // The older logger writes to CommonApplicationData under SolvaVex.Core, in a file
            // named by today's date in "yyyy MM dd" form.
            string file = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\SolvaVex.Core\\" + DateTime.Now.ToString("yyyy MM dd") + ".txt";
            Assert.Contains(message, File.ReadAllText(file));
        }

        [Fact]
        public void SqliteStoreRoundTripsSettingsWithPassword()
        {
            string path = Path.Combine(Root, "db") + "\\settings.db";
            SqliteMessage res;
            Sqlite store = new Sqlite(path, "secret");
            store.InitSettingsDb(out res);
            Assert.True(res.Success, res.ExMsg);
            store.SetSettings(new List<SettingsDbObject>
            {
                new SettingsDbObject { SettingId = "1", SettingName = "Server", SettingValue = "http://localhost" },
                new SettingsDbObject { SettingId = "2", SettingName = "User", SettingValue = "admin" },
            }, out res);
            Assert.True(res.Success, res.ExMsg);
            // Reuses id "2" with a new value; the later read expects "operator", so this replaces
            // the earlier row instead of adding one.
            store.SetSettings(new List<SettingsDbObject> { new SettingsDbObject { SettingId = "2", SettingName = "User", SettingValue = "operator" } }, out res);

            // A second store on the same file and password reads what the first wrote.
            Sqlite reopened = new Sqlite(path, "secret");
            reopened.InitSettingsDb(out res);
            Assert.True(res.Success, res.ExMsg);
            List<SettingsDbObject> read = reopened.GetSettings(out res);
            Assert.Equal(new[] { "Server=http://localhost", "User=operator" }, read.OrderBy(s => s.SettingId).Select(s => s.SettingName + "=" + s.SettingValue));
            // The plain SQLite file header text must not appear, so the file is expected to be
            // stored encrypted under the password.
            Assert.DoesNotContain("SQLite format", File.ReadAllText(path));

            reopened.DeleteSettings(out res, "1");
            Assert.Equal("2", Assert.Single(reopened.GetSettings(out res)).SettingId);

            // A wrong password shows up as Success false in res rather than as a thrown exception.
            new Sqlite(path, "wrong").GetSettings(out res);
            Assert.False(res.Success);
        }

        [Fact]
        public void SqliteStoreReportsAPathItCannotCreate()
        {
            SqliteMessage res;
            // A folder under /proc cannot be created, and the failure must come back in res with a
            // message.
            new Sqlite("/proc/no-such-folder\\settings.db", "secret").InitSettingsDb(out res);
            Assert.False(res.Success);
            Assert.False(string.IsNullOrEmpty(res.ExMsg));
        }

        [Fact]
        public void StringEncryptionRoundTripsOnlyWithThePassPhrase()
        {
            string cipher = StringEncryption.Encrypt("site password", "pass phrase");
            Assert.NotEqual("site password", cipher);
            Assert.Equal("site password", StringEncryption.Decrypt(cipher, "pass phrase"));
            // A wrong pass phrase may throw or return other text; both pass, and after a throw
            // wrong stays null.
            string wrong = null;
            try
            {
                wrong = StringEncryption.Decrypt(cipher, "other");
            }
            catch (Exception)
            {
            }
            Assert.NotEqual("site password", wrong);
        }

        [Fact]
        public void SerializationHelpersRoundTrip()
        {
            SettingsDbObject item = new SettingsDbObject { SettingId = "7", SettingName = "Name", SettingValue = "Value" };
            // The two serializer pairs are each checked on their own round trip.
            SettingsDbObject xml = Utils.Deserialize<SettingsDbObject>(Utils.Serialize(item));
            SettingsDbObject json = Utils.Internal_Deserialize<SettingsDbObject>(Utils.Internal_Serialize(item));
            Assert.Equal("7/Name/Value", xml.SettingId + "/" + xml.SettingName + "/" + xml.SettingValue);
            Assert.Equal("7/Name/Value", json.SettingId + "/" + json.SettingName + "/" + json.SettingValue);
        }

        [Fact]
        public void TimerInstanceCallsItsHandler()
        {
            using (ManualResetEventSlim ticked = new ManualResetEventSlim())
            {
                TimerInstance timer = new TimerInstance(50);
                // The handler is attached before Start, and Wait gives up after five seconds.
                timer.TimerInstance_Has_Ticked += (s, e) => ticked.Set();
                timer.Start_TimerInstance();
                Assert.True(ticked.Wait(5000));
                timer.Stop_TimerInstance();
            }
        }

        [Fact]
        public void GifFromImagesIsAnAnimatedGifOfTheFrames()
        {
            List<Image> frames = new List<Image>();
            foreach (Color colour in new[] { Color.Red, Color.Blue, Color.Green })
            {
                Bitmap frame = new Bitmap(16, 12);
                using (Graphics g = Graphics.FromImage(frame))
                {
                    g.Clear(colour);
                }
                frames.Add(frame);
            }

            byte[] gif = Utils.GetGifFromImages(frames, 200);
            using (Image decoded = Image.FromStream(new MemoryStream(gif)))
            {
                Assert.Equal(ImageFormat.Gif, decoded.RawFormat);
                Assert.Equal(3, decoded.GetFrameCount(FrameDimension.Time));
                Assert.Equal(new Size(16, 12), decoded.Size);
                // Frame 1 is the blue frame, so the sampled pixel must be high in blue and low in
                // red.
                decoded.SelectActiveFrame(FrameDimension.Time, 1);
                Color pixel = ((Bitmap)decoded).GetPixel(5, 5);
                Assert.True(pixel.B > 200 && pixel.R < 50, pixel.ToString());
            }
            // 0x3B is the GIF trailer byte, so the output must end as a complete GIF stream.
            Assert.Equal(0x3B, gif[gif.Length - 1]);
        }

        /// <summary>
        /// Exposes the protected OnMouseDown so the test can press the button without real input.
        /// </summary>
        private class ClickableMenuButton : MenuButton
        {
            public void Press(MouseButtons button)
            {
                OnMouseDown(new MouseEventArgs(button, 1, 5, 5, 0));
            }
        }

        [Fact]
        public void MenuButtonShowsItsMenuOnLeftPress()
        {
            using (Form form = new Form())
            {
                ClickableMenuButton button = new ClickableMenuButton();
                form.Controls.Add(button);
                button.AddBasicItemsToContextMenu(new List<ToolStripMenuItem> { new ToolStripMenuItem("Start"), new ToolStripMenuItem("Stop") });
                form.Show();

                // A right press must leave the menu closed; only a left press opens it, with the
                // two added items.
                button.Press(MouseButtons.Right);
                Assert.False(button.Menu.Visible);
                button.Press(MouseButtons.Left);
                Assert.True(button.Menu.Visible);
                Assert.Equal(2, button.Menu.Items.Count);
                button.Menu.Close();
            }
        }

        [Fact]
        public void SqlConnectionStringHelpers()
        {
            SqlConnectionModel model = SqlUtils.BuildModelFromConstring("Data Source=db1;Initial Catalog=Alerts;Integrated Security=False;User ID=sa;Password=pw");
            // "Integrated Security=False" becomes IsWindowsAthentication false.
            Assert.Equal("db1/Alerts/False", model.Server + "/" + model.Database + "/" + model.IsWindowsAthentication);
            // The password value must be replaced by asterisks.
            string masked = Utils.GetPasswordLessConstring("Data Source=db1;User ID=sa;Password=pw");
            Assert.DoesNotContain("pw", masked);
            Assert.Contains("****", masked);
        }

        [Fact]
        public void SettingsKeepTheirValuesWhenAReloadCannotReachTheDatabase()
        {
            string constring = "Data Source=localhost,1;Initial Catalog=x;User ID=sa;Password=pw;Connect Timeout=2";
            DBSimpleSettings.InitialiseSettings(constring, "SVRSettings", "SettingsXML");
            DBSimpleSettings.MySettings.SettingsList.Add(new InternalNameValuePair("Server", "db1"));
            // The reload cannot reach the database, and the value already in memory must survive;
            // the group object is checked the same way.
            DBSimpleSettings.ReloadSettings();
            Assert.Equal("db1", DBSimpleSettings.GetSettingValue<string>("Server"));

            SettingsObject group = new SettingsObject("Group", constring, "SVRSettings", "SettingsXML");
            group.ListOfSettings.SettingsList.Add(new InternalNameValuePair("Server", "db1"));
            group.ReloadSettingsObjectData();
            Assert.Equal("db1", group.ListOfSettings.SettingsList.Single().Value);
        }

        [Fact]
        public void SqlClientInterfaceReportsAnUnreachableServer()
        {
            SQLClientInterface client = new SQLClientInterface("Data Source=localhost,1;Initial Catalog=x;User ID=sa;Password=pw;Connect Timeout=2", true, false);
            object value;
            Assert.False(client.TestConnection(true));
            Assert.False(client.Query_Returning_Single_Value(out value, "SELECT 1"));
            // A failed query leaves value null, and Non_Query with an added parameter also returns
            // false.
            Assert.Null(value);
            client.ADD_New_Parameter("@Name", System.Data.SqlDbType.NVarChar, "n", System.Data.ParameterDirection.Input, true);
            Assert.False(client.Non_Query("UPDATE t SET a = @Name"));
            client.Close();
        }
    }
}
