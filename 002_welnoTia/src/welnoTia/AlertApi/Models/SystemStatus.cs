/*
 * Reports the status of one named object, giving its object type and its status type twice each,
 * once as a string and once as an enum, with a description and a date; ToJson writes it as
 * indented JSON.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using DB_Return_Constructs;
using System;
using System.Runtime.Serialization;
 
namespace welnoTia.AlertApi.Models
{
    [DataContract()]
    public class SystemStatus : ErrorModel
    {  
        public SystemStatus()
        {
              
        }

        [DataMember()]
        public Guid StatusObjectTypeId { get; set; }

        [DataMember()]
        public string StatusObjectName { get; set; }

        [DataMember()]
        public string StatusObjectType { get; set; }

        /// <summary>
        /// StringEnumConverter makes Json.NET write the enum by name instead of its number; nothing
        /// here keeps it in step with the StatusObjectType string, so each must be set separately.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        [DataMember()]
        public StatusObjectType StatusObjectTypeEnum { get; set; }

        [DataMember()]
        public string SystemStatusType { get; set; }

        /// <summary>
        /// Same name-based JSON output as above, and likewise independent of the SystemStatusType
        /// string.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        [DataMember()]
        public SystemStatusType SystemStatusTypeEnum { get; set; }

        [DataMember()]
        public string StatusDescription { get; set; }

        [DataMember()]
        public DateTime StatusDateUCT { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    } 
}
