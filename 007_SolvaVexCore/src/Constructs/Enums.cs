using System;

namespace SolvaVex.Core.Constructs
{
    [Serializable()]
    public enum MSEventPriority
    {
        /// <summary>
        /// A lower number means a higher priority.
        /// </summary>
        High = 1,
        Medium = 2,
        Low = 3
    }




    #region LOG

    /// <summary>
    /// Enumerator that defines the important level of verbosity of a given logged message
    /// </summary>
    public enum LogPriority
    {
        /// <summary>
        /// A higher number means more verbose logging.
        /// </summary>
        Normal = 1,
        Intermediate = 2,
        Full = 3,
        Trace = 4,
        Low = Normal,
        LOW_LEVEL = Normal,
        Core = Normal,
        Standard = Normal,
        Information = Normal,
        Info = Normal,
        INFO = Normal,
        HIGH_LEVEL = Intermediate,
        Heavy = Full,
        Debug = Trace,
        DEV = Trace,
        vDev = 5
    }

    #endregion
}
