/*
 * Drives a WinForms wizard that installs a chosen set of components: a license page, a checklist
 * of the visible InstallerObjects, a progress grid, and a completion page. The components page
 * rebuilds the checklist on each visit, and the install page rebuilds SelectedInstallerObjects
 * from the checked items, putting a Prerequisites entry first when a server component is chosen.
 * Pressing Install runs each selected object in turn on the UI context, and status and progress
 * reach the grid through two handlers that find the row by InstallerType. The prerequisite step
 * checks for IIS and enables it if needed, then runs four bundled runtime setups silently from the
 * temp folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.VisualStudio.Threading;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Views.Grid;
using Shared;
using DevExpress.Images;

namespace System_Installer_Bootstrapper
{
    public partial class InstallerWizard : Form
    {
        /// <summary>
        /// Created in the constructor from a new JoinableTaskContext.
        /// </summary>
        JoinableTaskFactory joinableTaskFactory = null;
        /// <summary>
        /// Every object passed to the constructor, including hidden ones; the checklist shows only
        /// those whose Hide is false.
        /// </summary>
        BindingList<InstallerObject> InstallerObjects = new BindingList<InstallerObject>();
        /// <summary>
        /// Replaced on each entry to the install page and bound to dgInstall, so its order is both
        /// the grid row order and the install order.
        /// </summary>
        BindingList<InstallerObject> SelectedInstallerObjects = new BindingList<InstallerObject>();

        /// <summary>
        /// True while BuildCheckList fills chkitms, so the checklist event handlers return early
        /// instead of reacting to items being added.
        /// </summary>
        bool IsLoading = false;
        /// <summary>
        /// Position of the object RunInstallers is currently working on; it is reset to -1 and then
        /// incremented at the top of each pass.
        /// </summary>
        int indx = -1;

        SqlConnectionStringBuilder constrbldr = new SqlConnectionStringBuilder();

        System.Threading.CancellationTokenSource ctx = new System.Threading.CancellationTokenSource();

        /// <summary>
        /// The incoming list is copied item by item into the BindingList. Next on the license page
        /// stays disabled until chlLic is checked, and chkOpenApp stays hidden until a server
        /// component has run.
        /// </summary>
        public InstallerWizard(List<InstallerObject> _InstallerObjects)
        {
            InitializeComponent();

            foreach(var x in _InstallerObjects)
            {
                InstallerObjects.Add(x);
            }
            this.welcomeWizardPage1.AllowNext = false;
            SetVersionText();

            JoinableTaskContext joinableTaskContext = new JoinableTaskContext();
            this.joinableTaskFactory = new JoinableTaskFactory(joinableTaskContext);
            this.chkOpenApp.Visible = false;
        }

        /// <summary>
        /// Sets the form caption from Defaults.MajorVersion and the wizard header text from
        /// Defaults.mainversion, replacing the texts set in InitializeComponent.
        /// </summary>
        void SetVersionText()
        {
            this.Text = "welnoTia Milestone Hub Installer " + Defaults.MajorVersion;
            this.wizardControl1.Text = "version: " + Defaults.mainversion; 
        }

        /// <summary>
        /// Ties Next on the license page directly to the acceptance box, so unchecking it disables
        /// Next again.
        /// </summary>
        private void chlLic_CheckedChanged(object sender, EventArgs e)
        {
            if (this.chlLic.Checked)
                this.welcomeWizardPage1.AllowNext = true;
            else
                this.welcomeWizardPage1.AllowNext = false;
        }

        /// <summary>
        /// The install page reuses the Next button: while its caption is "Install", the click is
        /// marked handled so the wizard stays on the page and runs the installers. Once
        /// RunInstallers sets the caption back to "Next", the condition fails and the click moves
        /// on to the completion page.
        /// </summary>
        private async void wizardControl1_NextClick(object sender, DevExpress.XtraWizard.WizardCommandButtonClickEventArgs e)
        {
            try
            {
                if (e.Page == this.wizPageInstall && wizardControl1.NextText == "Install")
                {
                    // Back and Next are both disabled for the whole run. RunInstallers enables
                    // Next again when it finishes, and Back stays off.
                    wizPageInstall.AllowBack = false;
                    wizPageInstall.AllowNext = false;
                    e.Handled = true;
                    // Repaints at once so the disabled buttons show before the first long await.
                    wizardControl1.Refresh();

                    await RunInstallers();
                }
            }
            catch(Exception ex)
            {

            }
        }

        /// <summary>
        /// Opens the app's fixed local web address only when chkOpenApp has been made visible by a
        /// server install and is still checked. Any error from Process.Start is ignored and the
        /// wizard closes as usual.
        /// </summary>
        private void wizardControl1_FinishClick(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if(this.chkOpenApp.Visible)
                {
                    if(this.chkOpenApp.Checked)
                    {
                        Process.Start("http://localhost:8083");
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Sets up each page as it is entered. Exceptions are caught for the whole method, so a
        /// failure on one page leaves that page in whatever state it had reached.
        /// </summary>
        private void wizardControl1_SelectedPageChanged(object sender, DevExpress.XtraWizard.WizardPageChangedEventArgs e)
        {
            try
            {
                if (e.Page == this.welcomeWizardPage1)
                {
                    this.wizardControl1.NextText = "Next";
                }
                else if (e.Page == this.pageComponents)
                {
                    // The checklist is rebuilt on each visit with every item unchecked, so coming
                    // back from the install page clears the earlier choices.
                    BuildCheckList();
                    chkitms.SelectedIndex = 0;
                    chkitms.SetSelected(0, true);

                    // First throws when every object is hidden. The catch then skips the rest of
                    // this branch, leaving AllowNext and the button caption unset.
                    lblItmDesc.Text = this.InstallerObjects.First(x => !x.Hide).Description;
                    // With all items freshly unchecked this is false, so Next stays off until
                    // chkitms_ItemCheck sees at least one checked item.
                    pageComponents.AllowNext = chkitms.CheckedItems.Count > 0;
                    wizardControl1.NextText = "Next";
                }
                else if(e.Page == this.wizPageInstall)
                {
                    // Runs on every entry to the page, so the grid always reflects the current
                    // checklist.
                    BuildInstallerGrid();
                    wizPageInstall.AllowNext = true;
                    wizardControl1.NextText = "Install";
                }
                else if(e.Page == this.completionWizardPage1)
                {
                    // Once the completion page is reached, the user cannot step back into the
                    // install page.
                    this.completionWizardPage1.AllowBack = false;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Fills chkitms with one unchecked item per non-hidden object, storing the object in Tag
        /// so the other handlers can find it again. It also resets each shown object's Result to
        /// the refresh icon. IsLoading is cleared in the finally block even if filling fails.
        /// </summary>
        void BuildCheckList()
        {
            IsLoading = true;
            try
            {
                try
                {
                    chkitms.Items.Clear();

                    foreach (var obj in InstallerObjects)
                    {
                        if (obj.Hide)
                            continue;

                        obj.Result = ImageResourceCache.Default.GetImage("images/actions/refresh2_16x16.png");
                        CheckedListBoxItem itm = new CheckedListBoxItem();

                        itm.CheckState = CheckState.Unchecked;
                        itm.Description = obj.Name;

                        itm.Tag = obj;
                        chkitms.Items.Add(itm);
                    }
                }
                catch
                {

                }
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Shows the Description of the highlighted item's InstallerObject. A negative
        /// SelectedIndex means nothing is selected, and the description is left unchanged.
        /// </summary>
        private void chkitms_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (IsLoading)
                return;

            try
            {
                if(sender is CheckedListBoxControl chk)
                {
                    int selindx = chk.SelectedIndex;
                    if (selindx >= 0)
                    {
                        if (chk.GetItem(selindx) is CheckedListBoxItem itm)
                        {
                            if (itm.Tag is InstallerObject obj)
                            {
                                this.lblItmDesc.Text = obj.Description;
                            }
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Runs before an item's check state changes. It reads the item's InstallerObject when the
        /// item is about to become checked and leaves the change itself alone.
        /// </summary>
        private void chkitms_ItemChecking(object sender, DevExpress.XtraEditors.Controls.ItemCheckingEventArgs e)
        {
            if (IsLoading)
                return;

            try
            {
                DevExpress.XtraEditors.CheckedListBoxControl chk = (CheckedListBoxControl)sender;
                CheckedListBoxItem itm = (CheckedListBoxItem)chk.GetItem(e.Index);

                if(e.NewValue== CheckState.Checked)
                {
                    InstallerObject obj = itm.Tag as InstallerObject;

                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Recomputes whether the components page may go forward each time an item's check state
        /// changes, so Next is enabled only while at least one item is checked.
        /// </summary>
        private void chkitms_ItemCheck(object sender, DevExpress.XtraEditors.Controls.ItemCheckEventArgs e)
        {
            if (IsLoading)
                return;
            try
            {
                if (chkitms.CheckedItems.Count == 0)
                    pageComponents.AllowNext = false;
                else
                    pageComponents.AllowNext = true;

                CheckedListBoxControl chk = sender as CheckedListBoxControl;
                CheckedListBoxItem itm = (CheckedListBoxItem)chk.GetItem(e.Index);

                InstallerObject obj = itm.Tag as InstallerObject;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Collects the checked items' objects in list order. If a MilestoneHubServer object is
        /// among them, a Prerequisites object is inserted at index 0 so it runs before everything
        /// else. For example, checking a server item and one other item gives three rows:
        /// Prerequisites, then the two chosen items.
        /// </summary>
        void BuildInstallerGrid()
        {
            try
            {
                this.SelectedInstallerObjects = new BindingList<InstallerObject>();
                foreach(CheckedListBoxItem itm in this.chkitms.Items)
                {
                    if(itm.CheckState==CheckState.Checked)
                    {
                        InstallerObject obj = itm.Tag as InstallerObject;
                        if(obj!=null)
                        {
                            this.SelectedInstallerObjects.Add(obj);
                        }
                    }
                }

                var server = SelectedInstallerObjects.Where(x => x.InstallerType == InstallerType.MilestoneHubServer).FirstOrDefault();
                if (server != null)
                {
                    InstallerObject pre = new InstallerObject();
                    pre.InstallerType = InstallerType.PreRequisites;
                    pre.Name = "Prerequisites";
                    pre.Status = "";
                    pre.Progress = 0;
                    pre.Result = ImageResourceCache.Default.GetImage("images/actions/refresh2_16x16.png");
                    SelectedInstallerObjects.Insert(0, pre);
                }

                // Binding the BindingList lets property changes on the objects show up in the
                // grid's Name, Status, Progress, Result and LogFile columns.
                this.dgInstall.DataSource = this.SelectedInstallerObjects;
                dgInstall.ForceInitialize();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Installs each selected object in order. Each object's failure is caught in its own try
        /// block, so one failure marks that row with the cancel icon and the loop carries on with
        /// the next one. After the loop, MIP objects that report DidInstall are started, Next is
        /// re-enabled, and true is returned.
        /// </summary>
        async Task<bool> RunInstallers()
        {
            indx = -1;
            foreach(var obj in SelectedInstallerObjects)
            {
                indx++;
                try
                {
                    // Subscribing lets the object's own status and progress reports reach its grid
                    // row. The handlers are removed again after this object finishes, whether it
                    // succeeded or failed.
                    obj.StatusUpdated += Obj_StatusUpdated;
                    obj.ProgressUpdated += Obj_ProgressUpdated;
                    // The object's own progressbar repository item is registered with the grid
                    // while it installs.
                    this.gvInstall.GridControl.RepositoryItems.Add(obj.progressbar);

                    obj.Installing = true;

                    bool cancontinue = true;

                    // The prerequisite step runs in a fixed order: IIS check and install, then the
                    // .NET Core 3 hosting bundle, the .NET Core 6 hosting bundle, the ASP.NET Core
                    // 6 runtime, and the .NET 6 runtime. Every runtime is attempted even if IIS or
                    // an earlier runtime failed.
                    if(obj.InstallerType == InstallerType.PreRequisites)
                    {
                        bool iisfailed = false;
                        bool runtimefailed = false;

                        await Obj_StatusUpdated(obj, "Checking IIS");
                        bool iisinstalled = await CheckIIS();
                        // IIS counts as present when the w3svc service exists. Only if it is
                        // missing is it enabled through pkgmgr.
                        if (iisinstalled)
                        {
                            await Obj_StatusUpdated(obj, "IIS installed");
                            await Obj_ProgressUpdated(obj, 100);
                        }
                        else
                        {
                            await Obj_StatusUpdated(obj, "Installing IIS");
                            Tuple<bool,string> res = await EnableIIS();
                            if(!res.Item1)
                            {
                                await Obj_StatusUpdated(obj, "IIS Failed to install. " + res.Item2);
                                await Obj_ProgressUpdated(obj, 100);
                                iisfailed = true;
                            }
                            else
                            {
                                await Obj_StatusUpdated(obj, "IIS installed");
                                await Obj_ProgressUpdated(obj, 100);
                            }
                        }
                        await Obj_StatusUpdated(obj, "Installing .net core 3 hosting bundle");
                        bool installed = await InstallNetCoreHosting3();
                        await Obj_StatusUpdated(obj, installed ? ".net core 3 hosting bundle installed" : ".net core 3 hosting bundle failed to install");
                        // Each runtime result is OR-ed in, so a single failure among the four is
                        // enough to set runtimefailed.
                        runtimefailed |= !installed;
                        await Obj_ProgressUpdated(obj, 100);

                        await Obj_StatusUpdated(obj, "Installing .net core 6 hosting bundle");
                        installed = await InstallNetCoreHosting6();
                        await Obj_StatusUpdated(obj, installed ? ".net core 6 hosting bundle installed" : ".net core 6 hosting bundle failed to install");
                        runtimefailed |= !installed;
                        await Obj_ProgressUpdated(obj, 100);

                        await Obj_StatusUpdated(obj, "Installing .net core 6 runtime");
                        installed = await InstallNetCoreRuntime6();
                        await Obj_StatusUpdated(obj, installed ? ".net core 6 runtime bundle installed" : ".net core 6 runtime failed to install");
                        runtimefailed |= !installed;
                        await Obj_ProgressUpdated(obj, 100);

                        await Obj_StatusUpdated(obj, "Installing .net 6 runtime");
                        installed = await InstallNetRuntime6();
                        await Obj_StatusUpdated(obj, installed ? ".net 6 runtime bundle installed" : ".net 6 runtime failed to install");
                        runtimefailed |= !installed;
                        await Obj_ProgressUpdated(obj, 100);


                        // An IIS failure takes priority over a runtime failure in the final
                        // message. For example, if IIS installs but the .NET 6 runtime fails, only
                        // runtimefailed is true, and the row ends with the runtime message and the
                        // cancel icon.
                        if (iisfailed)
                        {
                            await Obj_StatusUpdated(obj, "IIS failed to install. Please install IIS manually then restart, and run the installer again.");
                            await Obj_ProgressUpdated(obj, 100);
                            obj.Result= ImageResourceCache.Default.GetImage("images/actions/cancel_16x16.png");
                        }
                        else if (runtimefailed)
                        {
                            await Obj_StatusUpdated(obj, "A .net runtime failed to install. Please install it manually, and run the installer again.");
                            obj.Result= ImageResourceCache.Default.GetImage("images/actions/cancel_16x16.png");
                        }
                        else
                        {
                            obj.Result= ImageResourceCache.Default.GetImage("images/actions/apply_16x16.png");
                        }
                    }
                    else
                    {
                        if (cancontinue)
                        {
                            // RunInstaller runs on a thread-pool thread. The loop below then polls
                            // InstallComplete, because RunInstaller's return does not mark the end
                            // of the install here.
                            await Task.Run(() => obj.RunInstaller());

                            while (!obj.InstallComplete) 
                            {
                                // The event is never signalled, so each WaitOne simply times out
                                // after 200 ms, and the check repeats at that interval until
                                // InstallComplete becomes true.
                                ManualResetEvent mre = new ManualResetEvent(false);
                                mre.WaitOne(200);
                            }
                            await Obj_ProgressUpdated(obj, 100);
                            if(obj.InstallerType == InstallerType.MilestoneHubService)
                            {
                                // After the MilestoneHubService component, its main folder is
                                // created if missing and given Modify access for the built-in
                                // Users group.
                                Check_Create_Directory_Allow_Public_Access(Defaults.MS_HubMainFolder);
                            }
                            this.gvInstall.GridControl.RepositoryItems.Remove(obj.progressbar);
                        }
                    }

                    obj.Installing = false;
                }
                catch (Exception ex)
                {
                    obj.Installing = false;
                    // Exception messages are written into the Status column, so the row shows why
                    // it failed.
                    await Obj_StatusUpdated(obj, "Install failed: " + ex.Message);
                    obj.Result = ImageResourceCache.Default.GetImage("images/actions/cancel_16x16.png");
                }

                obj.StatusUpdated -= Obj_StatusUpdated;
                obj.ProgressUpdated -= Obj_ProgressUpdated;

                // Runs after both success and failure, so a server component that threw still
                // shows the open-application option.
                if(obj.InstallerType == InstallerType.MilestoneHubServer)
                {
                    chkOpenApp.Visible = true;
                }
            }

            // MIP components are started only after every selected installer has run, and only
            // those whose DidInstall is set.
            foreach (var itmvision in SelectedInstallerObjects)
            {
                if (itmvision.InstallerType == InstallerType.MIP)
                    if (itmvision.DidInstall)
                        itmvision.StartServicesAndApps();
            }

            wizPageInstall.AllowNext = true;
            wizardControl1.NextText = "Next";
            return true;
        }



        /// <summary>
        /// Writes a progress value into the Progress cell of the sender's row. The row is looked up
        /// by InstallerType, not by object reference, so the first selected object of the same type
        /// gets the update. The method has no awaits, so the cell is set before the returned task
        /// completes, and the value passed in is returned.
        /// </summary>
        private async Task<int> Obj_ProgressUpdated(object sender, int e)
        {
            try
            {
                if (sender is InstallerObject obj)
                {
                    // This local indx shadows the field of the same name and holds the data-source
                    // index, which GetRowHandle turns into a view row handle.
                    var indx = this.SelectedInstallerObjects.FindIndex(x => x.InstallerType == obj.InstallerType);
                    int rinx = this.gvInstall.GetRowHandle(indx);
                    this.gvInstall.SetRowCellValue(rinx, this.colProgress, e);
                }
            }
            catch
            {

            }
            return e;
        }

        /// <summary>
        /// Same lookup as Obj_ProgressUpdated, but it writes the text into the Status cell and
        /// returns it.
        /// </summary>
        private async Task<string> Obj_StatusUpdated(object sender, string e)
        {
            try
            {
                if (sender is InstallerObject obj)
                {
                    var indx = this.SelectedInstallerObjects.FindIndex(x => x.InstallerType == obj.InstallerType);
                    int rinx = this.gvInstall.GetRowHandle(indx);
                    this.gvInstall.SetRowCellValue(rinx, this.colStatus, e);
                }
            }
            catch
            {

            }
            return e;
        }

        /// <summary>
        /// Handles clicks on the Log column. For a data row whose object has InstallComplete set
        /// and whose LogFile text is "Log", it writes LogFileContents to LogFilePath, replacing any
        /// earlier file, and then opens that path with Process.Start.
        /// </summary>
        private void gvInstall_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                if (sender is GridView grd)
                {
                    var hit = grd.CalcHitInfo(new Point(e.X, e.Y));
                    int rhnd = hit.RowHandle;
                    // Negative row handles belong to non-data rows such as group rows, so only
                    // real data rows go on.
                    if (hit.InRow && rhnd >= 0)
                    {
                        int indx = grd.GetDataSourceRowIndex(rhnd);
                        if (indx >= 0)
                        {
                            if (hit.Column == this.colLog)
                            {
                                if (this.gvInstall.GetRow(rhnd) is InstallerObject obj)
                                {
                                    if (obj.InstallComplete)
                                    {
                                        if(obj.LogFile== "Log")
                                        {
                                            File.WriteAllLines(obj.LogFilePath, obj.LogFileContents.ToArray());
                                            Process.Start(obj.LogFilePath);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Creates the folder if needed, then adds the Users Modify rule through GrantAccess, and
        /// applies the rule to an existing folder as well. It returns true on every path, including
        /// when creation or the ACL change throws.
        /// </summary>
        public static bool Check_Create_Directory_Allow_Public_Access(string path)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                    if (Directory.Exists(path))
                    {
                        var res = GrantAccess(path);
                        if (res)
                            return true;
                    }
                }
                else
                    GrantAccess(path);
            }
            catch
            {

            }
            return true;
        }

        /// <summary>
        /// Adds an allow rule for the built-in Users SID with Modify rights and inheritance to both
        /// files and subfolders. NoPropagateInherit limits that inheritance to direct children of
        /// the folder. The rule is added to the folder's current ACL and written back, and the
        /// method returns true whatever happens.
        /// </summary>
        private static bool GrantAccess(string fullPath)
        {
            try
            {
                DirectoryInfo dInfo = new DirectoryInfo(fullPath);
                DirectorySecurity dSecurity = dInfo.GetAccessControl();
                var sid = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);

                dSecurity.AddAccessRule(new FileSystemAccessRule(
                    sid,
                    FileSystemRights.Modify,
                    InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit,
                    PropagationFlags.NoPropagateInherit,
                    AccessControlType.Allow));

                dInfo.SetAccessControl(dSecurity);
            }
            catch
            {

            }
            return true;
        }

        /// <summary>
        /// Writes the embedded setup bytes to the temp folder and runs them silently with /quiet.
        /// The wait happens inside Task.Run so the UI thread is not held by WaitForExit. Exit codes
        /// 0 and 3010 count as installed; any exception, including one from writing the temp file,
        /// leaves the result false.
        /// </summary>
        async Task<bool> InstallNetCoreHosting3()
        {
            bool installed = false;
            await Task.Run(() =>
            {
                try
                {
                    string appFilename;

                    byte[] data = System_Installer_Bootstrapper.Properties.Resources.dotnet_hosting_3_1_10_win;
                    appFilename = WriteInstallerToTemp(data, "dotnet_hosting_3_1_10_win.exe");
                    ProcessStartInfo psi = new ProcessStartInfo();
                    psi.FileName = appFilename;
                    psi.UseShellExecute = false;
                    psi.RedirectStandardError = true;
                    psi.RedirectStandardOutput = true;
                    psi.Arguments = "/quiet";
                    psi.WindowStyle = ProcessWindowStyle.Hidden;
                    Process proc = new Process();
                    proc.StartInfo = psi;
                    proc.Start();
                    proc.WaitForExit();
                    installed = proc.ExitCode == 0 || proc.ExitCode == 3010;
                }
                catch
                {

                }
            });
            return installed;
        }
        /// <summary>
        /// Same steps as InstallNetCoreHosting3, using the bundled 6.0 hosting setup.
        /// </summary>
        async Task<bool> InstallNetCoreHosting6()
        {
            bool installed = false;
            await Task.Run(() =>
            {
                try
                {
                    string appFilename;

                    byte[] data = System_Installer_Bootstrapper.Properties.Resources.dotnet_hosting_6_0_27_win;
                    appFilename = WriteInstallerToTemp(data, "dotnet_hosting_6_0_27_win.exe");
                    ProcessStartInfo psi = new ProcessStartInfo();
                    psi.FileName = appFilename;
                    psi.UseShellExecute = false;
                    psi.RedirectStandardError = true;
                    psi.RedirectStandardOutput = true;
                    psi.Arguments = "/quiet";
                    psi.WindowStyle = ProcessWindowStyle.Hidden;
                    Process proc = new Process();
                    proc.StartInfo = psi;
                    proc.Start();
                    proc.WaitForExit();
                    installed = proc.ExitCode == 0 || proc.ExitCode == 3010;
                }
                catch
                {

                }
            });
            return installed;
        }


        /// <summary>
        /// Same steps as InstallNetCoreHosting3, using the bundled .NET 6 x64 runtime setup.
        /// </summary>
        async Task<bool> InstallNetRuntime6()
        {
            bool installed = false;
            await Task.Run(() =>
            {
                try
                {
                    string appFilename;

                    byte[] data = System_Installer_Bootstrapper.Properties.Resources.dotnet_runtime_6_0_27_win_x64;
                    appFilename = WriteInstallerToTemp(data, "dotnet_runtime_6_0_27_win_x64.exe");
                    ProcessStartInfo psi = new ProcessStartInfo();
                    psi.FileName = appFilename;
                    psi.UseShellExecute = false;
                    psi.RedirectStandardError = true;
                    psi.RedirectStandardOutput = true;
                    psi.Arguments = "/quiet";
                    psi.WindowStyle = ProcessWindowStyle.Hidden;
                    Process proc = new Process();
                    proc.StartInfo = psi;
                    proc.Start();
                    proc.WaitForExit();
                    installed = proc.ExitCode == 0 || proc.ExitCode == 3010;
                }
                catch
                {

                }
            });
            return installed;
        }

        /// <summary>
        /// Same steps as InstallNetCoreHosting3, using the bundled ASP.NET Core 6 x64 runtime
        /// setup. RunInstallers reports this one as the .net core 6 runtime.
        /// </summary>
        async Task<bool> InstallNetCoreRuntime6()
        {
            bool installed = false;
            await Task.Run(() =>
            {
                try
                {
                    string appFilename;

                    byte[] data = System_Installer_Bootstrapper.Properties.Resources.aspnetcore_runtime_6_0_27_win_x64;
                    appFilename = WriteInstallerToTemp(data, "aspnetcore_runtime_6_0_27_win_x64.exe");
                    ProcessStartInfo psi = new ProcessStartInfo();
                    psi.FileName = appFilename;
                    psi.UseShellExecute = false;
                    psi.RedirectStandardError = true;
                    psi.RedirectStandardOutput = true;
                    psi.Arguments = "/quiet";
                    psi.WindowStyle = ProcessWindowStyle.Hidden;
                    Process proc = new Process();
                    proc.StartInfo = psi;
                    proc.Start();
                    proc.WaitForExit();
                    installed = proc.ExitCode == 0 || proc.ExitCode == 3010;
                }
                catch
                {

                }
            });
            return installed;
        }


        /// <summary>
        /// An existing file with the same name is deleted first because FileMode.CreateNew throws
        /// if the file exists. If the delete fails, the exception goes to the caller's catch, and
        /// the runtime is reported as not installed.
        /// </summary>
        private static string WriteInstallerToTemp(byte[] data, string fileName)
        {
            string path = Path.Combine(Path.GetTempPath(), fileName);
            if (File.Exists(path))
                File.Delete(path);
            using (FileStream fs = new FileStream(path, FileMode.CreateNew, FileAccess.Write, FileShare.None))
            {
                fs.Write(data, 0, data.Length);
            }
            return path;
        }

       /// <summary>
       /// Scans the installed Windows services for one named w3svc, ignoring case. If the scan
       /// throws, the result stays false, which leads RunInstallers to try enabling IIS.
       /// </summary>
       async Task<bool> CheckIIS()
        {
            bool isinstalled = false;
            try
            {
                await Task.Run(() =>
                {
                     isinstalled = ServiceController.GetServices().Any(s => s.ServiceName.Equals("w3svc", StringComparison.InvariantCultureIgnoreCase));
                });
            }
                 catch { }
            return isinstalled;
        }

        /// <summary>
        /// Enables the listed IIS and WAS features through pkgmgr in a hidden cmd.exe. Because of
        /// "start /w", cmd waits for pkgmgr, so awaiting cmd's exit covers the whole feature
        /// install. Exit code 0 gives (true, ""); any other code gives false with the code in the
        /// message.
        /// </summary>
        private async Task<Tuple<bool, string>> EnableIIS()
        {
            Tuple<bool, string> res = new Tuple<bool, string>(false, "");
            try
            {
                string command = "start /w pkgmgr /iu:" +
                    "IIS-WebServerRole;" +
                    "IIS-WebServer;" +
                    "IIS-CommonHttpFeatures;" +
                    "IIS-StaticContent;" +
                    "IIS-DefaultDocument;" +
                    "IIS-DirectoryBrowsing;" +
                    "IIS-HttpErrors;" +
                    "IIS-ApplicationDevelopment;" +
                    "IIS-ISAPIExtensions;" +
                    "IIS-ISAPIFilter;" +
                    "IIS-NetFxExtensibility45;" +
                    "IIS-ASPNET45;" +
                    "IIS-NetFxExtensibility;" +
                    "IIS-ASPNET;" +
                    "IIS-HealthAndDiagnostics;" +
                    "IIS-HttpLogging;" +
                    "IIS-RequestMonitor;" +
                    "IIS-Security;" +
                    "IIS-RequestFiltering;" +
                    "IIS-HttpCompressionStatic;" +
                    "IIS-WebServerManagementTools;" +
                    "IIS-ManagementConsole;" +
                    "WAS-WindowsActivationService;" +
                    "WAS-ProcessModel;" +
                    "WAS-NetFxEnvironment;" +
                    "WAS-ConfigurationAPI";


                ProcessStartInfo psi = new ProcessStartInfo("cmd.exe", "/c " + command);
                psi.UseShellExecute = false;
                psi.RedirectStandardError = true;
                psi.RedirectStandardOutput = true;
                psi.WindowStyle = ProcessWindowStyle.Hidden;
                Process proc = new Process();
                proc.StartInfo = psi;
                proc.Start();
                await proc.WaitForExitAsync();
                if (proc.ExitCode == 0)
                    res = new Tuple<bool, string>(true, "");
                else
                    res = new Tuple<bool, string>(false, "Failed: Error code " + proc.ExitCode.ToString());
            }
            catch(Exception e)
            {
                // When there is no inner exception, the null-conditional adds nothing, so the
                // message ends with " : ".
                res = new Tuple<bool, string>(false, e.Message + " : " + e.InnerException?.Message);
            }
            return res;
        }
    }
}
