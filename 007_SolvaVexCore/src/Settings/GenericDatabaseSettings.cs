using SolvaVex.Core.Logger;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Xml.Serialization;
using SolvaVex.Core.Constructs;
using SolvaVex.Core.SQL;
using SolvaVex.Core.Utilities;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace SolvaVex.Core.Settings
{
    /// <summary>
    /// Settings store that serializes through Utils.Serialize. The location is passed on every call
    /// and copied into fields, so one instance can serve several tables. Calls on a shared instance
    /// must not overlap, because each call reassigns the fields the private methods read.
    /// </summary>
    public class GenericDatabaseSettings
    {
        #region Private Members
        private string SettingsDBConString = "";
        private string SettingsTableName = "Settings";
        private string SettingsColumnName = "SettingsXML";
        private string WhereClause = "";
        private string EncryptionPassword = "";
        #endregion
        #region Public Methods
        /// <summary>
        /// Returns default(T) (null for classes) when the value is null, the connection fails or
        /// anything throws, and callers cannot tell these cases apart. Unlike the JSON store, no
        /// defaults are written here.
        /// </summary>
        public T GetSettingsContruct<T>(string _SettingsDBConString, string _SettingsTableName, string _SettingsColumnName,
            string _WhereClause = "", string _EncryptionPassword = "")
        {
            try
            {
                // The private methods take no location arguments, so these fields must be set
                // before calling them.
                SettingsDBConString = _SettingsDBConString;
                SettingsTableName = _SettingsTableName;
                SettingsColumnName = _SettingsColumnName;
                WhereClause = _WhereClause;
                EncryptionPassword = _EncryptionPassword;
                return DeserializeSettings<T>();
            }
            catch (Exception e)
            {
                Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
            return default(T);
        }
        /// <summary>
        /// Same field handoff as GetSettingsContruct. Returns false on any failure, including a
        /// connection that could not be opened.
        /// </summary>
        public bool SaveSettingsConstruct<T>(T MySettings, string _SettingsDBConString, string _SettingsTableName, string _SettingsColumnName,
            string _WhereClause = "", string _EncryptionPassword = "")
        {
            try
            {
                SettingsDBConString = _SettingsDBConString;
                SettingsTableName = _SettingsTableName;
                SettingsColumnName = _SettingsColumnName;
                WhereClause = _WhereClause;
                EncryptionPassword = _EncryptionPassword;
                return SerializeSettings<T>(MySettings);
            }
            catch (Exception e)
            {
                Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
            return false;
        }
        #endregion

        #region Private Methods
        private bool SerializeSettings<T>(T toSerialize)
        {
            try
            {
                string Serilized = Utils.Serialize<T>(toSerialize);
                string SavedString = Serilized;
                // A null or empty password stores plain serialized text. GetSettingsContruct must
                // be given the same password to read it back.
                if (!string.IsNullOrEmpty(EncryptionPassword))
                {
                    SavedString = StringEncryption.Encrypt(Serilized, EncryptionPassword);
                }
                SQLClientInterface dbi = new SQLClientInterface(SettingsDBConString, true, false); //Setup a connection based upon the connection string and pooling parameters
                if (dbi.TestConnection(true)) //Test the connection, will automatically re open connection if connection is closed.
                {
                    object returnValue;
                    // The current value decides between insert and update. A null result means no
                    // stored value; an insert cannot take the where clause, so with one the row it
                    // names is updated, and the save fails when no row matches.
                    if (dbi.Query_Returning_Single_Value(out returnValue, "Select top 1 " + SettingsColumnName +
                        " FROM " + SettingsTableName + (string.IsNullOrEmpty(WhereClause) ? "" : " WHERE " + WhereClause)
                        , CommandType.Text, true)) //Get existing Setting Column if exists
                    {
                        // The value goes in as a parameter, so no escaping is needed. Table,
                        // column and where clause are concatenated as given.
                        dbi.ADD_New_Parameter("@ValueToSave", SqlDbType.NVarChar, SavedString, ParameterDirection.Input, true);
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
                    Log.LogError("Could not Connect to Settings Database", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                }
            }
            catch (Exception e)
            {
                Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
            return false;
        }
        private T DeserializeSettings<T>()
        {
            try
            {
                SQLClientInterface dbi = new SQLClientInterface(SettingsDBConString, true, false); //Setup a connection based upon the connection string and pooling parameters
                if (dbi.TestConnection(true)) //Test the connection, will automatically re open connection if connection is closed.
                {
                    object returnValue;
                    if (dbi.Query_Returning_Single_Value(out returnValue, "Select top 1 " + SettingsColumnName +
                        " FROM " + SettingsTableName + (string.IsNullOrEmpty(WhereClause) ? "" : " WHERE " + WhereClause)
                        , CommandType.Text, true)) //Get existing Setting Column if exists
                    {
                        // A null value returns default(T) and writes nothing. An empty string is
                        // not treated as null and goes on to Utils.Deserialize.
                        if (returnValue == null)  //Null Setting return null.
                        {
                            return default(T);
                        }
                        else //Returned a current setting, so deserialize it.
                        {
                            // Decryption comes before deserializing, the reverse of the save
                            // order.
                            if (!string.IsNullOrEmpty(EncryptionPassword)) //If an encryption key is set decrypt and return
                            {
                                string Decryptedstring = StringEncryption.Decrypt(returnValue.ToString(), EncryptionPassword);
                                return Utils.Deserialize<T>(Decryptedstring);
                            }

                            return Utils.Deserialize<T>(returnValue.ToString());
                        }

                    }
                }
                else
                {
                    Log.LogError("Could not Connect to Settings Database", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                }
            }
            catch (Exception e)
            {
                Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
            return default(T);

        }
        #endregion
    }
}
