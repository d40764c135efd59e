/*
 * API model classes for the alert service, marked for DataContract serialization and also turned
 * to JSON through Newtonsoft. Types that can report failure inherit ErrorModel, which adds
 * HasError, two message strings and an ApiKey. Most classes offer ToJson, which calls JsonConvert
 * with indented output. Newtonsoft treats [DataContract] as opt-in, so on those types only
 * DataMember-marked properties are written, under their DataMember names. Several names here
 * (EventType, EventCategory, DismissalCategory, EscalationAction) repeat types in
 * DB_Return_Constructs with slightly different members.
 */
using DB_Return_Constructs;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SolvaVex.Core.Constructs;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace welnoTia.AlertApi.Models
{
    [DataContract]
    public class ActiveCamera : ErrorModel
    {
        public ActiveCamera()
        {

        }

        /// <summary>
        /// A Guid here, while CameraError.CameraID is a string and CameraSetting uses an int
        /// CameraId; the values do not convert without explicit code.
        /// </summary>
        [DataMember(Name = "CameraID")]
        public Guid CameraID { get; set; }

        [DataMember(Name = "CameraName")]
        public string CameraName { get; set; }

        [DataMember(Name = "ExternalCameraReference")]
        public string ExternalCameraReference { get; set; }

        public string ToJson()
        {
            // The output includes the inherited ErrorModel members, because they carry DataMember
            // too.
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }

    public class AlertApi : ErrorModel
    {
        public Guid AlertApiId { get; set; }
        public string HostName { get; set; }
        public string URL { get; set; }
    }

    public class AlertApiClient
    {
        public Guid AlertApiClientId { get; set; }
        public Guid ApiKey { get; set; }
        public string ClientName { get; set; }
        public string CallBackUrl { get; set; }
        public string CallBackApiKey { get; set; }
        public string CallBackApiKeyName { get; set; }
        /// <summary>
        /// A plain DateTime whose Kind is not set here; the UTC in the name is a convention that
        /// callers must keep.
        /// </summary>
        public DateTime LastUpdatedUTC { get; set; }

    }

    [DataContract]
    public class AlertClassificationObject
    {
        public AlertClassificationObject() { }

        [DataMember]
        public DateTime ClassificationStarted { get; set; }

        [DataMember]
        public Guid ServerIdentifier { get; set; }

        [DataMember]
        public Guid AlertIdentifier { get; set; }

        /// <summary>
        /// Null until assigned; the parameterless constructor leaves it unset.
        /// </summary>
        [DataMember]
        public List<ClassificationObject> ObjectList { get; set; }

        [DataMember]
        public int Number { get; set; }

        [DataMember]
        public int welnoTiaFrameNumber { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }

    [DataContract]
    public class Alertinfo : ErrorModel
    {
        public Alertinfo()
        {
            // Alerttype is nullable, but this default makes it non-null after construction.
            // DataContractSerializer does not run constructors when it deserializes, so on that
            // path the value is null if the input omits it. Newtonsoft does call this constructor.
            Alerttype = TypeOfAlert.RawEnum;
        }

        [DataMember(Name = "Alertid")]
        public Guid Alertid { get; set; }

        [DataMember(Name = "Alerttype")]
        public TypeOfAlert? Alerttype { get; set; }

        [DataMember(Name = "Alertobject")]
        public welnoTiaAlert Alertobject { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }

    [DataContract]
    public class AlertProcessedInfo
    {
        /// <summary>
        /// Carries fields similar to AlertProcessedMessageObject under different names (AlertIds
        /// and FinalEventIds, TimeProcessedUTC and DateProcessedUTC), so mapping between the two is
        /// done by hand.
        /// </summary>
        [DataMember(Name = "AlertIds")]
        public List<Guid> AlertIds { get; set; }

        [DataMember(Name = "ProcessedBy")]
        public MsUser ProcessedBy { get; set; }

        [DataMember(Name = "EventCategory")]
        public EventCategoryInfo EventCategory { get; set; }

        [DataMember(Name = "TimeProcessedUTC")]
        public DateTime TimeProcessedUTC { get; set; }

        
        /// <summary>
        /// Reads as DateTime.MinValue when never assigned, and is serialized with that value.
        /// </summary>
        [DataMember(Name = "TimeAcceptedUTC")]
        public DateTime TimeAcceptedUTC { get; set; }
    }

    [DataContract]
    public class AlertProcessedMessageObject
    {
        public AlertProcessedMessageObject() { }

        [DataMember]
        public List<Guid> FinalEventIds { get; set; }

        [DataMember]
        public MsUser ProcessedBy { get; set; }

        [DataMember]
        public EventCategoryInfo EventCategory { get; set; }

        [DataMember]
        public DateTime DateProcessedUTC { get; set; }

        /// <summary>
        /// A string property that shares its name with the TypeOfAlert enum used by Alertinfo;
        /// inside this class the simple name refers to this property.
        /// </summary>
        [DataMember]
        public string TypeOfAlert { get; set; }

        [DataMember]
        public string SOP { get; set; }

        [DataMember]
        public Guid ExternalSystemDeviceID { get; set; }

        /// <summary>
        /// StringEnumConverter makes Newtonsoft write ActionApplied as the enum member's name
        /// instead of its number; DataContractSerializer ignores this attribute.
        /// </summary>
        [DataMember]
        [JsonConverter(typeof(StringEnumConverter))]
        public ActionTaken ActionApplied { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }

    [DataContract]
    public class CameraError : ErrorModel
    {
        public CameraError()
        {

        }

        [DataMember(Name = "CameraID")]
        public string CameraID { get; set; }

        [DataMember(Name = "CameraName")]
        public string CameraName { get; set; }

        /// <summary>
        /// Nullable, so a missing count can be told apart from a count of zero.
        /// </summary>
        [DataMember(Name = "LossOfSignalCounter")]
        public int? LossOfSignalCounter { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }

    [DataContract]
    public class CategoryDataInfo : ErrorModel
    {
        public CategoryDataInfo()
        {
            // All six lists are created here so callers can Add without null checks.
            // DataContractSerializer skips constructors, so after that path a list missing from
            // the input stays null.
            this.EventTypeInfo = new List<EventType>();
            this.EventCategoryInfo = new List<EventCategory>();
            this.DismissalCategoryInfo = new List<DismissalCategory>();
            this.EscalationCategoryInfo = new List<EscalationCategory>();
            this.EscalationActionInfo = new List<EscalationAction>();
            this.MilestonesUserInfo = new List<MsUser>();
        }

        /// <summary>
        /// EventType, EventCategory, DismissalCategory and EscalationAction resolve to the classes
        /// declared in this namespace, not to the same-named ones in DB_Return_Constructs, because
        /// declarations in the enclosing namespace take precedence over the using directive.
        /// </summary>
        [DataMember(Name = "EventTypeInfo")]
        public List<EventType> EventTypeInfo { get; set; }

        [DataMember(Name = "EventCategoryInfo")]
        public List<EventCategory> EventCategoryInfo { get; set; }

        [DataMember(Name = "DismissalCategoryInfo")]
        public List<DismissalCategory> DismissalCategoryInfo { get; set; }

        [DataMember(Name = "EscalationCategoryInfo")]
        public List<EscalationCategory> EscalationCategoryInfo { get; set; }

        [DataMember(Name = "EscalationActionInfo")]
        public List<EscalationAction> EscalationActionInfo { get; set; }

        [DataMember(Name = "MilestonesUserInfo")]
        public List<MsUser> MilestonesUserInfo { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }

    [DataContract]
    public class ClassificationObject
    {
        public ClassificationObject() { }

        [DataMember]
        public string ObjectType { get; set; }

        [DataMember]
        public Guid ObjectTypeGuid { get; set; }

        [DataMember]
        public int Probability { get; set; }

        [DataMember]
        public int Age { get; set; }

        [DataMember]
        public int Width { get; set; }

        [DataMember]
        public int Height { get; set; }

        [DataMember]
        public int x { get; set; }

        [DataMember]
        public int y { get; set; }

        [DataMember]
        public bool AlertObject { get; set; }

        [DataMember]
        public bool IsHidden { get; set; }

        /// <summary>
        /// The crop travels inline with the object; Newtonsoft writes a byte array as a base64
        /// string.
        /// </summary>
        [DataMember]
        public byte[] cropped_image { get; set; }

        /// <summary>
        /// Both ids read as Guid.Empty when never set.
        /// </summary>
        [DataMember]
        public Guid FacialDatabaseId { get; set; }

        [DataMember]
        public Guid PersonId { get; set; }

        [DataMember]
        public string PersonName { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }

    [DataContract]
    public class DismissalCategory
    {
        [DataMember(Name = "DismissalCategoryID")]
        public Guid DismissalCategoryID { get; set; }

        [DataMember(Name = "DismissalCategoryName")]
        public string DismissalCategoryName { get; set; }

        [DataMember(Name = "EventCategoryID")]
        public Guid EventCategoryID { get; set; }
    }

    [DataContract]
    public class ErrorModel
    {
        public ErrorModel()
        {
            // These defaults apply only when the constructor runs. A DataContractSerializer read
            // of a message that lacks ErrorMessage leaves it null, not empty.
            this.HasError = false;
            this.ErrorMessage = string.Empty;
            this.ErrorInnerMessage = string.Empty;
        }

        [DataMember(Name = "HasError")]
        public bool HasError { get; set; }

        [DataMember(Name = "ApiKey")]
        public Guid ApiKey { get; set; }

        [DataMember(Name = "ErrorMessage")]
        public string ErrorMessage { get; set; }

        [DataMember(Name = "ErrorInnerMessage")]
        public string ErrorInnerMessage { get; set; }
    }

    [DataContract]
    public class EscalationAction
    {
        [DataMember(Name = "EscalationActionID")]
        public Guid EscalationActionID { get; set; }

        [DataMember(Name = "EscalationActionName")]
        public string EscalationActionName { get; set; }

        [DataMember(Name = "EventCategoryID")]
        public Guid EventCategoryID { get; set; }
    }

    [DataContract]
    public class EscalationCategory
    {
        [DataMember(Name = "EscalationCategoryID")]
        public Guid EscalationCategoryID { get; set; }

        [DataMember(Name = "EscalationCategoryName")]
        public string EscalationCategoryName { get; set; }

        [DataMember(Name = "EventCategoryID")]
        public Guid EventCategoryID { get; set; }
    }

    [DataContract]
    public class EventCategory
    {
        [DataMember(Name = "EventCategoryID")]
        public Guid EventCategoryID { get; set; }

        [DataMember(Name = "EventCategoryName")]
        public string EventCategoryName { get; set; }

        [DataMember(Name = "EventCategoryDescription")]
        public string EventCategoryDescription { get; set; }

        [DataMember(Name = "Color")]
        public string Color { get; set; }

        /// <summary>
        /// Nullable here, while DB_Return_Constructs.EventCategory uses plain bool, so copying from
        /// this type into that one needs a choice for null. This type also has no AutoActionClick
        /// member.
        /// </summary>
        [DataMember(Name = "Escallation")]
        public bool? Escallation { get; set; }

        [DataMember(Name = "AutoEscalate")]
        public bool? AutoEscalate { get; set; }
    }

    [DataContract]
    public class EventCategoryInfo
    {
        /// <summary>
        /// Carries the chosen category, dismissal category, escalation category and escalation
        /// action as id and name pairs, plus a note, so a receiver can show them without looking
        /// anything up.
        /// </summary>
        [DataMember(Name = "EventCategoryID")]
        public Guid EventCategoryID { get; set; }

        [DataMember(Name = "EventCategoryName")]
        public string EventCategoryName { get; set; }

        [DataMember(Name = "DismissalCategoryID")]
        public Guid DismissalCategoryID { get; set; }

        [DataMember(Name = "DismissalCategoryName")]
        public string DismissalCategoryName { get; set; }

        [DataMember(Name = "EscalationCategoryID")]
        public Guid EscalationCategoryID { get; set; }

        [DataMember(Name = "EscalationCategoryName")]
        public string EscalationCategoryName { get; set; }

        [DataMember(Name = "EscalationActionID")]
        public Guid EscalationActionID { get; set; }

        [DataMember(Name = "EscalationActionName")]
        public string EscalationActionName { get; set; }

        [DataMember(Name = "AlertNote")]
        public string AlertNote { get; set; }
    }

    [DataContract]
    public class EventType
    {
        [DataMember]
        public Guid EventTypeID { get; set; }

        [DataMember]
        public string EventTypeName { get; set; }

        [DataMember]
        public string EventTypeSOP { get; set; }

        /// <summary>
        /// No StringEnumConverter is applied, so ToJson writes this enum as its number.
        /// </summary>
        [DataMember]
        public AlertObjectType EventTypeEnum { get; set; }

        [DataMember]
        public bool IsActive { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }
}
