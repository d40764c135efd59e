using SolvaVex.Core.Constructs;
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Threading.Tasks;
using welnoTia.Milestone.Federated.Shared.Models;

namespace welnoTia.Milestone.Federated.Shared.Interfaces
{
    /// <summary>
    /// The local settings database.
    /// </summary>
    public interface IDataManager : IInitClose
    {
        MilestoneLoginObject GetMilestoneLoginObject(out SqliteMessage _msg);
        ServiceEndpointObject GetHubUrl(out SqliteMessage _msg);
        List<SettingsDbObject> GetSettings(out SqliteMessage _msg);
        bool UpdateSetting(List<SettingsDbObject> settings, out SqliteMessage _msg);
    }

    /// <summary>
    /// The video-management server the alerts are relayed to.
    /// </summary>
    public interface IMilestoneManager : IInitClose
    {
        Task PostMilestoneEventAsync(byte[] newAlert_Compressed);
        bool LoginMilestone(out SqliteMessage _msg, MilestoneLoginObject _milestoneLoginObject = null);
    }

    /// <summary>
    /// The connection to the alerts hub.
    /// </summary>
    public interface IHubClientManager : IInitClose
    {
        Task<bool> InitHubClientAsync(ServiceEndpointObject _hubUrl = null);
        Task UpdateMilestoneLastSent();
    }

    /// <summary>
    /// The installed federation service, as the tray app watches and drives it.
    /// </summary>
    public interface IServiceManager : IInitClose
    {
        event EventHandler<ServiceControllerStatus> StatusChanged;
        ServiceControllerStatus GetStatus();
        void StartService();
        void StopService();
        void RestartService();
        void ExecuteOnService(ServiceCustomCommands _command);
    }

    /// <summary>
    /// Owns the managers and hands itself to each, so they reach the log and one another.
    /// </summary>
    public interface IMasterManager
    {
        ILogManager Logger { get; }
        IDataManager DataManager { get; }
        IMilestoneManager MilestoneManager { get; }
        IHubClientManager HubClientManager { get; }
    }
}
