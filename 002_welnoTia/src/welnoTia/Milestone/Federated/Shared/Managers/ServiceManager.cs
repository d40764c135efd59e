/*
 * Watches one Windows service, found by a fixed service name, and lets callers start, stop,
 * restart or send custom commands to it. Init or InitAsync first looks up the service, then reads
 * its status and starts a repeating timer. On each tick the timer retries the lookup if it failed,
 * or refreshes the cached status. A status that differs from the last one seen is logged and
 * raised through StatusChanged. Each operation catches and logs its own exceptions instead of
 * throwing. Close stops the timer and releases the controller.
 */
using welnoTia.Milestone.Federated.Shared.Interfaces;
using SolvaVex.Core.Constructs;
using SolvaVex.Core.Utilities;
using System;
using System.Reflection;
using System.ServiceProcess;
using System.Threading.Tasks;

namespace welnoTia.Milestone.Federated.Shared.Managers
{

    public class ServiceManager : IServiceManager, IInitClose
    {
        private IMasterManager master;
        private ServiceController sc;
        private TimerInstance StatusTimer_Instance;
        /// <summary>
        /// Starts at the enum default 0, which matches no ServiceControllerStatus member (Stopped
        /// is 1). The first successful GetStatus call therefore always counts as a change and fires
        /// StatusChanged.
        /// </summary>
        private ServiceControllerStatus CurrentStatus { get; set; }
        public event EventHandler<ServiceControllerStatus> StatusChanged;
        public bool ManagerIsInit { get; set; }
        /// <summary>
        /// Upper bound that StartService and StopService wait for the target state: 15000 ms, i.e.
        /// 15 seconds.
        /// </summary>
        private int ControllerTimeOutMs = 15000;

        public ServiceManager(IMasterManager _masterManager)
        {
            master = _masterManager;
        }

