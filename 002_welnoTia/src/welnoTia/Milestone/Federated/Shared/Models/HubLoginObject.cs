/*
 * Identifies a hub client by two server id and name pairs, PS and MS, plus its HubClientGroup.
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

        public HubClientGroup HubClientGroup { get; set; }
    }
}
