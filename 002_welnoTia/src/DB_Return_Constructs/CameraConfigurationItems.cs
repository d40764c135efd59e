/*
 * Serializable shapes carry a camera's settings as read from storage. SettingsObject wraps one
 * Settings, whose lists hold lookup data (schedules, event types, categories, dismissal and
 * escalation entries, object types), the rules and rule groups, and the camera's regions. Items
 * point at each other by Guid or int, not by object reference. DismissalCategory,
 * EscalationClassification and EscalationAction each name an EventCategoryID, a Rule names its
 * event types and rule groups through MilestoneGUIDObject wrappers, and each RegionTimezone pairs
 * a TimeZoneNameId with rule Guids. Matching those ids against the lists is left to the caller.
 */
using System;
using System.Collections.Generic;

namespace DB_Return_Constructs
{
    [Serializable()]
    public class SettingsObject
    {
        public Settings Settings { get; set; }
    }

    [Serializable()]
    public class Settings
    {
        /// <summary>
        /// Every list in Settings starts null; none of these classes allocates its lists, so a
        /// deserializer or caller must create each one.
        /// </summary>
        public List<TimeZoneName> TimeZoneNameList { get; set; }

        public List<EventType> EventTypes { get; set; }

        public List<RuleGroup> RuleGroups { get; set; }

        public List<ObjectClassificationType> ObjectClassificationTypes { get; set; }

        public List<EventCategory> EventCategories { get; set; }

        public List<DismissalCategory> DismissalCategories { get; set; }

        public List<EscalationClassification> EscalationClassifications { get; set; }

        public List<EscalationAction> EscalationActions { get; set; }

        public List<Rule> RuleList { get; set; }

        public List<CameraRegion> CameraRegions { get; set; }
    }

    [Serializable()]
    public class TimeZoneName
    {
        public int ScheduleIndex { get; set; }

        public string ScheduleName { get; set; }

        public string Colour { get; set; }

        public bool IsDefault { get; set; }
    }


    /// <summary>
    /// Same shape as welnoTia.AlertApi.Models.EventType but a separate type in another namespace;
    /// values must be copied between them, they do not convert.
    /// </summary>
    [Serializable()]
    public class EventType
    {
        public Guid EventTypeID { get; set; }

        public string EventTypeName { get; set; }

        public string EventTypeSOP { get; set; }

        public AlertObjectType EventTypeEnum { get; set; }

        public bool IsActive { get; set; }
    }

    [Serializable()]
    public class EventCategory
    {
        public Guid EventCategoryID { get; set; }

        public string EventCategoryName { get; set; }

        public string EventCategoryDescription { get; set; }

        public string Color { get; set; }

        public bool Escallation { get; set; }

        public bool AutoEscalate { get; set; }

        public bool AutoActionClick { get; set; }
    }

    [Serializable()]
    public class DismissalCategory
    {
        public Guid DismissalCategoryID { get; set; }

        public string DismissalCategoryName { get; set; }

        public Guid EventCategoryID { get; set; }
    }

    [Serializable()]
    public class EscalationClassification
    {
        public Guid EscalationClassificationID { get; set; }

        public string EscalationClassificationName { get; set; }

        public Guid EventCategoryID { get; set; }
    }

    [Serializable()]
    public class EscalationAction
    {
        public Guid EscalationActionID { get; set; }

        public string EscalationActionName { get; set; }

        public Guid EventCategoryID { get; set; }
    }

    [Serializable()]
    public class PersonClassification
    {
        public Guid DLPersonId { get; set; }

        public string PersonName { get; set; }

        public int ProbabilityPercentage { get; set; }

        public bool Select { get; set; }

        public bool Detected { get; set; }
    }

    /// <summary>
    /// Inherits every RuleObjectClassification member, so one instance carries both the catalogue
    /// entry (id, index, name, hidden flag) and the per-rule thresholds such as
    /// ProbabilityPercentage and the size percentage bounds.
    /// </summary>
    [Serializable()]
    public class ObjectClassificationType : RuleObjectClassification
    {
        public Guid ObjectClassificationTypeId { get; set; }

        public int Index { get; set; }

        public string ObjectItemName { get; set; }

