using SolvaVex.Core.Logger;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Data.SqlClient;
using System.Reflection;
using SolvaVex.Core.Constructs;
using SolvaVex.Core.SQL;
using SolvaVex.Core.Utilities;

namespace SolvaVex.Core.Settings
{
    /// <summary>
    /// Static front over one shared GenericDatabaseSettings. The whole process shares MySettings: a
    /// list of name/value pairs saved as one serialized SPLocalSettings2 object in a single column.
    /// </summary>
    public static class DBSimpleSettings
    {
        /// <summary>
        /// The static constructor runs before any member is used, so SettingsInstance is set before
        /// InitialiseSettings, ReloadSettings or SaveSettings reads it.
        /// </summary>
        static DBSimpleSettings()
        {
            if (SettingsInstance == null)
            {
                SettingsInstance = new GenericDatabaseSettings();
            }
        }
        /// <summary>
        /// These hold the location last passed to InitialiseSettings. ReloadSettings and
        /// SaveSettings reuse them, so calling those first uses the empty connection string.
        /// </summary>
        static string SettingsDBConString = "";
        static string SettingsTableName = "SVRSettings";
        static string SettingsColumnName = "SettingsXML";
        static string WhereClause = "";
        static string EncryptionPassword = "";
        public static SolvaVex.Core.Constructs.SPLocalSettings2 MySettings = null;
        static GenericDatabaseSettings SettingsInstance = null;
        #region Public Members
        public static bool IsInitialised = false;
        /// <summary>
        /// Used to initialite the local client settings.
        /// </summary>
        public static bool InitialiseSettings(string _SettingsDBConString, string _SettingsTableName, string _SettingsColumnName,
            string _WhereClause = "", string _EncryptionPassword = "")
        {
            try
            {               
                // The fields are stored before the read so that later saves and reloads target the
                // same table, column and row even when this read returns nothing.
                SettingsDBConString = _SettingsDBConString;
                SettingsTableName = _SettingsTableName;
                SettingsColumnName = _SettingsColumnName;
                WhereClause = _WhereClause;
                EncryptionPassword = _EncryptionPassword;
                MySettings = SettingsInstance.GetSettingsContruct<SolvaVex.Core.Constructs.SPLocalSettings2>(SettingsDBConString
                    , _SettingsTableName, _SettingsColumnName, _WhereClause, EncryptionPassword);
                // A null result, from a missing value or a read that failed inside
                // GetSettingsContruct, becomes an empty list. After a true return MySettings is
                // never null.
                if (MySettings == null)
                {
                    MySettings = new SolvaVex.Core.Constructs.SPLocalSettings2() { SettingsList = new List<InternalNameValuePair>() };
                }
                // This is set even when the stored value was missing or unreadable. It means
                // MySettings is usable, not that the database was reached.
                IsInitialised = true;
                return true;
            }
            catch (Exception e)
            {
                Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
            return false;
        }
        /// <summary>
        /// Used to refresh the local client settings from the database.
        /// </summary>
        public static bool ReloadSettings()
        {
            try
            {
                // This replaces MySettings wholesale, so in-memory changes that were not saved are
                // dropped. A read that fails or finds no value keeps the current settings, so the
                // next save does not overwrite the stored ones with an empty list.
                MySettings = SettingsInstance.GetSettingsContruct<SolvaVex.Core.Constructs.SPLocalSettings2>(SettingsDBConString
                    , SettingsTableName, SettingsColumnName, WhereClause, EncryptionPassword) ?? MySettings;
                if (MySettings == null)
                {
                    MySettings = new SolvaVex.Core.Constructs.SPLocalSettings2() { SettingsList = new List<InternalNameValuePair>() };
                }
                IsInitialised = true;
                return true;
            }
            catch (Exception e)
            {
                Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
            return false;
        }
        /// <summary>
        /// Extracts a setting value. Returns local setting. If setting is null or if an error occurs will return the default value passed in.
        /// </summary>
        /// <typeparam name="T">Type that the setting object should be cast to.</typeparam>
        /// <param name="UserEditable">Can this setting be edited by the end user via the client Preferences UI.</param>
        public static T GetSettingValue<T>(string Name, T DefaultValue, bool UserEditable = true)
        {
            try
            {
                // Names match exactly and case-sensitively. If a name appears twice, Find returns
                // the first.
                InternalNameValuePair setting = MySettings.SettingsList.Find(X => X.Name == Name);
                // A missing name is saved with the default, so the first read of a new name also
                // writes it to the database. With UserEditable true it then shows in the
                // preferences bindings.
                if (setting == null)
                {
                    SetSettingValue(Name, DefaultValue, UserEditable);
                    return DefaultValue;
                }
                else
                {
                    try
                    {
                        // This is an unboxing cast, not a conversion: a boxed int read as long
                        // throws here and the default is returned.
                        return (T)setting.Value;
                    }
                    catch (Exception e)
                    {
                        Log.LogError(e.ToString() + " Type of Setting:" + typeof(T).ToString() + "Setting Name: " + Name, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                        Log.LogError(e, setting.Value, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogError(e.ToString() + " Type of Setting:" + typeof(T).ToString() + "Setting Name: " + Name, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);

            }
            // Reached when the cast fails or MySettings is still null. In those cases nothing is
            // saved.
            return DefaultValue;
        }
        /// <summary>
        /// Extracts a setting value. Returns local setting. If setting is null or if an error occurs will return the default value of the type.
        /// </summary>
        /// <typeparam name="T">Type that the setting object should be cast to.</typeparam>
        public static T GetSettingValue<T>(string Name)
        {
            try
            {
                InternalNameValuePair setting = MySettings.SettingsList.Find(X => X.Name == Name);
                // Unlike the overload above, a missing name is not stored. The result is
                // default(T): null for reference types, zero for numbers.
                if (setting != null)
                {
                    return (T)setting.Value;
                }
            }
            catch (Exception e)
            {
                Log.LogError((e == null ? null : e.ToString()) + "Setting: " + Name, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);

            }
            return default(T);
        }
        /// <summary>
        /// Sets a local setting value and then triggers a save to the database.
        /// </summary>
        /// <param name="Name">The name of the setting object you want to save.</param>
        /// <param name="Value">The value you want to save.</param>
        /// <param name="UserEditable">Can this setting be edited by the end user via the client Preferences UI.</param>
        public static bool SetSettingValue(string Name, object Value, bool UserEditable = true)
        {
            try
            {
                InternalNameValuePair setting = MySettings.SettingsList.Find(X => X.Name == Name);
                // An existing entry keeps its original UserEditable flag. Only a new entry takes
                // the argument.
                if (setting != null)
                {
                    setting.Value = Value;
                }
                else
                {
                    setting = new InternalNameValuePair()
                    {
                        Name = Name,
                        Value = Value,
                        UserEditable = UserEditable
                    };
                    MySettings.SettingsList.Add(setting);
                }
                // Each call saves the whole object, so five changes mean five database writes. The
                // in-memory change stays even when this save returns false.
                return SaveSettings();
            }
            catch (Exception e)
            {
                Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);

            }
            return false;
        }
        /// <summary>
        /// This saves the entire local settings object to the database.
        /// </summary>
        public static bool SaveSettings()
        {
            try
            {
                return SettingsInstance.SaveSettingsConstruct<SolvaVex.Core.Constructs.SPLocalSettings2>(MySettings, SettingsDBConString
                    , SettingsTableName, SettingsColumnName, WhereClause, EncryptionPassword);
            }
            catch (Exception e)
            {
                Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
            return false;
        }
        /// <summary>
        /// Returns a subset of the local settings list. 
        /// ONLY Returns the Settings that are designated as UserEditable.
        /// Adds those settings to a dynamic object that contains dynamic properties. 
        /// Loops through the settings and adds them as dynamic properties to the object. then casts object to a dynamic object.
        /// </summary>
        public static object GetSettingsBindingObject()
        {
            try
            {
                // Reloads first so the binding shows what the database holds, discarding unsaved
                // in-memory changes.
                ReloadSettings();
                return Utils.GetDynamicObject(MySettings.GetUserEditableList());
            }
            catch (Exception e)
            {
                Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
            return null;
        }
        /// <summary>
        /// Returns a subset of the local settings list. 
        /// ONLY Returns the Settings that are designated as UserEditable.
        /// Loops through the settings and adds them as items to a dictionary.
        /// </summary>
        public static CustomDictionary GetSettingsBindingDictionary()
        {
            // Returned when the reload or conversion throws, so callers get an empty dictionary
            // rather than null.
            CustomDictionary settingsDictionary = new CustomDictionary();
            try
            {
                ReloadSettings();
                return Utils.GetDynamicDictionary(MySettings.GetUserEditableList());
            }
            catch (Exception e)
            {
                Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
            return settingsDictionary;
        }
        /// <summary>
        /// This takes in an object and sets the local settings based upon the properties found on the object.
        /// Expects object to be a dynamic object.
        /// </summary>
        public static bool SetSettingsBindingObject(dynamic SettingsObject)
        {
            try
            {
                // Each item must expose Key and Value. It stops at the first failed save, and
                // items before it stay saved.
                foreach (dynamic item in SettingsObject)
                {
                    if (!SetSettingValue(item.Key, item.Value, true))
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
            return false;
        }
        /// <summary>
        /// This takes in a settings dictionary object and sets the local settings based upon the kv pairs found within the dictionary.
        /// </summary>
        public static bool SetSettingsBindingDictionary(CustomDictionary SettingsObject)
        {
            try
            {
                // Same rule as above: it stops at the first failed save. New names get
                // UserEditable true through the default argument.
                foreach (var item in SettingsObject)
                {
                    if (!SetSettingValue(item.Key, item.Value))
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
            return false;
        }
        #endregion

    }
}
