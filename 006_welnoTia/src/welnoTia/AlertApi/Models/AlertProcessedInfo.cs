/*
 * DataContract wire shapes for the alert API: processed-alert reports, camera errors, category
 * lookups, per-object classifications, frame bundles and box indicators; several of them inherit
 * their error fields from ErrorModel. Seven of the classes have a ToJson that writes the object as
 * indented JSON with Json.NET, which follows the DataContract opt-in and writes only DataMember
 * members. EventCategoryInfo flattens a chosen category, dismissal, escalation category and action
 * into ids and names, and both processed-alert shapes embed it alongside an MsUser. Several class
 * names repeat classes in DB_Return_Constructs but with different field types.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace welnoTia.AlertApi.Models
{
    /// <summary>
    /// Shares ProcessedBy and EventCategory with AlertProcessedMessageObject, but names its id list
    /// AlertIds and carries both processed and accepted UTC times; it has no ToJson.
    /// </summary>
    [DataContract]
    public class AlertProcessedInfo
    {
        /// <summary>
        /// Each explicit Name equals its property name, so the wire names are the same ones an
        /// unnamed DataMember would produce.
        /// </summary>
        [DataMember(Name = "AlertIds")]
        public List<Guid> AlertIds { get; set; }

        [DataMember(Name = "ProcessedBy")]
        public MsUser ProcessedBy { get; set; }

        [DataMember(Name = "EventCategory")]
        public EventCategoryInfo EventCategory { get; set; }

        [DataMember(Name = "TimeProcessedUTC")]
        public DateTime TimeProcessedUTC { get; set; }

        [DataMember(Name = "TimeAcceptedUTC")]
        public DateTime TimeAcceptedUTC { get; set; }

    }

    /// <summary>
    /// Outgoing processed-alert message: FinalEventIds with ProcessedBy, EventCategory, a UTC time,
    /// the alert type and SOP as strings, a device Guid and the action applied.
    /// </summary>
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

        [DataMember]
        public String TypeOfAlert { get; set; }

        [DataMember]
        public String SOP { get; set; }

        [DataMember]
        public Guid ExternalSystemDeviceID { get; set; }

        /// <summary>
        /// StringEnumConverter makes Json.NET write the enum name, so ActionTaken.None goes out as
        /// "None" instead of a number; FrameAndClassification.ActionApplied has no converter and is
        /// written as a number.
        /// </summary>
        [DataMember]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public ActionTaken ActionApplied { get; set; }

        public String ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }

    [DataContract]
    public class CameraError : ErrorModel
    {
        public CameraError() { }

        [DataMember(Name = "CameraID")]
        public String CameraID { get; set; }

        [DataMember(Name = "CameraName")]
        public String CameraName { get; set; }

        /// <summary>
        /// Nullable, so a missing counter serializes as null and stays distinct from a real count
        /// of zero.
        /// </summary>
        [DataMember(Name = "LossOfSignalCounter")]
        public Nullable<int> LossOfSignalCounter { get; set; }

        public String ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }

    [DataContract]
    public class CategoryDataInfo : ErrorModel
    {
        /// <summary>
        /// All six lists start empty, so callers can Add at once and ToJson emits [] rather than
        /// null. DataContractSerializer skips constructors, so a list it leaves unset stays null.
        /// </summary>
        public CategoryDataInfo()
        {
            EventTypeInfo = new List<EventType>();
            EventCategoryInfo = new List<EventCategory>();
            DismissalCategoryInfo = new List<DismissalCategory>();
            EscalationCategoryInfo = new List<EscalationCategory>();
            EscalationActionInfo = new List<EscalationAction>();
            MilestonesUserInfo = new List<MsUser>();
        }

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
        

        public String ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

    }

    [DataContract]
    public class ClassificationObject
    {
        public ClassificationObject() { }

        [DataMember]
        public String ObjectType { get; set; }

        [DataMember]
        public Guid ObjectTypeGuid { get; set; }

        [DataMember]
        public Int32 Probability { get; set; }

        [DataMember]
        public Int32 Age { get; set; }

        [DataMember]
        public Int32 Width { get; set; }

        [DataMember]
        public Int32 Height { get; set; }

        /// <summary>
        /// x, y, Width and Height form an int box, as in Indicator and the past-alert result rows.
        /// </summary>
        [DataMember]
        public Int32 x { get; set; }

        [DataMember]
        public Int32 y { get; set; }

        [DataMember]
        public Boolean AlertObject { get; set; }

        [DataMember]
        public Boolean IsHidden { get; set; }

        /// <summary>
        /// Json.NET writes byte arrays as base64 strings, so each cropped image adds about a third
        /// more than its byte size to the JSON.
        /// </summary>
        [DataMember]
        public Byte[] cropped_image { get; set; }

        [DataMember]
        public Guid FacialDatabaseId { get; set; }
        [DataMember]
        public Guid PersonId { get; set; }
        [DataMember]
        public String PersonName { get; set; }


        public String ToJson()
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
        public String DismissalCategoryName { get; set; }

        [DataMember(Name = "EventCategoryID")]
        public Guid EventCategoryID { get; set; }
    }

    /// <summary>
    /// Base for ActiveCamera, AlertApi, Alertinfo, CameraError and CategoryDataInfo. The
    /// constructor sets HasError to false and both messages to String.Empty, so a new object reads
    /// as error-free with non-null texts.
    /// </summary>
    [DataContract]
    public class ErrorModel
    {
        public ErrorModel()
        {
            this.HasError = false;
            this.ErrorMessage = String.Empty;
            this.ErrorInnerMessage = String.Empty;
        }

        [DataMember(Name = "HasError")]
        public bool HasError { get; set; }

        [DataMember(Name = "ApiKey")]
        public Guid ApiKey { get; set; }

        [DataMember(Name = "ErrorMessage")]
        public String ErrorMessage { get; set; }

        [DataMember(Name = "ErrorInnerMessage")]
        public String ErrorInnerMessage { get; set; }
    }

    [DataContract]
    public class EscalationAction
    {
        [DataMember(Name = "EscalationActionID")]
        public Guid EscalationActionID { get; set; }

        [DataMember(Name = "EscalationActionName")]
        public String EscalationActionName { get; set; }

        [DataMember(Name = "EventCategoryID")]
        public Guid EventCategoryID { get; set; }

    }

    /// <summary>
    /// Has the same shape as EscalationClassification in DB_Return_Constructs but uses
    /// EscalationCategory names; no mapping between the two is given here.
    /// </summary>
    [DataContract]
    public class EscalationCategory
    {
        [DataMember(Name = "EscalationCategoryID")]
        public Guid EscalationCategoryID { get; set; }

        [DataMember(Name = "EscalationCategoryName")]
        public String EscalationCategoryName { get; set; }

        [DataMember(Name = "EventCategoryID")]
        public Guid EventCategoryID { get; set; }

    }

    [DataContract]
    public class EventCategory
    {
        [DataMember(Name = "EventCategoryID")]
        public Guid EventCategoryID { get; set; }

        [DataMember(Name = "EventCategoryName")]
        public String EventCategoryName { get; set; }

        [DataMember(Name = "EventCategoryDescription")]
        public String EventCategoryDescription { get; set; }

        [DataMember(Name = "Color")]
        public String Color { get; set; }

        /// <summary>
        /// Nullable here, so an absent flag serializes as null rather than false.
        /// </summary>
        [DataMember(Name = "Escallation")]
        public Boolean? Escallation { get; set; }

        [DataMember(Name = "AutoEscalate")]
        public Boolean? AutoEscalate { get; set; }
    }

    /// <summary>
    /// AlertNote travels with the chosen category, so a processed report carries its note inside
    /// EventCategory.
    /// </summary>
    [DataContract]
    public class EventCategoryInfo
    {
        [DataMember(Name = "EventCategoryID")]
        public Guid EventCategoryID { get; set; }

        [DataMember(Name = "EventCategoryName")]
        public String EventCategoryName { get; set; }

        [DataMember(Name = "DismissalCategoryID")]
        public Guid DismissalCategoryID { get; set; }

        [DataMember(Name = "DismissalCategoryName")]
        public String DismissalCategoryName { get; set; }

        [DataMember(Name = "EscalationCategoryID")]
        public Guid EscalationCategoryID { get; set; }

        [DataMember(Name = "EscalationCategoryName")]
        public String EscalationCategoryName { get; set; }

        [DataMember(Name = "EscalationActionID")]
        public Guid EscalationActionID { get; set; }

        [DataMember(Name = "EscalationActionName")]
        public String EscalationActionName { get; set; }

        [DataMember(Name = "AlertNote")]
        public String AlertNote { get; set; }

    }

    [DataContract]
    public class EventType
    {
        public EventType() { }

        [DataMember]
        public Guid EventTypeID { get; set; }

        [DataMember]
        public String EventTypeName { get; set; }

        [DataMember]
        public String EventTypeSOP { get; set; }

        [DataMember]
        public AlertObjectType EventTypeEnum { get; set; }

        [DataMember]
        public Boolean IsActive { get; set; }

        public String ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }

    /// <summary>
    /// Bundles one VideoFrame with its classification and SubAlert detail. Number, ActionApplied
    /// and MasterFrame are public fields, which DataMember also serializes, and they default to 0,
    /// ActionTaken.None and false.
    /// </summary>
    [DataContract]
    public class FrameAndClassification
    {

        [DataMember]
        public int Number = 0;

        [DataMember]
        public ActionTaken ActionApplied = ActionTaken.None;

        [DataMember]
        public bool MasterFrame = false;
        
        [DataMember]
        public VideoFrame AlertFrame { get; set; }
        
        [DataMember]
        public AlertClassificationObject AlertClassification { get; set; }

        [DataMember]
        public SubAlert AlertDetail { get; set; }

        public String ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }

    /// <summary>
    /// The lowercase member names are also the JSON keys, because a DataMember without a Name uses
    /// the member name.
    /// </summary>
    [DataContract]
    public class Indicator
    {
        public Indicator()
        {
            this.id = 0;
            this.x = 0;
            this.y = 0;
            this.width = 0;
            this.height = 0;
        }

        [DataMember]
        public int id { get; set; }
        [DataMember]
        public int x { get; set; }
        [DataMember]
        public int y { get; set; }
        [DataMember]
        public int width { get; set; }
        [DataMember]
        public int height { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }
}
