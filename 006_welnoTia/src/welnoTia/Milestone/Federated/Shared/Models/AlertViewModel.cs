/*
 * Display-ready alert summary marked Serializable. The time is held as a string, so any formatting
 * happens before it is set, and the images are a list of strings.
 */
using System;
using System.Collections.Generic;

namespace welnoTia.Milestone.Federated.Shared.Models
{
    [Serializable]
    public class AlertViewModel
    {
        public Guid FinalEventId { get; set; }
        public string ServerName { get; set; }
        public string DeviceName { get; set; }
        public string AlertTimeUTC { get; set; }
        public string EventType { get; set; }
        public string AppliedRule { get; set; }
        public List<string> AlertImages { get; set; }
    }
}
