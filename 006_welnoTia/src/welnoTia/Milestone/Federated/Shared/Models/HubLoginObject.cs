/*
 * Status snapshot of one hub client. ConfigManager matches WindowsService entries on MSServerId
 * and ProcessingServer entries on PSServerId, then merges ClientStatus and the three timestamps on
 * each update.
 */
using System;

namespace welnoTia.Milestone.Federated.Shared.Models
{
    public class HubLoginObject
    {
        public HubLoginObject()
        {
        }

        public Guid PSServerId { get; set; }
        public string PSServerName { get; set; }
        public Guid MSServerId { get; set; }
        public string MSServerName { get; set; }

        public DateTime LastPingReceived { get; set; }
        public DateTime LastAlertReceived { get; set; }
        public DateTime LastMilestoneSentTime { get; set; }
        public HubClientGroup HubClientGroup { get; set; }
        public ClientStatus ClientStatus { get; set; }

    }
}
