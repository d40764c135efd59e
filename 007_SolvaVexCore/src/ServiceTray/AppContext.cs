/*
 * Runs a Windows service's tray icon. It shows the service's state through the icon and tooltip,
 * and offers a context menu to start, stop and restart the service. A background thread polls the
 * service about every six seconds. When the status changes, the thread swaps the icon and text and
 * enables or disables the first three menu items; every UI change is marshalled to the menu's
 * thread through Invoke. Menu clicks hand their work to the thread pool. The pool work launches
 * the ControlService assembly as a separate elevated process and reads its exit code. Exit closes
 * other processes with this process's name, then ends the context. Ending the context raises
 * ThreadExit, whose handler stops polling, closes the CommunicationManager and hides the icon.
 */
using SolvaVex.Core.Logger;
using SolvaVex.Core.ServiceControl;
using SolvaVex.Core.ServiceTray.Communication;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;

namespace SolvaVex.Core.ServiceTray
{
    /// <summary>
    /// The application's lifetime is tied to this context; ExitThread raises ThreadExit, and
    /// AppContext_ThreadExit does all the cleanup.
    /// </summary>
    public class AppContext : ApplicationContext
    {
        private string ServiceDisplayName = "";
        private string ServiceName = "";
        private int ControlTimeoutMS = 60000;
        /// <summary>
        /// Background thread running StatusPollingLoop; it is joined and cleared during ThreadExit.
        /// </summary>
        private Thread StatusThread = null;
        /// <summary>
        /// Set on exit and read by StatusPollingLoop after each one-second wait, so the loop ends
        /// within about a second of being set.
        /// </summary>
        private bool Stopping;
        /// <summary>
        /// True while status reads keep failing, so only the first failure in a run is logged; the
        /// next successful read clears it.
        /// </summary>
        private bool ServiceError = false;
        private bool ShowStatusMenu = true;
        private bool ShowLicenseMenu = false;
        /// <summary>
        /// Starts as ContinuePending so the first poll almost always differs and sets the icon,
        /// text and menu state. If the service really is ContinuePending on that first poll, the
        /// tray keeps the "Loading" text and starting icon.
        /// </summary>
        private ServiceControllerStatus LastStatus = ServiceControllerStatus.ContinuePending;

        public Icon StartingIcon;
        public Icon RunningIcon;
        public Icon StoppedIcon;

        /// <summary>
        /// Bound to ServiceName; GetServiceCurrentStatus calls Refresh on it before every Status
        /// read.
        /// </summary>
        private System.ServiceProcess.ServiceController MASServiceController;
        private ContextMenuStrip MainMenu;
        private NotifyIcon Tray;

        private ToolStripMenuItem mnuDisplayForm;
        private ToolStripSeparator mnuSep1;
        private ToolStripSeparator mnuSep2;
        private ToolStripSeparator mnuSep3;
        private ToolStripSeparator mnuSep4;
        private ToolStripMenuItem mnuExit;
        private ToolStripMenuItem mnuStartService;
        private ToolStripMenuItem mnuStopService;
        private ToolStripMenuItem mnuRestartService;
        private ToolStripMenuItem mnuDisplayLicense;
		/// <summary>
		/// Public and starts disabled; only MakeStatusMenuVisible enables it, and nothing here
		/// disables it again.
		/// </summary>
		public ToolStripMenuItem mnuDisplayStatus;

        /// <summary>
        /// Raised from a thread-pool thread with null EventArgs, so handlers that touch UI must
        /// marshal to their own thread.
        /// </summary>
        public event EventHandler ShowSettingsEvent;
        public event EventHandler ShowLicenseFormEvent;

        /// <summary>
        /// Created last in the constructor and closed and cleared in AppContext_ThreadExit.
        /// </summary>
        public CommunicationManager CommsManager;

        public Point Location { get; set; }