        public bool IsHidden { get; set; }

        public int ActualValue { get; set; }

        public bool Internal { get; set; }
    }

    [Serializable()]
    public class RuleObjectClassification
    {
        public bool Select { get; set; }

        public int ProbabilityPercentage { get; set; }

        /// <summary>
        /// Free text paired with CompareValue; nothing here limits which operator strings are
        /// accepted.
        /// </summary>
        public string ComparisonOperator { get; set; }

        public int CompareValue { get; set; }

        /// <summary>
        /// The four size bounds are stored as given; any range or min-versus-max check belongs to
        /// whoever fills or reads them.
        /// </summary>
        public int MinimumWidthPercentage { get; set; }

        public int MaximumWidthPercentage { get; set; }

        public int MinimumHeightPercentage { get; set; }

        public int MaximumHeightPercentage { get; set; }
    }

    [Serializable()]
    public class CameraRegion
    {
        public int CameraId { get; set; }

        public int CameraRegionId { get; set; }

        /// <summary>
        /// Kept alongside the numeric CameraRegionId; neither is derived from the other here.
        /// </summary>
        public string id { get; set; }

        public int RegionIndex { get; set; }

        public string RegionName { get; set; }

        public bool IsDefault { get; set; }

        /// <summary>
        /// An opaque string; this type does not define its format.
        /// </summary>
        public string RegionData { get; set; }

        public List<RegionTimezone> RegionTimezones { get; set; }

        public bool select { get; set; }
    }

    [Serializable()]
    public class RegionTimezone
    {
        public int TimeZoneNameId { get; set; }

        /// <summary>
        /// Each entry wraps its Guid in MilestoneGUIDObject.Data rather than holding a bare Guid,
        /// so lookups must read Data.
        /// </summary>
        public List<MilestoneGUIDObject> RuleIds { get; set; }
    }

    public class RuleGroup
    {
        public Guid RuleGroupId { get; set; }
        public Guid DLFacialDatabaseId { get; set; }
        public string RuleGroupName { get; set; }
        /// <summary>
        /// Both operators are free-text strings stored alongside the two lists below; their
        /// accepted values are not fixed here.
        /// </summary>
        public string IncludeOperator { get; set; }
        public string PersonIncludeOperator { get; set; }
        /// <summary>
        /// Typed as ObjectClassificationType, so each entry carries both its catalogue fields and
        /// its per-rule thresholds.
        /// </summary>
        public List<ObjectClassificationType> RuleObjectClassifications { get; set; }
        public List<PersonClassification> PersonClassifications { get; set; }
        public bool Select { get; set; }
    }

    [Serializable()]
    public class Rule
    {
        public Guid RuleId { get; set; }
        public string RuleName { get; set; }
        public Escalation_Dismissal_Sensitivity escalation_Dismissal_Sensitivity { get; set; }
        public string IncludeOperator { get; set; }
        public string Note { get; set; }
        public bool IsDisabled { get; set; }
        public bool IncludeInMilestoneRuleEngin { get; set; }
        /// <summary>
        /// Both lists hold Guid wrappers rather than the EventType or RuleGroup objects themselves,
        /// so the referenced items must be found by id elsewhere.
        /// </summary>
        public List<MilestoneGUIDObject> EventTypeIds { get; set; }
        public List<MilestoneGUIDObject> RuleGroupIds { get; set; }
        public bool ApplyAction { get; set; }
        /// <summary>
        /// Each of these four ids is a single non-nullable Guid and reads as Guid.Empty when never
        /// set.
        /// </summary>
        public Guid EventCategoryID { get; set; }
        public Guid DismissalCategoryID { get; set; }
        public Guid EscalationClassificationID { get; set; }
        public Guid EscalationActionID { get; set; }
        public bool ApplyPriority { get; set; }
        public bool ApplyPriorityAsAction { get; set; }
        public int PriorityValue { get; set; }
        public bool ApplyObjectCount { get; set; }
    }

    [Serializable()]
    public class MilestoneGUIDObject
    {
        /// <summary>
        /// Wraps a single Guid, so lists of ids serialize as objects with a Data member rather than
        /// as bare values.
        /// </summary>
        public Guid Data { get; set; }
    }
}
