/*
 * Plain record of an alert after it has been handled, holding its ids, times, categories,
 * escalation and dismissal details, zone and rule. It has public setters and no serialization
 * attributes, so serializers use the property names as they stand.
 */
using System;

namespace welnoTia.AlertApi.Models
{
    public class PastAlert
    {
        public PastAlert()
        { }

        public Guid FinalEventID { get; set; }
        public Guid WelnoTiaServerID { get; set; }
        /// <summary>
        /// Numeric id kept beside the Guid FinalEventID; nothing in this class keeps the two in
        /// step.
        /// </summary>
        public long FinalEventIDInt { get; set; }
        public int ExternalSystemEventID { get; set; }
        public Guid ExternalSystemDeviceID { get; set; }
        public string EventTypeName { get; set; }

        /// <summary>
        /// The only nullable member, so it can stay null, while the Guid fields default to
        /// Guid.Empty.
        /// </summary>
        public Guid? AcceptedByMilestoneUserID { get; set; }
        public DateTime CreatedTime { get; set; }
        public DateTime AutoPromoteTime { get; set; }
        /// <summary>
        /// Free-form zone name held as a string; the DateTime fields are stored as given, with no
        /// conversion in this class.
        /// </summary>
        public string TimeZone { get; set; }
        public DateTime ProcessedTime { get; set; }
        public string EventCategoryName{ get; set; }
        public string DismissalCategoryName { get; set; }

        public DateTime EventStartedTime { get; set; }

        public bool IsEscalated { get; set; }
        public bool IsDismissed { get; set; }
        public string EscalationClassificationName { get; set; }
        public string EscalationActionName { get; set; }
        public string AlertNote { get; set; }
        public string ProcessedCategory { get; set; }

        public string ProcessedAction { get; set; }
        public int InternalSystemDeviceID { get; set; }
        public string AlertZoneName { get; set; }

        public string AlertZone { get; set; }
        public string VideoProcessorName { get; set; }
        public int Priority { get; set; }
        public string PriorityName { get; set; }
        public string AppliedRule { get; set; }
        
    }
}
