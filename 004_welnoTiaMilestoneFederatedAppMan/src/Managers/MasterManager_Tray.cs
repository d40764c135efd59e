/*
 * Runs a Windows Forms tray application that creates the data, service, Milestone and hub-client
 * managers and shows the watched service's status through the tray icon and its context menu. The
 * constructor makes the log and settings folders and a logger, then starts InitAsync without
 * awaiting it. InitAsync first closes any earlier managers, then builds the menu and icon and
 * creates the managers, passing them this instance. It initializes the data, service and Milestone
 * managers in that order, and a failure skips the steps after it. On success, service status
 * changes update the icon; menu clicks drive the service, and Exit closes everything and ends the
 * message loop.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using welnoTia.Milestone.Federated.Shared.Helpers;
using welnoTia.Milestone.Federated.Shared.Interfaces;
using welnoTia.Milestone.Federated.Shared.Managers;
using welnoTia.Milestone.Federated.Shared.Models;
using SolvaVex.Core.Constructs;
using welnoTia.Milestone.Federated.App.Forms;
using welnoTia.Milestone.Federated.App.Properties;

namespace welnoTia.Milestone.Federated.App.Managers
{
  /// <summary>
  /// As an ApplicationContext, this object keeps the tray's message loop alive until ExitThread is
  /// called.
  /// </summary>
  public class MasterManager_Tray : ApplicationContext, IMasterManager, IInitClose
  {
    /// <summary>
    /// Set true only after all three manager inits succeed, and InitAsync returns this value.
    /// </summary>
    public bool SystemIsRunning { get; set; } = false;
    public ILogManager Logger { get; set; }
    public IServiceManager ServiceManager { get; set; }
    public IMilestoneManager MilestoneManager { get; set; }
    public IDataManager DataManager { get; set; }
    public IHubClientManager HubClientManager { get; set; }

    /// <summary>
    /// SetTrayIconAndText reaches items by index, so the order in GetContextMenu matters: 0 is
    /// Start, 1 Stop, 2 Restart.
    /// </summary>
    private ContextMenuStrip mnu;
    private NotifyIcon trayIcon;

    public MasterManager_Tray()
    {
      StaticHelpers.Check_Create_Directory_Allow_Public_Access(Defaults.LogFolder);
      StaticHelpers.Check_Create_Directory_Allow_Public_Access(Defaults.SettingsFolder);

      Logger = new LogManager(Defaults.TrayLogName);
      Logger.LogEvent(LogPriority.Info, "system starting..", "", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);

      // The returned task is dropped, and the constructor continues once InitAsync reaches its
      // first await. InitAsync catches its own exceptions and only logs them.
      InitAsync();
    }

    public async Task<bool> InitAsync()
    {
      try
      {
        SystemIsRunning = false;
        // On the first call every manager is still null, so the null-conditional calls in Close do
        // nothing; on a repeat call the old managers are closed and cleared before new ones are
        // built.
        Close();

        mnu = GetContextMenu();
        trayIcon = new NotifyIcon();
        trayIcon.Icon = Resources.icon_welnotia;
        trayIcon.Visible = true;
        trayIcon.Text = Defaults.TrayServiceDisplayName;
        trayIcon.ContextMenuStrip = mnu;

        HubClientManager = new HubClientManager(this);
        DataManager = new DataManager(this);
        ServiceManager = new ServiceManager(this);
        MilestoneManager = new MilestoneManager(this);

        // A false value here skips the remaining init steps. For example, if DataManager fails,
        // ServiceManager and MilestoneManager are never initialized and SystemIsRunning stays
        // false.
        bool CanContinue = false;

        if (await DataManager.InitAsync())
        {
          CanContinue = true;
        }
        else
        {
          Logger.LogError("Could not initialize SQlite", "", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
        }

        if (CanContinue)
        {
          if (await ServiceManager.InitAsync())
          {
            CanContinue = true;
          }
          else
          {
            Logger.LogError("Could not initialize ServiceManager", "", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, true);
          }
        }

        if (CanContinue)
        {
          if (await MilestoneManager.InitAsync())
          {
            CanContinue = true;
          }
          else
          {
            Logger.LogError("Could not initialize MilestoneManager", "", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, true);
          }
        }

        if (CanContinue)
        {
          SystemIsRunning = true;
          // The handler is subscribed only after a full start. The current status is read at once
          // so the icon is right before any change event arrives.
          ServiceManager.StatusChanged += ServiceManager_StatusChanged;
          System.ServiceProcess.ServiceControllerStatus status = ServiceManager.GetStatus();
          SetTrayIconAndText(status);
        }
      }
      catch (Exception ex)
      {
        Logger.LogError(ex, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
      }
      // Returns false if any step failed or threw.
      return SystemIsRunning;
    }

    /// <summary>
    /// If one manager's Close throws, the calls after it are skipped, but all four references are
    /// still cleared below, so the next InitAsync starts fresh.
    /// </summary>
    public void Close()
    {
      try
      {
        Logger?.LogEvent(LogPriority.Info, "AppManager closing..", "", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
        DataManager?.Close();
        ServiceManager?.Close();
        MilestoneManager?.Close();
        HubClientManager?.Close();
      }
      catch (Exception ex)
      {
        Logger.LogError(ex, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
      }
      DataManager = null;
      ServiceManager = null;
      MilestoneManager = null;
      HubClientManager = null;
    }

    /// <summary>
    /// The event can be raised off the UI thread, and SetTrayIconAndText marshals it back.
    /// </summary>
    private void ServiceManager_StatusChanged(object sender, System.ServiceProcess.ServiceControllerStatus e)
    {
      try
      {
        SetTrayIconAndText(e);
      }
      catch (Exception ex)
      {
        Logger.LogError(ex, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
      }
    }

    /// <summary>
    /// Examples: Running disables Start and leaves Stop and Restart enabled. Stopped leaves only
    /// Start enabled. Any other status, such as StartPending, keeps all three enabled and shows the
    /// starting icon.
    /// </summary>
    private void SetTrayIconAndText(System.ServiceProcess.ServiceControllerStatus _status)
    {
      try
      {
        //This method can get called when mnu is not on the main window thread so we need to invoke it
        if (mnu.InvokeRequired)
        {
          mnu.Invoke(new Action(() =>
          {
            SetTrayIconAndText(_status);
          }));
          return;
        }

        // Replaces the display name set in InitAsync with the current status text, for example
        // "Service : Running".
        trayIcon.Text = "Service : " + _status.ToString();
        // All three items are re-enabled first, so a status change never leaves an item disabled
        // from the previous state.
        mnu.Items[0].Enabled = true;
        mnu.Items[1].Enabled = true;
        mnu.Items[2].Enabled = true;

        if (_status == System.ServiceProcess.ServiceControllerStatus.Running)
        {
          trayIcon.Icon = Resources.iserver_running;
          mnu.Items[0].Enabled = false;
        }
        else if (_status == System.ServiceProcess.ServiceControllerStatus.Stopped)
        {
          trayIcon.Icon = Resources.iserver_stopped;
          mnu.Items[1].Enabled = false;
          mnu.Items[2].Enabled = false;
        }
        else
        {
          trayIcon.Icon = Resources.iserver_starting;
        }
      }
      catch (Exception ex)
      {
        Logger.LogError(ex, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
      }
    }

    /// <summary>
    /// Builds a new menu on each call; InitAsync stores it in the mnu field and attaches it to the
    /// tray icon.
    /// </summary>
    private ContextMenuStrip GetContextMenu()
    {
      ContextMenuStrip mnu = new ContextMenuStrip();

      ToolStripMenuItem mnuitmStart = new ToolStripMenuItem();
      mnuitmStart.Name = "Start";
      mnuitmStart.Text = "Start";
      mnuitmStart.Click += mnuitmStart_Click;

      ToolStripMenuItem mnuitmStop = new ToolStripMenuItem();
      mnuitmStop.Name = "Stop";
      mnuitmStop.Text = "Stop";
      mnuitmStop.Click += mnuitmStop_Click;

      ToolStripMenuItem mnuitmRestart = new ToolStripMenuItem();
      mnuitmRestart.Name = "Restart";
      mnuitmRestart.Text = "Restart";
      mnuitmRestart.Click += mnuitmRestart_Click;

      ToolStripSeparator mnuSep1 = new ToolStripSeparator();

      ToolStripMenuItem mnuitmSettings = new ToolStripMenuItem();
      mnuitmSettings.Name = "Settings";
      mnuitmSettings.Text = "Settings";
      mnuitmSettings.Click += mnuitmSettings_Click;

      ToolStripSeparator mnuSep2 = new ToolStripSeparator();

      ToolStripMenuItem mnuitmExit = new ToolStripMenuItem();
      mnuitmExit.Name = "Exit";
      mnuitmExit.Text = "Exit";
      mnuitmExit.Click += mnuitmExit_Click;

      mnu.Items.Add(mnuitmStart);
      mnu.Items.Add(mnuitmStop);
      mnu.Items.Add(mnuitmRestart);
      mnu.Items.Add(mnuSep1);
      mnu.Items.Add(mnuitmSettings);
      mnu.Items.Add(mnuSep2);
      mnu.Items.Add(mnuitmExit);

      return mnu;
    }

    private void mnuitmStart_Click(object sender, EventArgs e)
    {
      // These handlers call straight into ServiceManager. The resulting status change comes back
      // through StatusChanged to update the menu.
      ServiceManager.StartService();
    }

    private void mnuitmStop_Click(object sender, EventArgs e)
    {
      ServiceManager.StopService();
    }

    private void mnuitmRestart_Click(object sender, EventArgs e)
    {
      ServiceManager.RestartService();
    }

    private void mnuitmSettings_Click(object sender, EventArgs e)
    {
      F_Settings f = new F_Settings(this);
      f.Shown += F_settings_Shown;
      // ShowDialog blocks here until the settings form closes, so the check below runs only
      // afterwards.
      f.ShowDialog();
      // Under Mono, Exit clicked while this window is open ends only the window's own loop: end the tray's loop too.
      if (!trayIcon.Visible)
      {
        ExitThread();
      }
    }

    private void F_settings_Shown(object sender, EventArgs e)
    {
    }

    private void mnuitmExit_Click(object sender, EventArgs e)
    {
      try
      {
        Logger.LogEvent(LogPriority.Info, "AppManager closing..", "", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
        if (ServiceManager != null)
        {
          // Unsubscribing must come before Close, because Close sets ServiceManager to null.
          ServiceManager.StatusChanged -= ServiceManager_StatusChanged;
        }
        Close();
      }
      catch (Exception ex)
      {
        Logger.LogError(ex, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
      }
      // Hiding the icon is also the flag mnuitmSettings_Click checks after its dialog returns.
      // ExitThread ends this context's loop, and Application.Exit ends any other running message
      // loops.
      trayIcon.Visible = false;
      ExitThread();
      Application.Exit();
    }

  }
}