        /// <summary>
        /// Unlike InitAsync, this does not reset ManagerIsInit to false first, so a failed re-init
        /// leaves the earlier value. Even if the service is not found, this still returns true,
        /// because GetService and GetStatus log their own errors instead of throwing.
        /// </summary>
        public bool Init()
        {
            try
            {
                //send a log
                master.Logger.LogEvent(LogPriority.Standard, "starting..", "", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                //init the service
                GetService();

                //get the status
                GetStatus();

                //set up a timer to check service status on a regular basis
                StatusTimer_Instance = new TimerInstance(1000, true);
                // The interval is changed to 2000 ms before the timer is started, so the 1000
                // passed to the constructor does not set the polling period.
                StatusTimer_Instance.Change_Interval(2000);
                StatusTimer_Instance.TimerInstance_Has_Ticked += StatusTimer_Instance_TimerInstance_Has_Ticked;
                StatusTimer_Instance.Start_TimerInstance(0);

                ManagerIsInit = true;
                return true;
            }
            catch (Exception ex)
            {
                master.Logger.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
            return false;
        }
        /// <summary>
        /// Clears ManagerIsInit first, so the return value reflects only this attempt. The setup
        /// runs on a thread-pool thread, and exceptions thrown inside the lambda surface at the
        /// await and are logged by the catch below.
        /// </summary>
        public async Task<bool> InitAsync()
        {
            ManagerIsInit = false;
            try
            {
                //send a log
                master.Logger.LogEvent(LogPriority.Standard, "starting..", "", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);

                await Task.Run(() =>
                {
                    //init the service
                    GetService();

                    //get the status
                    GetStatus();

                    //set up a timer to check service status on a regular basis
                    StatusTimer_Instance = new TimerInstance(1000, true);
                    StatusTimer_Instance.Change_Interval(2000);
                    StatusTimer_Instance.TimerInstance_Has_Ticked += StatusTimer_Instance_TimerInstance_Has_Ticked;
                    StatusTimer_Instance.Start_TimerInstance(0);

                    ManagerIsInit = true;
                });
            }
            catch (Exception ex)
            {
                master.Logger.LogError(ex, "", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
            return ManagerIsInit;
        }
        /// <summary>
        /// Retries the lookup on every tick while sc is null, so a service installed after Init is
        /// picked up within one polling period.
        /// </summary>
        private void StatusTimer_Instance_TimerInstance_Has_Ticked(object sender, EventArgs e)
        {
            try
            {
                if (sc == null)
                {
                    GetService();
                }
                if (sc != null)
                {
                    MonitorStatus();
                }
            }
            catch (Exception ex)
            {
                master.Logger.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Refresh is needed because ServiceController caches Status; without it GetStatus would
        /// keep comparing a stale value and never see a change.
        /// </summary>
        private void MonitorStatus()
        {
            try
            {
                //refresh the cached status
                sc.Refresh();

                //get the status
                GetStatus();
            }
            catch (Exception ex)
            {
                master.Logger.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Checks the installed services for the exact name first, so a missing service is logged
        /// rather than only failing later on first use. When found, sc is replaced with a fresh
        /// controller created by name.
        /// </summary>
        private void GetService()
        {
            try
            {
                //get all services
                ServiceController[] serviceControllers = ServiceController.GetServices();
                bool foundService = false;
                foreach (ServiceController s in serviceControllers)
                {
                    //is this our service
                    if (s.ServiceName == "welnoTiaMilestoneFederationService")
                    {
                        sc = new ServiceController("welnoTiaMilestoneFederationService");
                        foundService = true;
                        break;
                    }
                }

                if (!foundService)
                {
                    master.Logger.LogError("Service 'welnoTiaMilestoneFederationService' not found in service list", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                }
            }
            catch (Exception ex)
            {
                master.Logger.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Fires StatusChanged only on a transition, e.g. Stopped to StartPending. CurrentStatus is
        /// updated before the event is raised, so handlers that call back see the new value. If sc
        /// is null, this returns the last known status unchanged.
        /// </summary>
        public ServiceControllerStatus GetStatus()
        {
            try
            {
                //has the status changed
                if (sc != null && sc.Status != CurrentStatus)
                {
                    //log the status change
                    master.Logger.LogEvent(LogPriority.Standard, "service status changed", CurrentStatus.ToString() + "=>" + sc.Status.ToString(), MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                    CurrentStatus = sc.Status;
                    StatusChanged?.Invoke(this, CurrentStatus);
                }
            }
            catch (Exception ex)
            {
                master.Logger.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
            return CurrentStatus;
        }

        public void StartService()
        {
            //start the service
            try
            {
                if (sc != null)
                {
                    //log the call
                    master.Logger.LogEvent(LogPriority.Standard, "Start service called", "", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                    // Start returns once the request is sent; WaitForStatus then blocks the caller
                    // for up to 15 seconds until the service reports Running.
                    TimeSpan timeout = TimeSpan.FromMilliseconds(ControllerTimeOutMs);
                    sc.Start();
                    sc.WaitForStatus(ServiceControllerStatus.Running, timeout);
                }
            }
            catch (Exception ex)
            {
                // Every exception raised here, not only a timeout, is logged with this message.
                master.Logger.LogError(ex, "service start timed out", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
        }
        public void StopService()
        {
            //stop the service
            try
            {
                if (sc != null)
                {
                    //log the call
                    master.Logger.LogEvent(LogPriority.Standard, "Stop service called", "", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                    TimeSpan timeout = TimeSpan.FromMilliseconds(ControllerTimeOutMs);
                    sc.Stop();
                    // Blocks for up to 15 seconds waiting for Stopped.
                    sc.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                }
            }
            catch (Exception ex)
            {
                master.Logger.LogError(ex, "service stop timed out", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
        }
        public void RestartService()
        {
            //restart the service
            try
            {
                if (sc != null)
                {
                    //log the call
                    master.Logger.LogEvent(LogPriority.Standard, "Restart service called", "", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                    // StopService catches its own exceptions, so StartService still runs even if
                    // the stop timed out.
                    StopService();
                    StartService();
                }
            }
            catch (Exception ex)
            {
                master.Logger.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
        }
        public void ExecuteOnService(Models.ServiceCustomCommands _command)
        {
            //execute the command on the service
            try
            {
                //log the command
                master.Logger.LogEvent(LogPriority.Standard, "Executing command" + _command.ToString() + " on service", "", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                // The enum's numeric value is sent as the custom command code; Windows accepts
                // custom control codes only in the range 128 to 255.
                sc.ExecuteCommand((int)_command);
            }
            catch (Exception ex)
            {
                master.Logger.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Stopping the timer comes first, so no tick can recreate sc while it is being released.
        /// </summary>
        public void Close()
        {
            try
            {
                //send a log
                master.Logger.LogEvent(LogPriority.Standard, "closing..", "", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                //stop the status timer
                if (StatusTimer_Instance != null)
                {
                    StatusTimer_Instance.Stop_TimerInstance();
                }
            }
            catch (Exception ex)
            {
                master.Logger.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
            // These steps sit outside the try so that the timer reference is cleared and the
            // controller disposed even when logging or stopping the timer throws.
            StatusTimer_Instance = null;
            sc?.Dispose();
            sc = null;
        }
    }
}
