/*
 * Status report on a monitored object, giving the object's type and the status condition both as
 * free strings and as enums. StringEnumConverter writes the enums by name rather than number, and
 * ToJson returns the whole report as indented Json.NET output.
 */
using DB_Return_Constructs;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Runtime.Serialization;

namespace welnoTia.AlertApi.Models
{
    [DataContract]
    public class SystemStatus : ErrorModel
    {
        public SystemStatus()
        { }

        //Description of the alerted system/device/thing
        [DataMember]
        public Guid StatusObjectTypeId { get; set; }

        [DataMember]
        public string StatusObjectName { get; set; }

        [DataMember]
        public string StatusObjectType { get; set; }

        /// <summary>
        /// Nothing in this class keeps this enum and the StatusObjectType string in agreement, so
        /// callers must set both.
        /// </summary>
        [DataMember]
        [JsonConverter(typeof(StringEnumConverter))]
        public StatusObjectType StatusObjectTypeEnum { get; set; }

        # region SystemStatusType

        //Name of status-condition of system/device/thing being alterted on
        [DataMember]
        public string SystemStatusType { get; set; }

        [DataMember]
        [JsonConverter(typeof(StringEnumConverter))]
        public SystemStatusType SystemStatusTypeEnum { get; set; }

        #endregion

        //Detail Description of status-condition of system/device/thing being alterted on
        [DataMember]
        public string StatusDescription { get; set; }

        /// <summary>
        /// Stored exactly as assigned; this class performs no conversion to UTC.
        /// </summary>
        [DataMember]
        public DateTime StatusDateUCT { get; set; }


        public string ToJson()
        {
            var JsonSerializerSettings = new JsonSerializerSettings() { Formatting = Formatting.Indented };
            return JsonConvert.SerializeObject(this, JsonSerializerSettings);
        }
    }
}
