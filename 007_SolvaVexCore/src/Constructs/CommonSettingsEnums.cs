using System.Text;

namespace SolvaVex.Core.Constructs
{
    #region Core Common Settings
    /// <summary>
    /// Values are implicit by position: PluginId = 0 through ClientMipName = 12. Inserting or
    /// reordering members changes any value stored as a number.
    /// </summary>
    public enum CoreCommonSettings
    {
        /// <summary>
        /// Gets the plugin unique identifier.
        /// </summary>
        /// <value>The plugin unique identifier.</value>
        PluginId,

        /// <summary>
        /// Identify the Plugin's administration capabilities
        /// </summary>
        PluginAdminNodeName,

        /// <summary>
        /// Plugin's Smart Client Camera Window tab label 
        /// </summary>
        PluginScLiveVideoName,

        /// <summary>
        /// Gets the name of the live list.
        /// </summary>
        /// <value>The name of the live list.</value>
        PluginScLiveListName,

        /// <summary>
        /// Gets the plugin WebSocket name.
        /// </summary>
        /// <value>The name of the WS.</value>
        PluginScWsName,

        /// <summary>
        /// Gets the Plugin SQLite DB Connection string identifier.
        /// </summary>        
        PluginSbDbConstringId,

        /// <summary>
        /// Gets the Plugin's Model SQLite DB connection string identifier.
        /// </summary>        
        PluginSbDbModelConstringId,

        /// <summary>
        /// Gets the users per Role name.
        /// </summary>
        /// <value>The users per role identifier.</value>
        UsersPerRoleId,

        /// <summary>
        /// Gets the SP database name.
        /// </summary>
        /// <value>The SP database name.</value>
        SpDbName,

        /// <summary>
        /// The SolvaVex SQL database connection string.
        /// </summary>
        SpDbConString,
        
        /// <summary>
        /// The client database connection string.
        /// </summary>
        ClientDbConstring,

        /// <summary>
        /// The client database name.
        /// </summary>
        ClientDbName,

        /// <summary>
        /// The client MIP name.
        /// </summary>
        ClientMipName
    }

    /// <summary>
    /// Implicit values: SiteLicense = 0, DeviceCountWithExpiry = 1, DeviceDays = 2.
    /// </summary>
    public enum SPLicenseType
    {
        SiteLicense,

        DeviceCountWithExpiry,

        DeviceDays
    }

    /// <summary>
    /// The values are Windows code page numbers, so a member can be cast and passed to
    /// Encoding.GetEncoding(int).
    /// </summary>
    public enum EncodingType
    {
        Utf8 = 65001,
        Utf16 = 1200,
        Ascii = 20127
    }

    /// <summary>
    /// Implicit values start at 0, so the member order matters.
    /// </summary>
    public enum MIPMessagingType
    {
        MIP_Message_Communication_External,
        MIP_Messaging_Internal
    }

    public enum MIPMessagingDirection
    {
        Bi_Directional,
        Outgoing
    }


    #endregion
}
