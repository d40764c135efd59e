/*
 * Alert envelope with an id, a nullable type and a welnoTiaAlert payload, plus ErrorModel's error
 * fields.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace welnoTia.AlertApi.Models
{
    [DataContract]
    public class Alertinfo : ErrorModel
    {
        public Alertinfo()
        {
            // A new instance starts as TypeOfAlert.RawEnum rather than null, so a default-built
            // Alertinfo serializes a type unless a caller later sets it to null.
            Alerttype = TypeOfAlert.RawEnum;
        }

        [DataMember(Name = "Alertid")]
        public Guid Alertid { get; set; }

        [DataMember(Name = "Alerttype")]
        public TypeOfAlert? Alerttype { get; set; }

        [DataMember(Name = "Alertobject")]
        public welnoTiaAlert Alertobject { get; set; }

        public String ToJson()
        {

            return JsonConvert.SerializeObject(this, Formatting.Indented);
            

        }
    }
}
