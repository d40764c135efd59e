/*
 * Describes one captured video frame: ids for the server, camera and tracking, timing as a raw
 * UInt64 and as a UTC DateTime, its size and crop percentages, and the image bytes, held both raw
 * and as Base64 text. ToJson writes it as indented Json.NET output.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace welnoTia.AlertApi.Models
{
    [DataContract]
	public class VideoFrame
	{
        /// <summary>
        /// Number, FrameNumber and HighRes are public fields with explicit starting values, unlike
        /// the auto-properties below, yet they are still marked for serialization.
        /// </summary>
        [DataMember]
        public int Number = 0;
        [DataMember]
        public int FrameNumber = 0;
        [DataMember]
        public bool HighRes = false;

        [DataMember]
        public Guid FrameID { get; set; }

        [DataMember]
        public Guid welnoTiaServerID { get; set; }

        [DataMember]
		public Guid MSCameraID { get; set; }

        [DataMember]
		public UInt64 Timestamp { get; set; }

        [DataMember]
		public DateTime TimestampUTC { get; set; }

        [DataMember]
		public UInt32 CameraID { get; set; }

        [DataMember]
		public ImageType FrameImageType 
		{
            get;
            set;
		}

        /// <summary>
        /// Private but marked DataMember, so contract-based serialization can still reach it while
        /// other code cannot.
        /// </summary>
        [DataMember]
        private System.Drawing.Image AlertImageFrame { get; set; }

        /// <summary>
        /// Nothing here keeps the Base64 string and the byte array in step; either one may be
        /// filled alone.
        /// </summary>
        [DataMember]
		public string JPGImageData_B64 { get; set; }

        [DataMember]
		public byte[] JPGImagedata { get; set; }

        [DataMember]
		public int Width { get; set; }

        [DataMember]
		public int Height { get; set; }

        [DataMember]
		public int Bounding_Box_Inclusion_Percentage { get; set; }

        [DataMember]
		public int Facial_Inflation_Percentage { get; set; }

        [DataMember]
		public Guid TrackingID { get; set; }

        [DataMember]
        public DateTime Created { get; set; }

        public string ToJson()
        {
            var JsonSerializerSettings = new JsonSerializerSettings() { Formatting = Formatting.Indented };
            return JsonConvert.SerializeObject(this, JsonSerializerSettings);
        }

    }
}
