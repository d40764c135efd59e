/*
 * Enums for alert categories and for the escalation or dismissal sensitivity choice. They carry no
 * JSON converter, so Json.NET writes them as numbers.
 */
using Newtonsoft.Json;
using System;
using System.Drawing.Imaging;


namespace DB_Return_Constructs
{
    [Serializable]
    public enum AlertObjectType
    {
        UnusualBehaviour = 1,
        /// <summary>
        /// Implicit numbering continues from 1, so Congestion is 2 and FaceRecognised is 12.
        /// </summary>
        Congestion,
        LeftObject,
        Tripwire,
        LossOfSignal,
        ObjectMotion,
        DeFence,
        FaceBlur,
        Entering,
        Exiting,
        AreaCount,
        FaceRecognised,
        Unknown = 255
    }

    #region enums
    [Serializable]
    public enum Escalation_Dismissal_Sensitivity { High_Sensitivity, High_Accuracy };
    #endregion

}