        /// <summary>
        /// Any exception is logged and swallowed. If construction fails partway, the members after
        /// the failing step (tray, polling thread, CommsManager) are left unset.
        /// </summary>
        public AppContext(string _ServiceName, string _ServiceDisplayName, string WCFServiceURI, bool ShowSettings, Icon _StartingIcon, Icon _RunningIcon, Icon _StoppedIcon, bool _ShowStatusMenu = true, bool _ShowLicenseMenu = false)
        {
            try
            {  
                // Subscribed first, so the cleanup handler is in place before the tray, thread and
                // CommsManager exist.
                ThreadExit += new EventHandler(this.AppContext_ThreadExit);

                ServiceName = _ServiceName;                
                ServiceDisplayName = _ServiceDisplayName;
                ShowLicenseMenu = _ShowLicenseMenu;
                ShowStatusMenu = _ShowStatusMenu;
                MASServiceController = new System.ServiceProcess.ServiceController(ServiceName);

                StartingIcon = _StartingIcon;
                RunningIcon = _RunningIcon;
                StoppedIcon = _StoppedIcon;

                // Labels embed the display name; for example, "Foo" gives "Start Foo", "Foo
                // Settings" and "Exit Foo Manager".
                mnuStartService = new ToolStripMenuItem("Start " + ServiceDisplayName);
                mnuStopService = new ToolStripMenuItem("Stop " + ServiceDisplayName);
                mnuRestartService = new ToolStripMenuItem("Restart " + ServiceDisplayName);
                mnuSep2 = new ToolStripSeparator();
                mnuDisplayForm = new ToolStripMenuItem(ServiceDisplayName + " Settings");
                mnuSep1 = new ToolStripSeparator();
                mnuExit = new ToolStripMenuItem("Exit " + ServiceDisplayName + " Manager");
                mnuSep3 = new ToolStripSeparator();
                mnuDisplayStatus = new ToolStripMenuItem(ServiceDisplayName + " Status Messages");
                mnuSep4 = new ToolStripSeparator();
                mnuDisplayLicense = new ToolStripMenuItem("License");

                MainMenu = new ContextMenuStrip();

                // In all four layouts Start, Stop and Restart sit at indices 0, 1 and 2.
                // GetServiceStatus relies on this when it toggles items by index, so keep these
                // three first in any new layout.
                if (!_ShowStatusMenu)
                {
                    if (_ShowLicenseMenu)
                    {
                        MainMenu.Items.AddRange(new ToolStripItem[] { mnuStartService, mnuStopService, mnuRestartService, mnuSep2,
                                                                      mnuDisplayForm, mnuSep1, mnuDisplayLicense, mnuSep4, mnuExit});
                    }
                    else
                    {
                        MainMenu.Items.AddRange(new ToolStripItem[] { mnuStartService, mnuStopService, mnuRestartService, mnuSep2,
                                                                      mnuDisplayForm, mnuSep1, mnuExit});
                    }

                }
                else
                {
                    if (_ShowLicenseMenu)
                    {
                        MainMenu.Items.AddRange(new ToolStripItem[] { mnuStartService, mnuStopService, mnuRestartService, mnuSep2,
                                                                      mnuDisplayForm, mnuSep1, mnuDisplayStatus, mnuSep3, mnuDisplayLicense, mnuSep4, mnuExit});
                    }
                    else
                    {
                        MainMenu.Items.AddRange(new ToolStripItem[] { mnuStartService, mnuStopService, mnuRestartService, mnuSep2,
                                                                      mnuDisplayForm, mnuSep3, mnuDisplayStatus,  mnuSep1, mnuExit});

                    }

                }


                // The settings item is hidden rather than removed, so item indices stay the same.
                if (!ShowSettings)
                {
                    mnuDisplayForm.Visible = false;
                }

                Tray = new NotifyIcon();                
                // The starting icon and "Loading" text remain until the first poll reports a
                // status change.
                Tray.Icon = StartingIcon;
                Tray.ContextMenuStrip = MainMenu;                
                Tray.Text = ServiceDisplayName + " Loading";

                mnuDisplayForm.Click += new EventHandler(this.mnuDisplayForm_Click);
                mnuExit.Click += new EventHandler(this.mnuExit_Click);

                mnuStartService.Click += new EventHandler(this.mnuStartService_Click);
                mnuStopService.Click += new EventHandler(this.mnuStopService_Click);
                mnuRestartService.Click += new EventHandler(this.mnuReStartService_Click);

                mnuDisplayLicense.Click += new EventHandler(this.MnuDisplayLicense_Click);
				mnuDisplayStatus.Click += new EventHandler(this.MnuDisplayStatus_Click);
				// Disabled until MakeStatusMenuVisible is called.
				mnuDisplayStatus.Enabled = false;
				

				Tray.Visible = true;

                // Screen position of the menu's origin; computed after the menu is built, since
                // PointToScreen needs a handle. The handle is created here, before the threads
                // below, so their InvokeRequired calls marshal to this thread.
                this.Location = MainMenu.PointToScreen(new Point(0, 0));

                // The thread is a background thread, so it never keeps the process alive. It
                // starts before CommsManager exists and reads only service state.
                StatusThread = new Thread(new ParameterizedThreadStart(StatusPollingLoop));
                StatusThread.IsBackground = true;
                StatusThread.Start();

                // Receives this context, so it can call public members such as
                // MakeStatusMenuVisible and UpdateTrayIconText.
                CommsManager = new CommunicationManager(this, WCFServiceURI);
                 
                
            }
            catch (Exception ex)
            {
                Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }

        }

