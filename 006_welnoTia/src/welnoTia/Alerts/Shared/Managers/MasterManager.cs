using SolvaVex.Core.Constructs;
using SolvaVex.Core.Logger;
using welnoTia.Milestone.Federated.Shared.Models;

namespace welnoTia.Alerts.Shared.Managers
{
    /// <summary>
    /// One instance is shared by the hub and every page: the two loggers, the client list and
    /// alert store (ConfigManager), and the web side's own client of the hub.
    /// </summary>
    public class MasterManager
    {
        public LogInstance ServerLogger { get; private set; }
        public LogInstance ClientLogger { get; private set; }
        public ConfigManager ConfigManager { get; private set; }
        public HubClientManager HubClientManager { get; private set; }

        public MasterManager()
        {
            // The loggers come first: ConfigManager's constructor already logs through ClientLogger.
            ServerLogger = new LogInstance(LogPriority.LOW_LEVEL, Defaults.LogFolder, "AlertsServerHub", 30);
            ClientLogger = new LogInstance(LogPriority.LOW_LEVEL, Defaults.LogFolder, "AlertsClient", 30);
            ConfigManager = new ConfigManager(this);
            HubClientManager = new HubClientManager(this);
        }
    }
}
