/*
 * Keeps a static registry of named settings groups, each a SettingsObject tied to one database
 * connection, table, column and optional where clause and encryption password.
 * InitialiseSettingsObject must run for a group name before the other calls can use that name. The
 * other public methods look the group up by name and return a failure value when it is missing:
 * false, the caller's default, null or an empty dictionary. Reads use the in-memory list loaded at
 * construction or on reload. Every write changes that list and then saves the whole list back
 * through SettingsObject.SaveSettings. Errors are logged and turned into these return values
 * rather than thrown.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ServiceProcess;

namespace SolvaVex.Core.Settings
{    
    /// <summary>
    /// Shared by every caller in the process. All lookups use List.Find on SettingsGroupName, which
    /// returns the first match. Group names stay unique only because InitialiseSettingsObject
    /// removes any older entry with the same name before adding the new one.
    /// </summary>
    public static class DBComplexSettings
    {
        /// <summary>
        /// Holds the SettingsObject instances created by InitialiseSettingsObject, in the order
        /// they were added.
        /// </summary>
        static List<SettingsObject> SettingsObjectList = new List<SettingsObject>();
        /// <summary>
        /// Closes each registered group, which drops its loaded settings, and then empties and
        /// releases the registry itself. A failure partway through is logged, and the loop stops at
        /// that group.
        /// </summary>
        public static void Close()
        {
            try
            {
                foreach (SettingsObject SO in SettingsObjectList)
                {
                    SO.Close();
                }
                SettingsObjectList.Clear();
                SettingsObjectList = null;
            }
            catch (Exception ex)
            {
                Logger.Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
        }
        /// <summary>
        /// Returns false both for an unknown name and for a group whose constructor failed. A
        /// caller cannot tell these two cases apart from the result alone.
        /// </summary>
        public static bool IsInitialised(string SettingsObjectName)
        {
            try
            {
                SettingsObject found = SettingsObjectList.Find(X => X.SettingsGroupName == SettingsObjectName);
                if (found != null)
                {
                    return found.IsInitialised;
                }

            }
            catch (Exception ex)
            {
                Logger.Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }

            return false;
        }
        /// <summary>
        /// Builds a new SettingsObject, which loads the settings from the database straight away,
        /// and adds it even when that load failed. The return value reports whether loading
        /// succeeded. The optional where clause and password default to empty strings and are
        /// passed through unchanged.
        /// </summary>
        public static bool InitialiseSettingsObject(string SettingsObjectName, string _SettingsDBConString, string _SettingsTableName, string _SettingsColumnName, string _WhereClause = "", string _EncryptionPassword = "")
        {

            try
            {
                SettingsObject found = SettingsObjectList.Find(X => X.SettingsGroupName == SettingsObjectName);
                // Re-initialising a name replaces the old group entirely, so any in-memory changes
                // on the old object are discarded.
                if (found != null)
                {
                    SettingsObjectList.Remove(found);
                    found = null;
                }

                SettingsObject so = new SettingsObject(SettingsObjectName, _SettingsDBConString, _SettingsTableName, _SettingsColumnName, _WhereClause, _EncryptionPassword);
                SettingsObjectList.Add(so);
                return so.IsInitialised;
            }
            catch (Exception ex)
            {
                Logger.Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);

            }
            return false;
        }

        /// <summary>
        /// Reloads one group from the database. It returns false when the name is unknown or when
        /// the reload itself reports failure.
        /// </summary>
        public static bool RefreshSettings(string SettingsObjectName)
        {
            try
            {                
                SettingsObject found = SettingsObjectList.Find(X => X.SettingsGroupName == SettingsObjectName);
                if (found != null)
                {
                    return found.ReloadSettingsObjectData();
                }

            }
            catch (Exception ex)
            {
                Logger.Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
            return false;
        }

        /// <summary>
        /// Looks the value up in memory only and never goes to the database. When the group exists
        /// but the name does not, the default is written as a new setting and saved before it is
        /// returned. For example, GetSettingValue("App", "Timeout", 30) on a group without
        /// "Timeout" adds Timeout = 30 with the given UserEditable flag, persists it, and returns
        /// 30.
        /// </summary>
        public static T GetSettingValue<T>(string SettingsObjectName, string Name, T DefaultValue, bool UserEditable = true)
        {
            try
            {
                SettingsObject found = SettingsObjectList.Find(X => X.SettingsGroupName == SettingsObjectName);
                if (found == null)
                {
                    Logger.Log.LogError("Settings Object could not be found: " + SettingsObjectName, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
                    return DefaultValue;
                }
                Constructs.InternalNameValuePair pair = found.ListOfSettings.SettingsList.Find(X => X.Name == Name);
                if (pair == null)
                {
                    // The save result is ignored here. The default is returned whether or not the
                    // write to the database succeeded.
                    SetSettingValue(SettingsObjectName, Name, DefaultValue, UserEditable);
                    return DefaultValue;
                }
                try
                {
                    // This is a plain cast, not a conversion. A boxed int 5 requested with T =
                    // long throws InvalidCastException, and a boxed long requested as int fails
                    // the same way. The failure is logged with the setting name and stored value,
                    // and execution falls through to return DefaultValue.
                    return (T)pair.Value;
                }
                catch (Exception ex)
                {
                    Logger.Log.LogError(ex.ToString() + " Type of Setting:" + typeof(T).ToString() + "Setting Name: " + Name, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
                    Logger.Log.LogError(ex, pair.Value, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.LogError(ex.ToString() + " Type of Setting:" + typeof(T).ToString() + "Setting Name: " + Name, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
            return DefaultValue;
        }

        /// <summary>
        /// The public entry point for a single write. It resolves the group by name and delegates
        /// to the private overload, which also persists the change.
        /// </summary>
        public static bool SetSettingValue(string SettingsObjectName, string Name, Object Value, bool UserEditable = true)
        {
            try
            {
                SettingsObject found = SettingsObjectList.Find(X => X.SettingsGroupName == SettingsObjectName);
                if (found == null)
                {
                    Logger.Log.LogError("Settings Object could not be found: " + SettingsObjectName, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
                    return false;
                }

                return SetSettingValue(found, Name, Value, UserEditable);
            }
            catch (Exception ex)
            {
                Logger.Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
            return false;
        }

        /// <summary>
        /// Reloads the group from the database first, so the result reflects stored values rather
        /// than unsaved in-memory edits. Only pairs returned by GetUserEditableList are exposed,
        /// converted to a dynamic object by Utilities.Utils.GetDynamicObject.
        /// </summary>
        public static dynamic GetSettingsBindingObject(string SettingsObjectName)
        {
            try
            {
                SettingsObject found = SettingsObjectList.Find(X => X.SettingsGroupName == SettingsObjectName);
                if (found == null)
                {
                    Logger.Log.LogError("Settings Object could not be found: " + SettingsObjectName, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
                    return false;
                }
                found.ReloadSettingsObjectData();
                return Utilities.Utils.GetDynamicObject(found.ListOfSettings.GetUserEditableList());
            }
            catch (Exception ex)
            {
                Logger.Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
            return null;
        }
        /// <summary>
        /// Returns a fresh empty CustomDictionary, never null, when the group is missing or an
        /// error occurs. Otherwise it reloads from the database and builds the dictionary from the
        /// user-editable pairs only.
        /// </summary>
        public static SolvaVex.Core.Utilities.CustomDictionary GetSettingsBindingDictionary(string SettingsObjectName)
        {
            Utilities.CustomDictionary dynDictionary = new Utilities.CustomDictionary();
            try
            {
                SettingsObject found = SettingsObjectList.Find(X => X.SettingsGroupName == SettingsObjectName);
                if (found == null)
                {
                    Logger.Log.LogError("Settings Object could not be found: " + SettingsObjectName, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
                    return dynDictionary;
                }
                found.ReloadSettingsObjectData();
                return Utilities.Utils.GetDynamicDictionary(found.ListOfSettings.GetUserEditableList());
            }
            catch (Exception ex)
            {
                Logger.Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
            return dynDictionary;
        }
        /// <summary>
        /// Writes each key/value the dynamic object enumerates, so it must yield items with Key and
        /// Value members. Each write saves the whole group separately, so n entries cause n saves.
        /// The loop stops at the first failed write, and entries written before that point stay
        /// saved.
        /// </summary>
        public static bool SetSettingsBindingObject(string SettingsObjectName, dynamic SettingsBindingObject)
        {
            try
            {
                SettingsObject found = SettingsObjectList.Find(X => X.SettingsGroupName == SettingsObjectName);
                if (found == null)
                {
                    Logger.Log.LogError("Settings Object could not be found: " + SettingsObjectName, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
                    return false;
                }

                // RP.Key and RP.Value are resolved at run time. Iterating an object without those
                // members throws here, and the exception is logged and reported as false.
                foreach (dynamic RP in SettingsBindingObject)
                {
                    if (!SetSettingValue(found, RP.Key, RP.Value))
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
            return false;
        }
        /// <summary>
        /// Does the same as SetSettingsBindingObject for a typed dictionary. Keys not yet present
        /// are created with UserEditable = true, because the default is used.
        /// </summary>
        public static bool SetSettingsBindingDictionary(string SettingsObjectName, SolvaVex.Core.Utilities.CustomDictionary SettingsBindingObject)
        {
            try
            {
                SettingsObject found = SettingsObjectList.Find(X => X.SettingsGroupName == SettingsObjectName);
                if (found == null)
                {
                    Logger.Log.LogError("Settings Object could not be found: " + SettingsObjectName, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
                    return false;
                }

                foreach (KeyValuePair<string, Object> RP in SettingsBindingObject)
                {
                    if (!SetSettingValue(found, RP.Key, RP.Value))
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
            return false;
        }

        /// <summary>
        /// Adds a new pair or overwrites the value of an existing one. The UserEditable flag is
        /// applied only when the pair is created; an existing pair keeps its current flag. If the
        /// save fails, the in-memory change is kept and the method returns false, so memory and
        /// database can differ until the next reload.
        /// </summary>
        static bool SetSettingValue(SettingsObject ExistingObject, string Name, Object Value, bool UserEditable = true)
        {
            try
            {
                if (ExistingObject == null)
                {
                    Logger.Log.LogError("Settings Object could not be found.", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
                    return false;
                }
                // Matching by name is exact and case-sensitive, since it uses string equality.
                Constructs.InternalNameValuePair pair = ExistingObject.ListOfSettings.SettingsList.Find(X => X.Name == Name);
                if (pair == null)
                {
                    pair = new Constructs.InternalNameValuePair
                    {
                        Name = Name,
                        Value = Value,
                        UserEditable = UserEditable

                    };
                    ExistingObject.ListOfSettings.SettingsList.Add(pair);
                }
                else
                {
                    pair.Value = Value;
                }
                return SaveSettings(ExistingObject);
            }
            catch (Exception ex)
            {
                Logger.Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
            return false;
        }

        /// <summary>
        /// Wraps the instance save so any exception is logged and returned as false.
        /// </summary>
        static bool SaveSettings(SettingsObject _ExistingObject)
        {
            try
            {
                return _ExistingObject.SaveSettings();
            }
            catch (Exception ex)
            {
                Logger.Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
            return false;
        }
    }

    /// <summary>
    /// Holds one settings group: the connection details it was created with and the list of
    /// name/value pairs loaded from the database. Loading and saving both go through its own
    /// GenericDatabaseSettings instance with the same table, column, where clause and password.
    /// </summary>
    public class SettingsObject
    {
        /// <summary>
        /// Set to true only after the constructor's load finishes without an exception.
        /// </summary>
        public bool IsInitialised = false;
        public string SettingsGroupName = "";
        /// <summary>
        /// The in-memory copy that reads and writes work against. It stays in memory until
        /// SaveSettings writes it out or a reload replaces it.
        /// </summary>
        public Constructs.SPLocalSettings2 ListOfSettings = new Constructs.SPLocalSettings2();

        string SettingsDBConString = "";
        /// <summary>
        /// These defaults are always overwritten by the constructor with the caller's arguments,
        /// even when those arguments are empty strings.
        /// </summary>
        string SettingsTableName = "SVRSettings";
        string SettingsColumnName = "SettingsXML";
        string WhereClause = "";
        string EncryptionPassword = "";

        GenericDatabaseSettings DBSettingsInstance = new GenericDatabaseSettings();


        /// <summary>
        /// Loads the settings immediately. When the database returns no construct, an empty list is
        /// used instead, and the object still counts as initialised. Only an exception leaves
        /// IsInitialised false.
        /// </summary>
        public SettingsObject(string SettingsObjectName, string _SettingsDBConString, string _SettingsTableName, string _SettingsColumnName, string _WhereClause = "", string _EncryptionPassword = "")
        {
            try
            {
                SettingsDBConString = _SettingsDBConString;
                SettingsTableName = _SettingsTableName;
                SettingsColumnName = _SettingsColumnName;
                WhereClause = _WhereClause;
                SettingsGroupName = SettingsObjectName;
                EncryptionPassword = _EncryptionPassword;
                ListOfSettings = new Constructs.SPLocalSettings2();
                DBSettingsInstance = new GenericDatabaseSettings();
                ListOfSettings = DBSettingsInstance.GetSettingsContruct<Constructs.SPLocalSettings2>(_SettingsDBConString, _SettingsTableName, _SettingsColumnName, _WhereClause, _EncryptionPassword);
                // Guarantees that SettingsList is non-null, so that Find and Add in the registry
                // methods can work on a group that has no stored settings yet.
                if (ListOfSettings == null)
                {
                    ListOfSettings = new Constructs.SPLocalSettings2
                    {
                        SettingsList = new List<Constructs.InternalNameValuePair>()
                    };
                }
                IsInitialised = true;
            }
            catch (Exception ex)
            {
                Logger.Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
                IsInitialised = false;
            }
        }

        /// <summary>
        /// Releases the database helper and the settings list. After this, SaveSettings and
        /// ReloadSettingsObjectData throw internally, log the error and return false.
        /// </summary>
        public void Close()
        {
            try
            {
                DBSettingsInstance = null;
                ListOfSettings.SettingsList.Clear();
                ListOfSettings = null;
            }
            catch (Exception ex)
            {
                Logger.Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
        }

        public bool ReloadSettingsObjectData()
        {
            try
            {
                // Replaces the whole list, so pairs added in memory but not saved are lost. A read
                // that fails or finds no value keeps the current list.
                ListOfSettings = DBSettingsInstance.GetSettingsContruct<Constructs.SPLocalSettings2>(SettingsDBConString, SettingsTableName, SettingsColumnName, WhereClause, EncryptionPassword) ?? ListOfSettings;
                // Reached only when both the fresh read and the current list are null. It falls
                // back to an empty list so that later lookups have something to search.
                if (ListOfSettings == null)
                {
                    ListOfSettings = new Constructs.SPLocalSettings2
                    {
                        SettingsList = new List<Constructs.InternalNameValuePair>()
                    };
                }
                // Returns true even when the read returned null and the previous list was kept, so
                // true does not mean new data was loaded.
                return true;
            }
            catch (Exception ex)
            {
                Logger.Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
            return false;
        }
        /// <summary>
        /// Writes the entire current list back in one call, not just the changed pair. The result
        /// is whatever GenericDatabaseSettings.SaveSettingsConstruct reports, or false when it
        /// throws.
        /// </summary>
        public bool SaveSettings()
        {
            try
            {
                return DBSettingsInstance.SaveSettingsConstruct<Constructs.SPLocalSettings2>(ListOfSettings, SettingsDBConString, SettingsTableName, SettingsColumnName, WhereClause, EncryptionPassword);
            }
            catch (Exception ex)
            {
                Logger.Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
            return false;
        }
    }
}
