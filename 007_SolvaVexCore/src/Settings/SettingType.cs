using VideoOS.ConfigurationAPI;
using VideoOS.Platform.SDK.Proxy.Config._2018._09;
using VideoOS.Platform.Messaging;
using System.Windows.Forms;
using SolvaVex.Core.Utilities;

namespace SolvaVex.Core.Settings
{
    #region System Settings

    /// <summary>
    /// Enumerator used for supporting different types available form the configuration value field
    /// </summary>
    public enum SettingType
    {
        /// <summary>
        /// Values are implicit by position, OfString = 0 to OfImage = 2. Reordering changes any
        /// value stored as a number.
        /// </summary>
        OfString,
        OfLong,
        OfImage
    }

    #endregion System Settings
}
