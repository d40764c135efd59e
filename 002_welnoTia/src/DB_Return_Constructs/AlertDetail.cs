/*
 * Three serializable result shapes hold rows returned for a past alert: its detail records, its
 * stored images and its object classifications. FinalEventID appears in all three, so rows of each
 * kind can be grouped under one alert. ImageStreamID appears in both the image and classification
 * rows, so the two can be matched on it.
 */
using System;

namespace DB_Return_Constructs
{
    [Serializable()]
    public class AlertApi_Get_PastAlert_AlertDetail_Result
    {
        public Guid FinalEventID { get; set; }
        public Guid FinalEventDetailID { get; set; }
        public string AlertObjectType { get; set; }
        public DateTime AlertTime { get; set; }
        public long DetailId { get; set; }
        public long IndicatorId { get; set; }
        /// <summary>
        /// The box values are plain ints taken as stored; this type fixes no unit or origin for
        /// them.
        /// </summary>
        public int height { get; set; }
        public int width { get; set; }
        public int x { get; set; }
        public int y { get; set; }
    }

    [Serializable()]
    public class AlertApi_Get_PastAlertImages_Result
    {
        public Guid FinalEventID { get; set; }
        public Guid ImageStreamID { get; set; }
        /// <summary>
        /// Holds the whole image in memory, one array per row, and is null until set.
        /// </summary>
        public byte[] file_stream { get; set; }
        public long ImageNumber { get; set; }
        public bool IsMainImage { get; set; }
    }

    [Serializable()]
    public class AlertApi_Get_PastAlert_ObjectClassifications_Result
    {
        public Guid FinalEventID { get; set; }
        public Guid FinalEventClassificationID { get; set; }
        public Guid ImageStreamID { get; set; }
        public Guid DLFacialDatabaseId { get; set; }
        public Guid DLPersonId { get; set; }
        public string ObjectItemName { get; set; }
        public string PersonName { get; set; }
        public int height { get; set; }
        public int width { get; set; }
        public int x { get; set; }
        public int y { get; set; }
        /// <summary>
        /// An integer score, so any fractional part is gone by the time a value is stored here.
        /// </summary>
        public int Probability { get; set; }
    }
}
