/*
 * Creates the service's managers (hub client, data, service, Milestone) and brings them up in a
 * fixed order, passing itself to each one. The constructor prepares the log and settings folders
 * and the logger, which InitAsync and Close then use without a null check. InitAsync first calls
 * Close to drop any earlier managers, then creates fresh instances and initializes the database,
 * then the hub, then Milestone. Its result, also kept in SystemIsRunning, is true only when all
 * three stages succeed. Close shuts the hub, Milestone and data managers and clears those
 * references.
 */
using welnoTia.Milestone.Federated.Shared.Helpers;
using welnoTia.Milestone.Federated.Shared.Interfaces;
using welnoTia.Milestone.Federated.Shared.Managers;
using welnoTia.Milestone.Federated.Shared.Models;
using SolvaVex.Core.Constructs;
using SolvaVex.Core.Logger;
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace welnoTia.Milestone.Federated.Service.Managers
{
    public class MasterManager_Service : IMasterManager, IInitClose
    {
        /// <summary>
        /// Passed as the source name in every log call of this class.
        /// </summary>
        static string ClassName = "MasterManager_Service";
        public bool SystemIsRunning { get; set; }
        public ILogManager Logger { get; set; }
        public IDataManager DataManager { get; set; }
        public IMilestoneManager MilestoneManager { get; set; }
        public IHubClientManager HubClientManager { get; set; }
        public IServiceManager ServiceManager { get; set; }
        public MasterManager_Service()
        {
            try
            {
              // An exception from either folder call is thrown before Logger is assigned, so it
              // also reaches the caller through the rethrow below.
              StaticHelpers.Check_Create_Directory_Allow_Public_Access(Defaults.LogFolder);
              StaticHelpers.Check_Create_Directory_Allow_Public_Access(Defaults.SettingsFolder);

              Logger = new LogManager(Defaults.ServiceLogName);
              Logger.LogEvent(LogPriority.DEV, "system starting..", "", ClassName, MethodBase.GetCurrentMethod().Name);


            }
            catch (Exception ex)
            {
                SystemIsRunning = false;
                // If the LogManager constructor itself threw, there is no log to write to: the
                // original error goes to the caller.
                if (Logger == null) throw;
                Logger.LogError(ex, ClassName, MethodBase.GetCurrentMethod().Name);
            }
        }


        /// <summary>
        /// Returns SystemIsRunning. For example, if the database succeeds but InitHubClientAsync
        /// fails, HasErrors becomes true and Milestone still runs, but the result is false.
        /// </summary>
        public async Task<bool> InitAsync()
        {
            string MethodName = "InitAsync";
            try
            {
                SystemIsRunning = false;
                // A repeated call closes the previous managers first. On the first call the
                // manager properties are null, and Close skips them through its null-conditional
                // calls.
                Close();


                //1: Initialize managers
                HubClientManager = new HubClientManager(this);
                // Each manager receives this master object. They are all created before any
                // InitAsync runs.
                DataManager = new DataManager(this);
                ServiceManager = new ServiceManager(this);
                MilestoneManager = new MilestoneManager(this);

                // The later stages run only when the database succeeded; a hub failure still lets
                // the Milestone stage run (the hub client's timer keeps trying to connect), but any
                // failure is kept in HasErrors, so the system is not reported as running.
                bool CanContinue = false;
                bool HasErrors = false;

                //2: Init each manager, Start with messages, hub, etc...

                //2.1: Init Database
                if (await DataManager.InitAsync())
                {
                    CanContinue = true;
                    Logger.LogEvent(LogPriority.DEV, "Datamanager started..", "", ClassName, MethodName);
                }
                else
                {
                    // A database failure leaves CanContinue false, so the hub and Milestone stages
                    // are skipped and the method returns false.
                    Logger.LogError("Could not initialize SQlite", "", ClassName, MethodName);
                }

                //2.2: Init Hub
                if (CanContinue)
                {
                    // InitHubClientAsync is attempted only after HubClientManager.InitAsync
                    // succeeds.
                    if (await HubClientManager.InitAsync())
                    {
                        //2.2.1 Init Hub client
                        if (await HubClientManager.InitHubClientAsync())
                        {
                            CanContinue = true;
                            Logger.LogEvent(LogPriority.DEV, "Hub client started..", "", ClassName, MethodName);
                        }
                        else
                        {
                            HasErrors = true;
                            Logger.LogError("Could not initialize Hub client", "", ClassName, MethodName, notifyHub: true);
                        }
                    }
                    else
                    {
                        HasErrors = true;
                        Logger.LogError("Could not initialize HubManager", "", ClassName, MethodName, notifyHub: true);
                    }
                }
                //2.3: Init MilestoneManager
                if (CanContinue)
                {
                    //Milestone will register the services
                    if (await MilestoneManager.InitAsync())
                    {
                        CanContinue = true;
                        Logger.LogEvent(LogPriority.DEV, "MilestoneManager started..", "", ClassName, MethodName);
                    }
                    else
                    {
                        HasErrors = true;
                        Logger.LogError("Could not initialize MilestoneManager", "", ClassName, MethodName, notifyHub: true);
                    }
                }


                // CanContinue is false only when the database failed. HasErrors covers hub or
                // Milestone failures.
                if (CanContinue && !HasErrors)
                {
                    //We are running
                    SystemIsRunning = true;
                    Logger.LogEvent(LogPriority.DEV, "system is running", "", ClassName, MethodName);
                    return SystemIsRunning;
                }
                else
                {
                    //The system could not completelt initialize....
                    Logger.LogError("system is running with errors", "", ClassName, MethodName);
                }


            }
            catch (Exception ex)
            {
                // Managers created before the exception stay assigned until the next Close.
                SystemIsRunning = false;
                Logger.LogError(ex, ClassName, MethodName);
            }
            return SystemIsRunning;
        }


        /// <summary>
        /// Managers are closed in the order hub, Milestone, data. If one Close throws, the
        /// remaining calls in the try are skipped.
        /// </summary>
        public void Close()
        {
            try
            {
                Logger.LogEvent(LogPriority.DEV, "system is closing..", "", ClassName, MethodBase.GetCurrentMethod().Name);

                SystemIsRunning = false;

                HubClientManager?.Close();
                MilestoneManager?.Close();
                DataManager?.Close();
                
            }
            catch (Exception ex)
            {
                SystemIsRunning = false;
                Logger.LogError(ex, ClassName, MethodBase.GetCurrentMethod().Name);

            }


            // Clearing happens outside the try, so the references are dropped even when a Close
            // call threw. The next InitAsync then builds new instances.
            DataManager = null;
            MilestoneManager = null;
            HubClientManager = null;


            SystemIsRunning = false;
            Logger.LogEvent(LogPriority.DEV, "system is closed", "", ClassName, MethodBase.GetCurrentMethod().Name);
        }
    }
}
