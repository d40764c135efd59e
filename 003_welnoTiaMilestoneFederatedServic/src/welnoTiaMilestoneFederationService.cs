/*
 * Windows service wrapper around MasterManager_Service. OnStart reports start-pending, launches
 * the master without waiting for it, then reports running. OnStop closes the master between the
 * stop-pending and stopped reports. A custom command restarts the master. StartService and
 * StopService let console mode drive the same paths without the control manager.
 */
using welnoTia.Milestone.Federated.Service.Managers;
using welnoTia.Milestone.Federated.Shared.Models;
using SolvaVex.Core.Logger;
using System;
using System.Runtime.InteropServices;
using System.ServiceProcess;

namespace welnoTia.Milestone.Federated.Service
{
    public class welnoTiaMilestoneFederationService : ServiceBase
    {
        private System.ComponentModel.IContainer components = null;

        public welnoTiaMilestoneFederationService()
        {
            InitializeComponent();
        }

        public void StartService()
        {
            // OnStart never reads its arguments, so null is passed.
            OnStart(null);
        }
        public void StopService()
        {
            OnStop();
        }

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool SetServiceStatus(IntPtr handle, ref ServiceStatus serviceStatus);
        protected override void OnStart(string[] args)
        {
            // Update the service state to Start Pending.
            var serviceStatus = new ServiceStatus
            {
                dwCurrentState = ServiceState.SERVICE_START_PENDING,
                dwWaitHint = 100000
            };
            // The wait hint is in milliseconds, so the control manager is told to expect up to 100
            // seconds before the next update.
            SetServiceStatus(ServiceHandle, ref serviceStatus);

            //Start master
            StartMaster();

            // Update the service state to Running.
            serviceStatus.dwCurrentState = ServiceState.SERVICE_RUNNING;
            SetServiceStatus(ServiceHandle, ref serviceStatus);
        }


        /// <summary>
        /// Holds the current master. StartMaster replaces it and CloseMaster clears it.
        /// </summary>
        MasterManager_Service master = null;
        /// <summary>
        /// async void returns to the caller at the first await, so OnStart reports SERVICE_RUNNING
        /// before InitAsync has finished. Nothing awaits this method, so an exception is logged
        /// here rather than rethrown, where it would end the service process.
        /// </summary>
        private async void StartMaster()
        {
            try
            {
                // An existing master is closed before a new one is built, so two masters never
                // hold managers at the same time.
                if (master != null) CloseMaster();

                master = new MasterManager_Service();
                await master.InitAsync();
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "welnoTiaMilestoneFederationService", "StartMaster");
            }
        }


        /// <summary>
        /// Exceptions from Close are swallowed. If Close throws, master is not set to null, because
        /// that assignment is inside the try.
        /// </summary>
        private void CloseMaster()
        {

            try
            {
                if (master != null) master.Close();
                master = null;
            }
            catch (Exception)
            {

            }

        }



        /// <summary>
        /// CloseMaster runs synchronously, so the stopped state is reported only after the managers
        /// have closed.
        /// </summary>
        protected override void OnStop()
        {
            var serviceStatus = new ServiceStatus
            {
                dwCurrentState = ServiceState.SERVICE_STOP_PENDING,
                dwWaitHint = 100000
            };
            SetServiceStatus(ServiceHandle, ref serviceStatus);

            CloseMaster();

            serviceStatus.dwCurrentState = ServiceState.SERVICE_STOPPED;
            SetServiceStatus(ServiceHandle, ref serviceStatus);
        }

        protected override void OnCustomCommand(int command)
        {
            // Any other command value is ignored. StartMaster would also close an existing master,
            // so the explicit CloseMaster just makes the order visible.
            if (command == (int)ServiceCustomCommands.RestartMaster)
            {
                CloseMaster();


                StartMaster();
            }

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// CanShutdown asks the control manager to notify the service at system shutdown. The name
        /// must match the installer's ServiceName.
        /// </summary>
        private void InitializeComponent()
        {
            this.CanShutdown = true;
            this.ServiceName = "welnoTiaMilestoneFederationService";
        }


    }
}
