/*
 * Plain serializable data shapes for the alert API's settings and past-alert query results, plus a
 * static Defaults holder. SettingsObject wraps one Settings, whose lists carry time zones, event
 * types, rule groups, classifications, event, dismissal and escalation categories, rules and
 * camera regions. Items refer to each other by Guid or int ids, not by object links. Rules and
 * region time zones hold their id lists as MilestoneGUIDObject wrappers. The classes only store
 * properties, so any lookup between lists is left to the code that fills them.
 */
using System;
using System.Collections.Generic;
using welnoTia.AlertApi.Models;

namespace DB_Return_Constructs
{
    /// <summary>
    /// Carries the whole Settings graph as one property; Settings stays null until it is assigned,
    /// because the constructor sets nothing.
    /// </summary>
    [System.SerializableAttribute()]
    public class SettingsObject
    {
        public SettingsObject()
        { }

        public Settings Settings { get; set; }
    }

    /// <summary>
    /// Inside this namespace, the element types EventType, EventCategory, DismissalCategory and
    /// EscalationAction bind to the classes declared below, because members of the enclosing
    /// namespace are found before names from the using directive. Every list starts null.
    /// </summary>
    [System.SerializableAttribute()]
    public class Settings
    {
        public Settings()
        { }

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

    /// <summary>
    /// ScheduleIndex is the int identifier, kept separate from the display ScheduleName and the
    /// Colour string.
    /// </summary>
    [System.SerializableAttribute()]
    public class TimeZoneName
    {
        public TimeZoneName() { }
        public int ScheduleIndex { get; set; }
        public String ScheduleName { get; set; }
        public string Colour { get; set; }
        public bool IsDefault { get; set; }
    }

    /// <summary>
    /// This EventType shares its name with the DataContract EventType in welnoTia.AlertApi.Models;
    /// the namespace decides which one a file sees.
    /// </summary>
    [System.SerializableAttribute()]
    public class EventType
    {
        public EventType() { }
        public Guid EventTypeID { get; set; }
        public string EventTypeName { get; set; }
        public string EventTypeSOP { get; set; }
        public AlertObjectType EventTypeEnum { get; set; }
        public bool IsActive { get; set; }
    }

    /// <summary>
    /// Unlike the DataContract EventCategory, these flags are plain bool, so an unset flag is false
    /// and never null; this shape also adds AutoActionClick.
    /// </summary>
    [System.SerializableAttribute()]
    public class EventCategory
    {
        public EventCategory() { }

        public Guid EventCategoryID { get; set; }
        public string EventCategoryName { get; set; }
        public string EventCategoryDescription { get; set; }
        public String Color { get; set; }
        public bool Escallation { get; set; }
        public bool AutoEscalate { get; set; }
        public bool AutoActionClick { get; set; }
    }

    /// <summary>
    /// DismissalCategory, EscalationClassification and EscalationAction each carry an
    /// EventCategoryID Guid of the same name and type as EventCategory.EventCategoryID, and Rule
    /// stores a Guid id of each of the four kinds.
    /// </summary>
    [System.SerializableAttribute()]
    public class DismissalCategory
    {
        public DismissalCategory() { }

        public Guid DismissalCategoryID { get; set; }
        public string DismissalCategoryName { get; set; }
        public Guid EventCategoryID { get; set; }
    }

    [System.SerializableAttribute()]
    public class EscalationClassification
    {
        public EscalationClassification() { }

        public Guid EscalationClassificationID { get; set; }
        public string EscalationClassificationName { get; set; }
        public Guid EventCategoryID { get; set; }
    }

    [System.SerializableAttribute()]
    public class EscalationAction
    {
        public EscalationAction() { }

        public Guid EscalationActionID { get; set; }
        public string EscalationActionName { get; set; }
        public Guid EventCategoryID { get; set; }
    }

    /// <summary>
    /// Has Select and ProbabilityPercentage by name only; it does not derive from
    /// RuleObjectClassification, so it has no comparison or size bounds, and code typed for one
    /// cannot take the other.
    /// </summary>
    [System.SerializableAttribute()]
    public class PersonClassification
    {
        public PersonClassification() { }
        public Guid DLPersonId { get; set; }
        public String PersonName { get; set; }
        public int ProbabilityPercentage { get; set; }
        public bool Select { get; set; }

        public bool Detected { get; set; }
    }

    /// <summary>
    /// Inherits the selection, probability, comparison and width and height percentage bounds, so
    /// one object both names a classification type and holds the thresholds that go with it;
    /// RuleGroup types its list as this derived class.
    /// </summary>
    [System.SerializableAttribute()]
    public class ObjectClassificationType : RuleObjectClassification
    {
        public ObjectClassificationType() { }

