/*
 * Camera identity returned by the alert API, carrying ErrorModel's error fields; its CameraID is a
 * Guid, unlike CameraSetting's int CameraId.
 */
using welnoTia.AlertApi.Models;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace welnoTia.AlertApi.Models
{  
    [DataContract]
    public class ActiveCamera : ErrorModel
    {
        public ActiveCamera() { }

        [DataMember(Name = "CameraID")]
        public Guid CameraID { get; set; }

        [DataMember(Name = "CameraName")]
        public String CameraName { get; set; }

        [DataMember(Name = "ExternalCameraReference")]
        public String ExternalCameraReference { get; set; }

        /// <summary>
        /// Json.NET follows the DataContract opt-in, so only DataMember properties are written,
        /// including the ones inherited from ErrorModel.
        /// </summary>
        public String ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }
}
