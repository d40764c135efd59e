/*
 * Carries one event for forwarding: source camera, server and processor names, event ids and time,
 * classification, rule and action, priority, snapshot bytes, SOP text and the note, dismissal and
 * escalation names. It is Serializable and holds no logic.
 */
using System;
using System.Collections.Generic;

namespace welnoTia.Milestone.Federated.Shared.Models
{
    [Serializable]
    public class MilestoneEventModel
    {
        public MilestoneEventModel()
        {
            // Starts with an empty list so callers can add snapshots at once; each entry is one
            // byte array.
            SnapShots = new List<byte[]>();
        }

        public Guid SourceCameraId { get; set; }

        public string SourceCameraName { get; set; }
        public string SourceMilestoneServerName { get; set; }

        public string SourceProcessingServerName { get; set; }
         
        public string SourceVideoProcessorName { get; set; }

        public Guid FinalEventId { get; set; }
        public DateTime EventDateTimeUTC { get; set; }
        public Guid EventTypeId { get; set; }

        public string EventType { get; set; }

        public string EventCategory { get; set; }

        public string TypeOfAlert { get; set; }

        public string AppliedRule { get; set; }

        public string ActionTaken { get; set; }

        /// <summary>
        /// Kept as both a number and a display name; nothing here keeps the two in step.
        /// </summary>
        public int Priority { get; set; }
        public string PriorityName { get; set; }

        public List<byte[]> SnapShots { get; set; }
         
        public string SOP { get; set; }
        public string UserName { get; set; }

        public string TimeZone { get; set; }

        public string AlertNote { get; set; }

        public string DismissalCategoryName { get; set; }       

        public string EscalationActionName { get; set; }

        public string EscalationCategoryName { get; set; }

        public string EventTypeName { get; set; }

        public string EventTypeSOP { get; set; }

        public string ObjectTypes { get; set; }
    }
}
