using System;
using System.Data.SqlClient;
using SolvaVex.Core.Constructs;
using SolvaVex.Core.SQL;
using SolvaVex.Core.Utilities;

namespace SolvaVex.Core.Settings
{
    /// <summary>
    /// Settings store for one object type T, kept as Newtonsoft.Json text in a single column.
    /// Unlike GenericDatabaseSettings, the location is fixed once at construction.
    /// </summary>
    public class GenericDatabaseSettings_JSON<T>
    {
        #region Private Members
        /// <summary>
        /// This is written to the database and handed back when the stored column is null or empty,
        /// so the first read seeds the row.
        /// </summary>
        private T DefaultSettings;
        private string SettingsDBConString = "";
        private string SettingsTableName = "Settings";
        private string SettingsColumnName = "SettingsJSON";
        private string WhereClause = "";
        private string EncryptionPassword = "";
        #endregion
        #region Public Methods
        public string SettingsObjectName { get; set; }
        public GenericDatabaseSettings_JSON(T _DefaultSettings, string _SettingsDBConString, string _SettingsTableName, string _SettingsColumnName,
            string _WhereClause = "", string _EncryptionPassword = "", string Name = "")
        {
            SettingsObjectName = Name;
            SettingsDBConString = _SettingsDBConString;
            SettingsTableName = _SettingsTableName;
            SettingsColumnName = _SettingsColumnName;
            WhereClause = _WhereClause;
            EncryptionPassword = _EncryptionPassword;
            DefaultSettings = _DefaultSettings;
        }
        /// <summary>
        /// Gets the Settings Construct from the Database. Makes up to 3 attempts before failing out. 1000ms Wait between attempts.
        /// </summary>
        /// <param name="SettingsObject">Stucture to recieve the Settings from the Database.</param>
        public bool GetSettingsContruct(out T SettingsObject)
        {
            // Only exceptions that escape DeserializeSettings cause a retry. It catches its own,
            // so a false from it (no connection, query failed) is returned at once.
            int tries = 0;
            while (true)
            {
                try
                {

                    return DeserializeSettings(out SettingsObject, DefaultSettings);

                }
                catch (Exception e)
                {
                    tries++;
                    Logger.Log.LogError(e, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
                    // Three attempts in all with 1000 ms between them, so at most about 2 seconds
                    // of waiting.
                    if (tries < 3)
                    {
                        // A new, never-signalled event, so WaitOne always waits the full 1000 ms.
                        new System.Threading.ManualResetEvent(false).WaitOne(1000);
                        continue;
                    }
                    break;
                }
            }

            SettingsObject = default(T);
            return false;
        }
        /// <summary>
        /// Saves the settings construct to the Database as a JSON object.
        /// </summary>
        public bool SaveSettingsConstruct(T MySettings)
        {
            try
            {
                return SerializeSettings(MySettings);

            }
            catch (Exception e)
            {
                Logger.Log.LogError(e, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
            return false;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Serializes the Setting Class Object to the Database as a JSON object
        /// </summary>
        private bool SerializeSettings(T toSerialize)
        {
            try
            {
                string ToSerilizeToJson = Newtonsoft.Json.JsonConvert.SerializeObject(toSerialize);
                string SavedString = ToSerilizeToJson;
                // A null or empty password stores the JSON as plain text. Reads must be given the
                // same password that was used here.
                if (!string.IsNullOrEmpty(EncryptionPassword))
                {
                    SavedString = StringEncryption.Encrypt(ToSerilizeToJson, EncryptionPassword);
                }
                SQLClientInterface dbi = new SQLClientInterface(SettingsDBConString, true, false); //Setup a connection based upon the connection string and pooling parameters
                if (dbi.TestConnection(true)) //Test the connection, will automatically re open connection if connection is closed.
                {
                    object returnValue;
                    // The current value decides the statement. A null result leads to an insert
                    // when there is no where clause; any other result, including an empty string,
                    // leads to an update, and so does a where clause, which an insert cannot take.
                    // The update fails when no row matches the where clause.
                    if (dbi.Query_Returning_Single_Value(out returnValue, "Select top 1 " + SettingsColumnName +
                            " FROM " + SettingsTableName + (string.IsNullOrEmpty(WhereClause) ? "" : " WHERE " + WhereClause)
                            , System.Data.CommandType.Text, true)) //Get existing Setting Column if exists
                    {
                        // The value goes in as a parameter, so the JSON text needs no escaping.
                        // Table, column and where clause are concatenated exactly as given.
                        dbi.ADD_New_Parameter("@ValueToSave", System.Data.SqlDbType.NVarChar, SavedString, System.Data.ParameterDirection.Input, true);
                        if (returnValue == null && string.IsNullOrEmpty(WhereClause))  //Null Setting.
                        {
                            object rowId;
                            if (dbi.Insert("Insert Into " + SettingsTableName + " ( " + SettingsColumnName + " ) " +
                                           "VALUES (@ValueToSave) "
                                    , out rowId))
                            {
                                return true;
                            }
                        }
                        else //Returned a current setting, or the where clause names the row, so update it.
                        {
                            if (dbi.Non_Query("Update " + SettingsTableName + " " +
                                             "SET " + SettingsColumnName + " = @ValueToSave " + (string.IsNullOrEmpty(WhereClause) ? "" : " WHERE " + WhereClause +
                                             "; IF @@ROWCOUNT = 0 RAISERROR('No settings row matches the where clause', 16, 1)")))
                            {
                                return true;
                            }
                        }
                    }
                }
                else //Could Not Connect To DB
                {
                    Logger.Log.LogError("Could not Connect to Settings Database", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
                }
            }
            catch (Exception e)
            {
                Logger.Log.LogError(e, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
            return false;
        }
        /// <summary>
        /// Deserialize the Setting JSON object in the Database into the Setting Class.
        /// </summary>
        private bool DeserializeSettings(out T SettingsObject, T DefaultSettings)
        {
            try
            {
                SQLClientInterface dbi = new SQLClientInterface(SettingsDBConString, true, false); //Setup a connection based upon the connection string and pooling parameters
                if (dbi.TestConnection(true)) //Test the connection, will automatically re open connection if connection is closed.
                {
                    object returnValue;
                    if (dbi.Query_Returning_Single_Value(out returnValue, "Select top 1 " + SettingsColumnName +
                            " FROM " + SettingsTableName + (string.IsNullOrEmpty(WhereClause) ? "" : " WHERE " + WhereClause)
                            , System.Data.CommandType.Text, true)) //Get existing Setting Column if exists
                    {
                        // Null or empty stored text seeds the database with the defaults and
                        // returns them without parsing.
                        if (returnValue == null || string.IsNullOrEmpty(returnValue.ToString())) //Returned setting was null save the default setting
                        {
                            if (SerializeSettings(DefaultSettings))
                            {
                                SettingsObject = DefaultSettings;
                                return true;
                            }
                            // The defaults could not be saved: hand them back and report the failure.
                            SettingsObject = DefaultSettings;
                            return false;
                        }
                        // Decryption comes before JSON parsing, mirroring SerializeSettings, which
                        // encrypts after serializing.
                        if (!string.IsNullOrEmpty(EncryptionPassword)) //If an encryption key is set decrypt and return
                        {
                            string Decryptedstring = StringEncryption.Decrypt(returnValue.ToString(), EncryptionPassword);
                            SettingsObject = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(Decryptedstring);
                            return true;
                        }
                        // A stored JSON null literal yields default(T) and still returns true.
                        SettingsObject = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(returnValue.ToString()); //If there is no encryption key return decode the string
                        return true;
                    }
                }
                else
                {
                    Logger.Log.LogError("Could not Connect to Settings Database", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
                }
            }
            catch (Exception e)
            {
                Logger.Log.LogError(e, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
            SettingsObject = default(T);
            return false;
        }
        #endregion
    }
}
