/*
 * UI tests that drive InstallerWizard page by page by clicking its buttons and reading its private
 * fields. The static constructor gives the process its own registry file and install root in a
 * fresh temp folder, through MONO_REGISTRY_PATH and MSIEXEC_ROOT. It then finds the repository
 * root by walking up to the folder holding welnoTia.slnx, and puts the repository's stubs/msiexec
 * folder first on PATH. Each test instance empties the Uninstall key, so every component starts
 * out not installed. SetupDependencies calls the program's private method, so the tests use the
 * same package list as the launcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using DevExpress.Images;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Views.Grid;
using Microsoft.Win32;
using Shared;
using Xunit;

namespace Installer.Tests
{
    /// <summary>Drives the launcher as a user does: the real packages, the msiexec stand-in and InstallerWizard under X.</summary>
    public class LauncherTests
    {
        /// <summary>
        /// Installed products appear as subkeys here; the launcher's lists and the hub product
        /// check both depend on it.
        /// </summary>
        const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        static readonly string Work = Path.Combine(Path.GetTempPath(), "installer-tests-" + Guid.NewGuid().ToString("N"));
        static readonly string Repo;

        static LauncherTests()
        {
            // A registry and install root of its own, so each run starts on a clean machine.
            Directory.CreateDirectory(Work);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Work, "registry"));
            Environment.SetEnvironmentVariable("MSIEXEC_ROOT", Path.Combine(Work, "root"));
            // The walk starts at the folder of the test assembly.
            Repo = Path.GetDirectoryName(typeof(LauncherTests).Assembly.Location);
            while (!File.Exists(Path.Combine(Repo, "welnoTia.slnx")))
                Repo = Path.GetDirectoryName(Repo);
            // The ':' separator is the Unix PATH form, so msiexec resolves to the repository's
            // stubs folder first.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(Repo, "stubs", "msiexec") + ":" + Environment.GetEnvironmentVariable("PATH"));
            Environment.CurrentDirectory = Work;
        }

        /// <summary>
        /// xUnit runs this before each test, deleting every product left by an earlier test.
        /// </summary>
        public LauncherTests()
        {
            using (var key = Registry.LocalMachine.CreateSubKey(UninstallKey))
            {
                foreach (var name in key.GetSubKeyNames())
                    key.DeleteSubKeyTree(name);
            }
        }

        static List<InstallerObject> SetupDependencies()
        {
            // Program and SetupDependencies are not public, so both are reached by reflection.
            var program = typeof(System_Installer_Bootstrapper.InstallerWizard).Assembly.GetType("System_Installer_Bootstrapper.Program");
            return (List<InstallerObject>)program.GetMethod("SetupDependencies", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        }

        static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>
        /// Pumping once after Show lets the form's load handlers run before a test inspects it.
        /// </summary>
        static System_Installer_Bootstrapper.InstallerWizard ShowForm()
        {
            var form = new System_Installer_Bootstrapper.InstallerWizard(SetupDependencies());
            form.Show();
            Application.DoEvents();
            return form;
        }

        static Button NextButton(Form form)
        {
            // Takes the first control named btnNext anywhere in the form.
            return (Button)form.Controls.Find("btnNext", true)[0];
        }

        static void Next(Form form)
        {
            NextButton(form).PerformClick();
            Application.DoEvents();
        }

        /// <summary>
        /// Calls the protected OnMouseDown directly with a single left-button press at (x, y) in
        /// the control's own coordinates, then pumps messages.
        /// </summary>
        static void Click(Control c, int x, int y)
        {
            c.GetType().GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(c, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
            Application.DoEvents();
        }

        static void ClickItem(CheckedListBoxControl chk, int index)
        {
            // A click selects the item (the list box does that natively) and ticks it.
            chk.SelectedIndex = index;
            // Clicks 40 pixels in from the item's left edge and halfway down the item.
            var r = chk.GetItemRectangle(index);
            Click(chk, r.X + 40, r.Y + r.Height / 2);
        }

        static CheckedListBoxControl OpenComponentsPage(Form form)
        {
            // Accepting the licence is what lets Next move to the components page.
            Field<CheckBox>(form, "chlLic").Checked = true;
            Next(form);
            return Field<CheckedListBoxControl>(form, "chkitms");
        }

        static string[] Listed(CheckedListBoxControl chk)
        {
            return chk.Items.Cast<CheckedListBoxItem>().Select(i => i.Description).ToArray();
        }

        [Fact]
        public void StartListsInstallRowsOnACleanMachineAndUpdateRowsOnceInstalled()
        {
            using (var form = ShowForm())
            {
                // On a clean machine, each of the two components is offered as an install row with
                // the main version.
                Assert.Equal(new[] { "Milestone Hub Server - " + Defaults.mainversion, "welnoTia Federation Service - " + Defaults.mainversion }, Listed(OpenComponentsPage(form)));
            }

            var objects = SetupDependencies();
            // Installs package entries 0 and 2 through their sessions; a return of 0 is expected
            // to mean success.
            Assert.Equal(0, objects[0].session.Install(Path.Combine(Work, "hub.log")));
            Assert.Equal(0, objects[2].session.Install(Path.Combine(Work, "service.log")));

            using (var form = ShowForm())
            {
                // Once installed, the same components are offered as Update rows.
                Assert.Equal(new[] { "Milestone Hub Server Update - " + Defaults.mainversion, "welnoTia Federation Service Update - " + Defaults.mainversion }, Listed(OpenComponentsPage(form)));
            }
        }

        [Fact]
        public void LicencePageAllowsNextOnlyWhileAccepted()
        {
            using (var form = ShowForm())
            {
                var accept = Field<CheckBox>(form, "chlLic");
                Assert.False(NextButton(form).Enabled);
                accept.Checked = true;
                Assert.True(NextButton(form).Enabled);
                accept.Checked = false;
                Assert.False(NextButton(form).Enabled);
            }
        }

        [Fact]
        public void ComponentsPageTicksItemsShowsDescriptionAndNeedsOneTicked()
        {
            using (var form = ShowForm())
            {
                var chk = OpenComponentsPage(form);
                var desc = Field<TextBox>(form, "lblItmDesc");
                // Before any click, the description shows the first item's text.
                Assert.Equal("Install the Milestone Hub Server", desc.Text);
                // With nothing ticked, Next stays disabled.
                Assert.False(NextButton(form).Enabled);

                ClickItem(chk, 1);
                Assert.Equal(CheckState.Checked, ((CheckedListBoxItem)chk.GetItem(1)).CheckState);
                Assert.Equal("Installs the windows service on the Milestone master site.", desc.Text);
                Assert.True(NextButton(form).Enabled);

                // A second click on the same item unticks it and disables Next again.
                ClickItem(chk, 1);
                Assert.False(NextButton(form).Enabled);
            }
        }

        [Fact]
        public void InstallRunsTickedPackagesWritesTheirLogsAndOffersToOpenTheHub()
        {
            using (var form = ShowForm())
            {
                var chk = OpenComponentsPage(form);
                // Kept so the list can be compared after going back.
                var listed = Listed(chk);
                // Back from the install page lists the same components again.
                ClickItem(chk, 0);
                Next(form);
                ((Button)form.Controls.Find("btnBack", true)[0]).PerformClick();
                Application.DoEvents();
                Assert.Equal(listed, Listed(chk));
                ClickItem(chk, 0);
                ClickItem(chk, 1);
                Next(form);
                // The rows the install page works through, read from the form's bound list.
                var rows = Field<System.ComponentModel.BindingList<InstallerObject>>(form, "SelectedInstallerObjects");
                var statuses = new List<string>();
                // Records every status change of the first row, since its final status keeps only
                // the last message.
                rows[0].PropertyChanged += (s, e) => statuses.Add(rows[0].Status);
                // Moving onto the install page starts the installation.
                Next(form);
                var installPage = Field<DevExpress.XtraWizard.WizardPage>(form, "wizPageInstall");
                var deadline = DateTime.Now.AddSeconds(60);
                // Busy-waits, pumping messages, for up to 60 s until the install page allows Next.
                while (!installPage.AllowNext && DateTime.Now < deadline)
                    Application.DoEvents();

                // The prerequisites row comes first, ahead of the two ticked components.
                Assert.Equal(new[] { InstallerType.PreRequisites, InstallerType.MilestoneHubServer, InstallerType.MilestoneHubService }, rows.Select(r => r.InstallerType).ToArray());
                Assert.StartsWith("IIS failed to install", rows[0].Status);
                // The bundled runtime installers are placeholders that cannot run here: none is reported installed.
                Assert.Contains(".net 6 runtime failed to install", statuses);
                Assert.DoesNotContain(statuses, s => s.EndsWith("installed"));
                // The result icon is compared by reference with the shared image cache's entry.
                Assert.Same(ImageResourceCache.Default.GetImage("images/actions/cancel_16x16.png"), rows[0].Result);
                foreach (var row in rows.Skip(1))
                {
                    Assert.Equal("Installed", row.Status);
                    Assert.Equal(100, row.Progress);
                    Assert.Same(ImageResourceCache.Default.GetImage("images/actions/apply_16x16.png"), row.Result);
                    Assert.True(row.session.IsCurrentlyInstalled);
                }

                // The hub row installed the hub's own package: its product code and its file.
                string resources = Path.Combine(Repo, "001_SystemInstallerBootstrapper", "src", "Resources");
                // Matches Product by local name, so the WiX namespace does not matter.
                var product = XDocument.Load(Path.Combine(resources, "welnoTiaMS_Hub_Server.wxs")).Root.Elements().First(e => e.Name.LocalName == "Product");
                // The hub product's uninstall key is named by its product Id in braces.
                Assert.NotNull(Registry.LocalMachine.OpenSubKey(UninstallKey + "\\{" + product.Attribute("Id").Value + "}"));
                Assert.Equal(File.ReadAllText(Path.Combine(resources, "welnoTiaMS_Hub_Server.txt")),
                    File.ReadAllText(Path.Combine(Work, "root", "Program Files", "SolvaVex", "Milestone Hub Server", "readme.txt")));

                // The Log link of the hub row writes its log.
                File.Delete(rows[1].LogFilePath);
                var grid = Field<DevExpress.XtraGrid.GridControl>(form, "dgInstall");
                var view = Field<GridView>(form, "gvInstall");
                var logColumn = Field<DevExpress.XtraGrid.Columns.GridColumn>(form, "colLog");
                // Sums the widths of the visible columns left of the log column and adds 5. For
                // example, columns of width 100 and 80 give x = 185, just inside the log column.
                int x = view.Columns.Where(c => c.Visible && c.VisibleIndex < logColumn.VisibleIndex).Sum(c => c.Width) + 5;
                Click(grid, x, 24 + 24 + 5);
                Assert.Contains(File.ReadAllLines(rows[1].LogFilePath), l => l.Contains("Installation completed successfully"));

                Next(form);
                // The last page offers to open the installed app.
                Assert.True(Field<CheckBox>(form, "chkOpenApp").Visible);
            }
        }
    }
}
