/*
 * Enums shared by the alert API, each marked with StringEnumConverter and EnumMember names so JSON
 * carries text instead of numbers. Where a member name differs from its EnumMember text, the
 * EnumMember value is what Json.NET writes and reads.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System.Runtime.Serialization;



namespace welnoTia.AlertApi.Models
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ActionTaken
    {
        [EnumMember(Value = "None")]
        None,
        [EnumMember(Value = "Escalated")]
        Escalated,
        [EnumMember(Value = "Dismissed")]
        Dismissed,
        [EnumMember(Value = "Prioritised")]
        Prioritised
    }

    /// <summary>
    /// Numbered like the DB_Return_Constructs AlertObjectType up to Exiting (10), but this enum has
    /// no AreaCount or FaceRecognised, so the values 11 and 12 have no named member here.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum AlertObjectType
    {
        [EnumMember(Value = "UnusualBehaviour")]
        UnusualBehaviour = 1,
        [EnumMember(Value = "Congestion")]
        Congestion,
        [EnumMember(Value = "LeftObject")]
        LeftObject,
        [EnumMember(Value = "Tripwire")]
        Tripwire,
        [EnumMember(Value = "LossOfSignal")]
        LossOfSignal,
        [EnumMember(Value = "ObjectMotion")]
        ObjectMotion,
        [EnumMember(Value = "DeFence")]
        DeFence,
        [EnumMember(Value = "FaceBlur")]
        FaceBlur,
        [EnumMember(Value = "Entering")]
        Entering,
        [EnumMember(Value = "Exiting")]
        Exiting,
        [EnumMember(Value = "Unknown")]
        Unknown = 255
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum CurrentStatusEnum
    {
        /// <summary>
        /// Serialised as "Good", not "GoodEnum"; the Enum suffix exists only in C#, and the same
        /// holds for the other two members.
        /// </summary>
        [EnumMember(Value = "Good")]
        GoodEnum,
        [EnumMember(Value = "Warning")]
        WarningEnum,
        [EnumMember(Value = "Error")]
        ErrorEnum
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum ImageType
    {
        [EnumMember(Value = "COLOR_BMP")]
        COLOR_BMP,
        [EnumMember(Value = "COLOR_JPG")]
        COLOR_JPG,
        [EnumMember(Value = "GRAY_BMP")]
        GRAY_BMP,
        [EnumMember(Value = "GRAY_JPG")]
        GRAY_JPG,
        [EnumMember(Value = "ImageType_Raw")]
        ImageType_Raw
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum TypeOfAlert
    {
        /// <summary>
        /// Members carry an Enum suffix in code but travel as the plain EnumMember text; for
        /// example, RulesProcessedEnum is written as "RulesProcessed".
        /// </summary>
        [EnumMember(Value = "Raw")]
        RawEnum,
        [EnumMember(Value = "RawEnriched")]
        RawEnrichedEnum,
        [EnumMember(Value = "RulesProcessed")]
        RulesProcessedEnum,
        [EnumMember(Value = "OperatorProcessed")]
        OperatorProcessedEnum,
        [EnumMember(Value = "OperatorUnProcessed")]
        OperatorUnProcessedEnum
    }

}
