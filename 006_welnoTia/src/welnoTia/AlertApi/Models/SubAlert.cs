/*
 * Alert payload holding a time and a list of indicators, with a ToJson helper that writes indented
 * JSON through Json.NET.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace welnoTia.AlertApi.Models
{
    [DataContract]
    public class SubAlert
    {
        /// <summary>
        /// A new instance is stamped with the current UTC time and gets an empty, non-null
        /// Indicators list, so callers can add indicators straight away.
        /// </summary>
        public SubAlert()
        {
            AlertTimeUTC = DateTime.UtcNow;
            Indicators = new List<Indicator>();
        }
        [DataMember]
        public DateTime AlertTimeUTC { get; set; }

        [DataMember]
        public List<Indicator> Indicators { get; set; }

        public string ToJson()
        {
            var JsonSerializerSettings = new JsonSerializerSettings() { Formatting = Formatting.Indented };
            return JsonConvert.SerializeObject(this, JsonSerializerSettings);
        }
    }
}
