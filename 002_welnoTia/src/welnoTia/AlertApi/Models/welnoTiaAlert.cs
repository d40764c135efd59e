/*
 * Describes one alert as passed between systems: server, event and device ids, event type, time,
 * priority, SOP text, zone, rule and processor names, and the list of frames, each paired with its
 * classification. ToJson writes the whole graph, frames included, as indented JSON.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace welnoTia.AlertApi.Models {
    [DataContract()]
    public class welnoTiaAlert {

        public welnoTiaAlert()
        {

        }

        [DataMember()]
        public Guid welnoTiaServerID { get; set; }

        [DataMember()]
        public Guid FinalEventID { get; set; }

        [DataMember()]
        public Guid ExternalSystemDeviceId { get; set; }

        [DataMember()]
        public EventType TypeOfEvent { get; set; }

        [DataMember()]
        public int AlertId { get; set; }

        [DataMember()]
        public int DeviceId { get; set; }

        [DataMember()]
        public DateTime AlertTimeUTC { get; set; }

        /// <summary>
        /// Set from the local clock when the object is built, unlike AlertTimeUTC, which has no
        /// default and stays DateTime.MinValue until assigned.
        /// </summary>
        [DataMember()]
        public DateTime Created = DateTime.Now;

        [DataMember()]
        public int Priority { get; set; }

        [DataMember()]
        public string SOP { get; set; }


        /// <summary>
        /// Not created by the constructor, so it is null until assigned and ToJson then writes null
        /// for it.
        /// </summary>
        [DataMember()]
        public List<FrameAndClassification> AlertFrames { get; set; }

        [DataMember()]
        public string CurrentTimeZoneName { get; set; }

        [DataMember()]
        public string ExternalCameraReference { get; set; }

        [DataMember()]
        public AlertProcessedMessageObject AlertActionInfo { get; set; }

        [DataMember()]
        public string AlertZoneName { get; set; }

        [DataMember()]
        public PTZZone AlertZone { get; set; }

        [DataMember()]
        public string AppliedRule { get; set; }

        [DataMember()]
        public string VideoProcessorName { get; set; }

        [DataMember()]
        public string ProcessingServerName { get; set; }

        [DataMember]
        public string CameraName { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    } 
}
