/*
 * Classification results for an alert: start time, server and alert Guids, a ClassificationObject
 * list, and two int counters, Number and welnoTiaFrameNumber. Every property is a DataMember, so
 * ToJson writes all of them as indented JSON through Json.NET.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace welnoTia.AlertApi.Models
{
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

        [DataMember]
        public List<ClassificationObject> ObjectList { get; set; }

        [DataMember]
        public Int32 Number { get; set; }

        [DataMember]
        public Int32 welnoTiaFrameNumber { get; set; }

        public String ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }
}
