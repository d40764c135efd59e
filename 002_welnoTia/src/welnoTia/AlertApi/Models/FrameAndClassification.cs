/*
 * Pairs one alert video frame with its classification, the action applied and the sub-alert
 * details, as a data contract that ToJson writes out as indented JSON through Json.NET.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace welnoTia.AlertApi.Models
{ 
    [DataContract()]
    public class FrameAndClassification
    {
        [DataMember()]
        public int Number = 0;

        [DataMember()]
        public VideoFrame AlertFrame { get; set; }

        [DataMember()]
        public AlertClassificationObject AlertClassification { get; set; }

        /// <summary>
        /// Holds ActionTaken.None until a caller assigns the action actually applied.
        /// </summary>
        [DataMember()]
        public ActionTaken ActionApplied = ActionTaken.None;

        [DataMember()]
        public SubAlert AlertDetail { get; set; }

        /// <summary>
        /// Defaults to false; nothing in this class limits how many frames of one alert carry the
        /// mark.
        /// </summary>
        [DataMember()]
        public bool MasterFrame = false;

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }
}
