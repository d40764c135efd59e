/*
 * Holds a timestamp and a list of Indicator regions for one sub-alert, and ToJson writes it as
 * indented JSON.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace welnoTia.AlertApi.Models
{
    [DataContract()]
    public class SubAlert
    {
        /// <summary>
        /// Stamps the UTC time of construction and an empty list, so Indicators is not null unless
        /// a caller sets it to null.
        /// </summary>
        public SubAlert()
        {
            AlertTimeUTC = DateTime.UtcNow;
            Indicators = new List<Indicator>();
        }

        [DataMember()]
        public DateTime AlertTimeUTC { get; set; }

        [DataMember()]
        public List<Indicator> Indicators { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }
}
