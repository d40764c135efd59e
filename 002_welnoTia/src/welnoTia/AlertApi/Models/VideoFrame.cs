/*
 * Describes one captured video frame: ids for the frame, server, camera and tracking, two
 * timestamp forms, size, image type, two percentage settings and the JPEG data. ToJson serializes
 * it through Json.NET, which follows the DataMember marks.
 */
using Newtonsoft.Json;
using DB_Return_Constructs;
using System;
using System.Drawing;
using System.Runtime.Serialization;

namespace welnoTia.AlertApi.Models
{
    [DataContract()]
    public class VideoFrame
    {   
        [DataMember()]
        public Guid FrameID { get; set; }

        [DataMember()]
        public Guid welnoTiaServerID { get; set; }

        [DataMember()]
        public Guid MSCameraID { get; set; }

        [DataMember()]
        public ulong Timestamp { get; set; }

        [DataMember()]
        public DateTime TimestampUTC { get; set; }


        [DataMember()]
        public uint CameraID { get; set; }

        [DataMember()]
        public int Number = 0;

        [DataMember()]
        public int FrameNumber = 0;
         
        [DataMember()]
        public bool HighRes = false;

        [DataMember()]
        public ImageType FrameImageType { get; set; }

        /// <summary>
        /// Private, yet its DataMember mark makes Json.NET include it in ToJson output alongside
        /// the public members.
        /// </summary>
        [DataMember()]
        private Image AlertImageFrame { get; set; }

        [DataMember()]
        public string JPGImageData_B64 { get; set; }

        /// <summary>
        /// Json.NET writes a byte array as a base64 string, so ToJson carries the image twice when
        /// both this and JPGImageData_B64 are set.
        /// </summary>
        [DataMember()]
        public byte[] JPGImagedata { get; set; }
        
        [DataMember()]
        public int Width { get; set; }

        [DataMember()]
        public int Height { get; set; }

        [DataMember()]
        public int Bounding_Box_Inclusion_Percentage { get; set; }

        [DataMember()]
        public int Facial_Inflation_Percentage { get; set; }

        [DataMember()]
        public Guid TrackingID { get; set; }

        /// <summary>
        /// Has no default, so it stays DateTime.MinValue until assigned.
        /// </summary>
        [DataMember()]
        public DateTime Created { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }
}