        public Guid ObjectClassificationTypeId { get; set; }
        public int Index { get; set; }
        public String ObjectItemName { get; set; }
        public bool IsHidden { get; set; }
        public int ActualValue { get; set; }
        public bool Internal { get; set; }
    }

    [System.SerializableAttribute()]
    public class RuleObjectClassification
    {
        public RuleObjectClassification() { }

        public bool Select { get; set; }
        public int ProbabilityPercentage { get; set; }
        /// <summary>
        /// The operator is free text stored beside the int CompareValue, and nothing here limits
        /// which strings are allowed.
        /// </summary>
        public string ComparisonOperator { get; set; }
        public int CompareValue { get; set; }
        public int MinimumWidthPercentage { get; set; }
        public int MaximumWidthPercentage { get; set; }
        public int MinimumHeightPercentage { get; set; }
        public int MaximumHeightPercentage { get; set; }
    }

    /// <summary>
    /// A region is keyed by CameraId and CameraRegionId; RegionData is an opaque string, and
    /// RegionTimezones pairs each TimeZoneNameId with a list of wrapped rule Guids.
    /// </summary>
    [System.SerializableAttribute()]
    public class CameraRegion
    {
        public CameraRegion() { }

        public int CameraId { get; set; }
        public int CameraRegionId { get; set; }
        public string id { get; set; }
        public int RegionIndex { get; set; }
        public string RegionName { get; set; }
        public bool IsDefault { get; set; }
        public string RegionData { get; set; }
        public List<RegionTimezone> RegionTimezones { get; set; }
        public bool select { get; set; }
    }

    [System.SerializableAttribute()]
    public class RegionTimezone
    {
        public RegionTimezone() { }
        public int TimeZoneNameId { get; set; }
        public List<MilestoneGUIDObject> RuleIds { get; set; }

    }

    /// <summary>
    /// Holds a list of object classifications and a list of person classifications, each with its
    /// own operator string. DLFacialDatabaseId has the same name and type as the field on
    /// past-alert classification rows.
    /// </summary>
    public class RuleGroup
    {
        public RuleGroup() { }

        public Guid RuleGroupId { get; set; }
        public Guid DLFacialDatabaseId { get; set; }
        public string RuleGroupName { get; set; }
        public string IncludeOperator { get; set; }
        public string PersonIncludeOperator { get; set; }

        public List<ObjectClassificationType> RuleObjectClassifications { get; set; }
        public List<PersonClassification> PersonClassifications { get; set; }
        public bool Select { get; set; }

    }

    /// <summary>
    /// Links to event types and rule groups through lists of wrapped Guids, and to a category,
    /// dismissal, escalation classification and action through single Guids that stay Guid.Empty
    /// when unset. The Apply flags sit next to the values they name, such as ApplyPriority next to
    /// PriorityValue.
    /// </summary>
    [System.SerializableAttribute()]
    public class Rule
    {
        public Rule() { }

        public Guid RuleId { get; set; }
        public string RuleName { get; set; }
        public Escalation_Dismissal_Sensitivity escalation_Dismissal_Sensitivity { get; set; }
        public string IncludeOperator { get; set; }
        public string Note { get; set; }

        public bool IsDisabled { get; set; }

        public bool IncludeInMilestoneRuleEngin { get; set; }

        public List<MilestoneGUIDObject> EventTypeIds { get; set; }
        public List<MilestoneGUIDObject> RuleGroupIds { get; set; }

        public bool ApplyAction { get; set; }
        public Guid EventCategoryID { get; set; }
        public Guid DismissalCategoryID { get; set; }
        public Guid EscalationClassificationID { get; set; }
        public Guid EscalationActionID { get; set; }

        public bool ApplyPriority { get; set; }
        public bool ApplyPriorityAsAction { get; set; }
        public int PriorityValue { get; set; }
        public bool ApplyObjectCount { get; set; }
    }

    /// <summary>
    /// Wraps one Guid in a Data property, so each id in the Rule and RegionTimezone lists
    /// serializes as an object holding Data, not as a bare Guid.
    /// </summary>
    [System.SerializableAttribute()]
    public class MilestoneGUIDObject
    {
        public MilestoneGUIDObject() { }

        public Guid Data { get; set; }
    }

    /// <summary>
    /// The three past-alert result rows share FinalEventID, so the detail, image and classification
    /// rows for one event can be joined on it; image rows and classification rows also share
    /// ImageStreamID. x, y, width and height form an int box.
    /// </summary>
    [System.SerializableAttribute()]
    public class AlertApi_Get_PastAlert_AlertDetail_Result
    {
        public Guid FinalEventID { get; set; }
        public Guid FinalEventDetailID { get; set; }
        public string AlertObjectType { get; set; }
        public DateTime AlertTime { get; set; }
        public long DetailId { get; set; }
        public long IndicatorId { get; set; }
        public int height { get; set; }
        public int width { get; set; }
        public int x { get; set; }
        public int y { get; set; }

    }