        /// <summary>
        /// Runs on the UI thread. Each click creates a new status form, so several can be open at
        /// once; each subscribes to CommsManager when it loads.
        /// </summary>
        private void MnuDisplayStatus_Click(object sender, EventArgs e)
        {
            FStatus FStatusForm = new FStatus(CommsManager);
            FStatusForm.Show();
        }

        /// <summary>
        /// Safe to call from any thread. Off the UI thread it re-enters itself through a blocking
        /// Invoke; it only ever enables the item.
        /// </summary>
        public void MakeStatusMenuVisible()
        {
            try
            {
                if (MainMenu.InvokeRequired)
                {
                    MainMenu.Invoke(new Action(MakeStatusMenuVisible));
                }
                else
                {
                    if(!mnuDisplayStatus.Enabled)
                    {
                        mnuDisplayStatus.Enabled = true;
                    }
                }
            }

            catch (Exception ex)
            {
                SolvaVex.Core.Logger.Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
        }

        /// <summary>
        /// Queued to the pool so the UI thread is not blocked while the elevated helper runs and
        /// the status is polled.
        /// </summary>
        private void mnuReStartService_Click(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(this.RestartService));
        }

        private void mnuStartService_Click(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(this.StartService));
        }

        /// <summary>
        /// Acts only when the service is Stopped; any other status makes this a no-op. After
        /// launching the helper it polls once a second until Running or until the counter reaches
        /// 30. The counter is incremented before each check, so at most 29 one-second waits occur,
        /// about 29 seconds in all.
        /// </summary>
        public void StartService(object state)
        {            
            try
            {
                int timeout = 0;

                if (GetServiceCurrentStatus() == System.ServiceProcess.ServiceControllerStatus.Stopped)
                {
                    // The tooltip update is queued rather than called directly, so this thread
                    // does not wait on the UI-thread Invoke before launching the helper.
                    ThreadPool.QueueUserWorkItem(new WaitCallback(this.UpdateTrayTextThread), ServiceDisplayName + ": Starting . . .");

                    Control_Service(true);                    

                    while(true)
                    {
                        timeout++;
                        if((timeout >= 30) || (GetServiceCurrentStatus() == System.ServiceProcess.ServiceControllerStatus.Running))
                        {
                            break;
                        }
                        // The event is never signalled, so WaitOne(1000) simply pauses for one
                        // second.
                        new ManualResetEvent(false).WaitOne(1000);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);                
            }
        }

        /// <summary>
        /// Mirrors StartService: acts only when the service is Running, then waits up to 29
        /// one-second polls for Stopped.
        /// </summary>
        public void Stopservice(object state)
        {
            try
            {
                int timeout = 0;

                if (GetServiceCurrentStatus() == System.ServiceProcess.ServiceControllerStatus.Running)
                {
                    ThreadPool.QueueUserWorkItem(new WaitCallback(this.UpdateTrayTextThread), ServiceDisplayName + ": Stopping . . .");

                    Control_Service(false);                    

                    while (true)
                    {
                        timeout++;
                        if ((timeout >= 30) || (GetServiceCurrentStatus() == System.ServiceProcess.ServiceControllerStatus.Stopped))
                        {
                            break;
                        }
                        new ManualResetEvent(false).WaitOne(1000);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
        }

        private void UpdateTrayTextThread(object Messagestr)
        {
            UpdateTrayIconText(Messagestr.ToString());
        }

        /// <summary>
        /// Runs the ControlService assembly as an elevated process and blocks until it exits, so
        /// call it only from a pool thread. Exit code 1 returns true. Codes 0 and 2 set an error or
        /// timeout tooltip and return false. Any other code, or an exception such as a declined
        /// elevation prompt from Process.Start, also returns false.
        /// </summary>
        private bool Control_Service(bool StartService)
        {
            
            try
            {                
                string act = "";
                if (StartService)
                {
                    act = "Start ";
                }
                else
                {
                    act = "Stop ";
                }

                // Passed as "name timeout flag"; for service "Foo" and a start this is "Foo 60000
                // True", since bool.ToString gives True or False.
                string arg = ServiceName + " " + ControlTimeoutMS.ToString() + " " + StartService.ToString();

                ProcessStartInfo processStartInfo;

                processStartInfo = new ProcessStartInfo();
                // The runas verb asks the shell to elevate the process; it only takes effect
                // because UseShellExecute is true.
                processStartInfo.Verb = "runas";
                processStartInfo.FileName = typeof(SolvaVex.Core.ServiceControl.ControlService).Assembly.Location;              
                processStartInfo.UseShellExecute = true;
                processStartInfo.CreateNoWindow = true;
                processStartInfo.Arguments = arg;
                processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                Process process = Process.Start(processStartInfo);

                // No timeout here: the calling thread waits for as long as the helper runs.
                process.WaitForExit();
                int Result = process.ExitCode;

                if (Result == 1)
                {
                    return true;
                }
                else if (Result == 0)
                {
                    UpdateTrayIconText("Error: Could not " + act + " " + ServiceDisplayName);
                }
                else if (Result == 2)
                {
                    UpdateTrayIconText("Timeout: Could not " + act + " " + ServiceDisplayName);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
                
            }

            return false;
        }

        /// <summary>
        /// Stops the service if Running, then reads the status again and starts it only if that
        /// read returns Stopped. There is no polling loop between the two steps. If the stop leaves
        /// the service in StopPending, the start is skipped.
        /// </summary>
        public void RestartService(object state)
        {
            
            try
            {
                if (GetServiceCurrentStatus() == System.ServiceProcess.ServiceControllerStatus.Running)
                {
                    UpdateTrayIconText(ServiceDisplayName + ": Stopping . . .");
                    Control_Service(false);                 
                }

                if (GetServiceCurrentStatus() == System.ServiceProcess.ServiceControllerStatus.Stopped)
                {
                    UpdateTrayIconText(ServiceDisplayName + ": Starting . . .");
                    Control_Service(true);                   
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
        }

        private void mnuStopService_Click(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(this.Stopservice));
        }

        /// <summary>
        /// Callable from any thread; off the UI thread it blocks until the UI thread has applied
        /// the text.
        /// </summary>
        public void UpdateTrayIconText(string Message)
        {
            if (MainMenu.InvokeRequired)
            {
                MainMenu.Invoke(new Action<string>(UpdateTrayIconText), Message);
            }
            else
            {
                // NotifyIcon.Text rejects strings of 64 or more characters, so longer text is cut;
                // for example, a 70-character message keeps its first 63 characters.
                if(Message.Length >= 64)
                {
                    Message = Message.Substring(0, 63);
                }
                Tray.Text = Message;
            }
        }

        /// <summary>
        /// Marshals to the UI thread like UpdateTrayIconText and swaps the icon there.
        /// </summary>
        public void UpdateTrayIconIcon(Icon NewIcon)
        {
            if (MainMenu.InvokeRequired)
            {
                MainMenu.Invoke(new Action<Icon>(UpdateTrayIconIcon), NewIcon);
            }
            else
            {
                Tray.Icon = NewIcon;
            }
        }

        /// <summary>
        /// ItemIndex is a position in MainMenu.Items; the callers use only 0 to 2, the service
        /// control items.
        /// </summary>
        private void Enable_MenuItems(int ItemIndex)
        {
            if (MainMenu.InvokeRequired)
            {
                MainMenu.Invoke(new Action<int>(Enable_MenuItems), ItemIndex);
            }
            else
            {
                MainMenu.Items[ItemIndex].Enabled = true;
            }
        }

        private void Disable_MenuItems(int ItemIndex)
        {
            if (MainMenu.InvokeRequired)
            {
                MainMenu.Invoke(new Action<int>(Disable_MenuItems), ItemIndex);
            }
            else
            {
                MainMenu.Items[ItemIndex].Enabled = false;
            }
        }

        /// <summary>
        /// Order matters here. Stopping is set first so the polling loop exits at its next
        /// one-second check. The communication channel closes before the poller is joined. The icon
        /// is hidden so it does not linger in the notification area. Removing "new" delegates works
        /// because delegate equality compares target and method.
        /// </summary>
        private void AppContext_ThreadExit(object sender, EventArgs e)
        {
            try
            {
                Stopping = true;

                if (CommsManager != null)
                {
                    CommsManager.Close();
                    CommsManager = null;
                }

                if (StatusThread != null)
                {
                    // The join is capped at 20 seconds, since a status read in progress may take
                    // longer than the loop's one-second stop check.
                    StatusThread.Join(20000);
                    StatusThread = null;
                }

                Tray.Visible = false;                

                mnuDisplayForm.Click -= new EventHandler(this.mnuDisplayForm_Click);
                mnuExit.Click -= new EventHandler(this.mnuExit_Click);

                mnuStartService.Click -= new EventHandler(this.mnuStartService_Click);
                mnuStopService.Click -= new EventHandler(this.mnuStopService_Click);
                mnuRestartService.Click -= new EventHandler(this.mnuReStartService_Click);

                ThreadExit -= new EventHandler(this.AppContext_ThreadExit);

            }
            catch (Exception ex)
            {
                Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);            
            }
        }

        /// <summary>
        /// Queued so the settings handler runs off the UI thread.
        /// </summary>
        private void mnuDisplayForm_Click(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(this.ShowSettings));            
        }

        /// <summary>
        /// A no-op when nothing is subscribed; exceptions from the handlers are logged here and not
        /// rethrown.
        /// </summary>
        public void ShowSettings(object state)
        {
            try
            {
                if (ShowSettingsEvent != null)
                {
                    ShowSettingsEvent(this, null);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
        }

        private void MnuDisplayLicense_Click(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(this.ShowLicense));
        }

        /// <summary>
        /// Same pattern as ShowSettings, for ShowLicenseFormEvent.
        /// </summary>
        public void ShowLicense(object state)
        {
            try
            {
                if (ShowLicenseFormEvent != null)
                {
                    ShowLicenseFormEvent(this, null);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
        }

        /// <summary>
        /// Stopping is set before shutdown starts, so the poller begins winding down at once.
        /// </summary>
        private void mnuExit_Click(object sender, EventArgs e)
        {
            Stopping = true;
            CloseSystem();
        }

        /// <summary>
        /// Public entry point for shutting the tray down; failures are logged.
        /// </summary>
        public void CloseSystem()
        {
            try
            {
                ExitApplication();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
        }

        private void Tray_DoubleClick(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(this.ShowSettings));            
        }

        /// <summary>
        /// Every other process with this process's name gets up to 10 seconds to exit and is then
        /// killed. ExitThread then raises ThreadExit, which runs the cleanup before
        /// Application.Exit.
        /// </summary>
        private void ExitApplication()
        {
            try
            {
                Process thisProc = Process.GetCurrentProcess();

                foreach (Process process in Process.GetProcessesByName(thisProc.ProcessName))
                {
                    if (process.Id != thisProc.Id)
                    {
                        CloseProcess(process);
                    }
                }

                // Mono's Application.Exit does not end the context, so ThreadExit would not run there.
                ExitThread();
                // Ends the message loops after the context cleanup has already run.
                Application.Exit();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
        }

        /// <summary>
        /// Waits up to 10 seconds for the process to exit on its own, then kills it only if
        /// forceClose is true. A process that exits after 3 seconds returns after 3 seconds without
        /// being killed.
        /// </summary>
        private void CloseProcess(Process instance, bool forceClose = true)
        {
            instance.WaitForExit(10000);
            if (!instance.HasExited & forceClose)
            {
                instance.Kill();
            }
        }

        /// <summary>
        /// Each cycle polls once, then waits six one-second slices and checks Stopping after each.
        /// The period is therefore about six seconds plus the poll time, and a stop is noticed
        /// within about a second. Poll exceptions are logged and the loop keeps running.
        /// </summary>
        private void StatusPollingLoop(object state)
        {
            while (Stopping == false)
            {
                try
                {
                    GetServiceStatus();
                }
                catch (Exception ex)
                {
                    Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
                }
                for (int i = 0; i < 6; i++)
                {
                    new ManualResetEvent(false).WaitOne(1000);
                    if (Stopping) break;
                }
            }
        }

        /// <summary>
        /// Any failure is reported as Stopped. Example: if the service does not exist, the first
        /// poll sets "Foo: Not Found", returns Stopped, and GetServiceStatus then overwrites the
        /// text with "Foo: Stopped" and enables Start. On later polls the status is unchanged, so
        /// the tooltip stays "Foo: Not Found".
        /// </summary>
        public System.ServiceProcess.ServiceControllerStatus GetServiceCurrentStatus()
        {
           
            try
            {
                try
                {
                    // Refresh discards cached state so Status reflects the service now; it throws
                    // InvalidOperationException when the service cannot be found.
                    MASServiceController.Refresh();
                }
                catch (System.InvalidOperationException ioe)
                {
                    UpdateTrayIconText(ServiceDisplayName + ": Not Found");
                    if (!ServiceError)
                    {
                        ServiceError = true;
                        Log.LogError(ioe, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
                    }                    
                    return System.ServiceProcess.ServiceControllerStatus.Stopped;
                }

                System.ServiceProcess.ServiceControllerStatus Status = MASServiceController.Status;
                ServiceError = false;
                return Status;
            }
            catch (Exception ex)
            {
                UpdateTrayIconText(ServiceDisplayName + ": Not Found");
                if (!ServiceError)
                {
                    ServiceError = true;
                    Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
                }
                return System.ServiceProcess.ServiceControllerStatus.Stopped;
            }
        }

        /// <summary>
        /// Updates the tray only when the status differs from LastStatus, so repeated polls of a
        /// steady service do nothing. The text uses the enum name, for example "Foo: StopPending".
        /// Stopped enables Start only; Running enables Stop and Restart. Every other status,
        /// including pending and paused states, disables all three.
        /// </summary>
        private void GetServiceStatus()
        {

            try
            {
                System.ServiceProcess.ServiceControllerStatus Status = GetServiceCurrentStatus();

                if (LastStatus != Status)
                {
                    LastStatus = Status;
                    UpdateTrayIconText(ServiceDisplayName + ": " + Status.ToString());
                    switch (Status)
                    {
                        case ServiceControllerStatus.Stopped:
                            UpdateTrayIconIcon(StoppedIcon);
                            Enable_MenuItems(0);
                            Disable_MenuItems(1);
                            Disable_MenuItems(2);
                            break;
                        case ServiceControllerStatus.Running:
                            UpdateTrayIconIcon(RunningIcon);
                            Disable_MenuItems(0);
                            Enable_MenuItems(1);
                            Enable_MenuItems(2);
                            break;
                        default:
                            UpdateTrayIconIcon(StartingIcon);
                            Disable_MenuItems(0);
                            Disable_MenuItems(1);
                            Disable_MenuItems(2);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }

        }
    }
}