    [System.SerializableAttribute()]
    public class AlertApi_Get_PastAlertImages_Result
    {
        public Guid FinalEventID { get; set; }
        public Guid ImageStreamID { get; set; }
        public byte[] file_stream { get; set; }
        public long ImageNumber { get; set; }
        public bool IsMainImage { get; set; }
    }

    [System.SerializableAttribute()]
    public class AlertApi_Get_PastAlert_ObjectClassifications_Result
    {
        public Guid FinalEventID { get; set; }
        public Guid FinalEventClassificationID { get; set; }
        public Guid ImageStreamID { get; set; }
        public Guid DLFacialDatabaseId { get; set; }
        public Guid DLPersonId { get; set; }
        public string ObjectItemName { get; set; }
        public string PersonName { get; set; }
        public int height { get; set; }
        public int width { get; set; }
        public int x { get; set; }
        public int y { get; set; }
        public int Probability { get; set; }
    }

    /// <summary>
    /// Every member is a public static field that is not readonly, so any code can reassign it at
    /// runtime and the change is seen across the whole process; field initializers set the values
    /// when the class is first used.
    /// </summary>
    public static class Defaults
    {
        public static string AlertApiSystemVersion = "1.1.4";

        public static Guid ManagerApiKey = new Guid("00000000-0000-0000-0000-000000000000");
        public static string AlertApiAppPoolName = "welnoTiaApi_AppPool";
        public static string AlertApiWebsiteName = "welnoTiaApi";
        public static string AlertApiVirtualDirPath = @"C:\Program Files\Solvavex\welnoTia\ApplicationFiles\AlertApi\Service";

        // Sqlite Settings database
        public static string AlertApiSqlitePath = @"C:\ProgramData\SolvaVex\welnoTia\Settings\AlertApiSettingsDb.db";
        public static string AlertApiSqliteDbPassword = "";

        // Default Database values
        public static string AlertApiDatabaseConnectionSettingId = "a19bbf49-dd6c-4963-8def-42878f83eee0";
        /// <summary>
        /// Settings come in Id and Name pairs, where the Id is a Guid-formatted string and the Name
        /// a short key; this pair covers the connection string, and the log level and API header
        /// key below follow the same pattern.
        /// </summary>
        public static string AlertApiDatabaseConnectionSettingName = "SpDbConstring";
        public static string AlertApiDefaultDatabaseName = "SPwelnoTia";
        public static string AlertApiDefaultDatabaseConnectionString = @"Data Source=Localhost\SPSQLServer;Initial Catalog=SPwelnoTia;Integrated Security=False;User ID=welnotia;Password=PASSWORD_PLACEHOLDER;MultipleActiveResultSets=True;";

        public static string AlertApiLogPath = @"C:\ProgramData\SolvaVex\welnoTia\Logs";
        public static string AlertApiLogName = "welnoTiaAPI";
        public static string AlertApiLogSettingId = "4298cb67-cf0c-403a-a64a-ed8e8301f4b3";
        public static string AlertApiLogSettingName = "LogLevel";
        public static SolvaVex.Core.Constructs.LogPriority AlertApiLogLevel = SolvaVex.Core.Constructs.LogPriority.Debug;

        //API Urls
        public static string ApiUrlValue = "https://localhost:44399/";


        /// <summary>
        /// ApiHeaderKeySettingName and APIKEYNAME hold the same text, so changing one without the
        /// other makes them differ.
        /// </summary>
        public static string ApiHeaderKeySettingId = "84195306-5acb-47ee-b2a3-8d9d92677437";
        public static string ApiHeaderKeySettingName = "ApiHeaderKey";

        public static string ApiHeaderKeySettingValue = Guid.Empty.ToString();
        public static string APIKEYNAME = "ApiHeaderKey";

        //Rules engine user and user id
        public static string RulesEngineUserName = "Rules Engine";
        /// <summary>
        /// Fixed Guids identify the rules engine user and the auto-processed user, and each has its
        /// display name in a separate field.
        /// </summary>
        public static Guid RulesEngineUserId = new Guid("0969362B-07C1-4141-BEEC-2AFC65908756");

        //Auto processed user and user id
        public static string AutoProcessedUserName = "Auto Processed";
        public static Guid AutoProcessedUserId = new Guid("F7FD474F-50C4-47F4-B613-40B37507BCB7");

    }
}
