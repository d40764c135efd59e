/*
 * Stores application settings as name/value rows in three SQL Server tables, one each for strings,
 * 64-bit integers and images. StartSettings must run first: it opens the SQL interface and creates
 * any missing tables, and only if all three succeed does it set ok, which every read checks. Each
 * public property uses its own name as the row key. It reads through FindSettingValue and
 * FindDBValue, with a default when nothing usable is stored, and writes through UpdateSettingValue
 * and Updatetable, which insert or update the row. Errors are logged and turned into defaults or
 * false rather than thrown.
 */
using SolvaVex.Core.Logger;
using SolvaVex.Core.Settings.Properties;
using SolvaVex.Core.SQL;
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;

namespace SolvaVex.Core.Settings
{
    internal static class DatabaseSettings
    {
        #region PublicImplementation

        public static object MErrorHandler { get; private set; }

        /// <summary>
        /// Call once before any property; until then reads return defaults. Uses &amp; rather than
        /// &amp;&amp; so all three table creations are attempted even when an earlier one fails.
        /// </summary>
        public static void StartSettings(string _ConnectionString)
        {
            ConnectionString = _ConnectionString;

            SQLINT = new SQLClientInterface(ConnectionString, true, false);

            bool res = CreateStringSettingsTable();
            res &= CreateLongSettingsTable();
            res &= CreateImageSettingsTable();

            if (res)
            {
                ok = true;
            }
        }

        /// <summary>
        /// ok stays true after this, so a later read reaches the null SQLINT. FindDBValue's inner
        /// catch turns that into null, and the properties return their defaults, e.g. 50 for
        /// Maximum_Queue_Length.
        /// </summary>
        public static void CloseSettings()
        {
            try
            {
                SQLINT.Close();
                SQLINT = null;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
        }

        public static string TestStringSetting
        {
            get
            {
                try
                {
                    string Value = "TestString";
                    // The key is the accessor name without its get_ or set_ prefix, e.g.
                    // get_TestStringSetting becomes TestStringSetting. Renaming the property
                    // changes the row it uses.
                    object StoredValue = FindSettingValue(MethodInfo.GetCurrentMethod().Name.Replace("set_", "").Replace("get_", ""), SettingType.OfString);

                    // A missing row comes back as an empty string, so a missing value and an empty
                    // stored value both give the default. Before StartSettings, FindSettingValue
                    // returns null, this line throws, and the getter returns null from its catch.
                    if (String.IsNullOrEmpty(StoredValue.ToString()))
                    {
                        return Value;
                    }
                    return StoredValue.ToString();
                }
                catch (Exception e)
                {
                    Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                    return null;
                }
            }
            set
            {
                try
                {
                    UpdateSettingValue(MethodInfo.GetCurrentMethod().Name.Replace("set_", "").Replace("get_", ""), value, SettingType.OfString);
                }
                catch (Exception e)
                {
                    Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                }
            }
        }

        public static int Maximum_Queue_Length
        {
            get
            {
                try
                {
                    int Value = 50;
                    // Missing rows come back as 0L, so a stored 0 cannot be read back: it returns
                    // 50, like a missing row. Before StartSettings the null result fails to unbox
                    // and the catch returns 0.
                    long StoredValue = (long)FindSettingValue(MethodInfo.GetCurrentMethod().Name.Replace("set_", "").Replace("get_", ""), SettingType.OfLong);

                    if (StoredValue == 0)
                    {
                        return Value;
                    }
                    else
                    {
                        // Narrowing cast from long; only values within the int range come back
                        // unchanged.
                        return (int)StoredValue;
                    }
                }
                catch (Exception e)
                {
                    Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                    return 0;
                }
            }
            set
            {
                try
                {
                    UpdateSettingValue(MethodInfo.GetCurrentMethod().Name.Replace("set_", "").Replace("get_", ""), value, SettingType.OfLong);
                }
                catch (Exception e)
                {
                    Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                }
            }
        }

        public static DateTime LastConvertionDate
        {
            get
            {
                try
                {
                    // The default is the current time at each read, so without a stored row the
                    // value changes on every call.
                    DateTime Value = DateTime.Now;
                    long StoredValue = (long)FindSettingValue(MethodInfo.GetCurrentMethod().Name.Replace("set_", "").Replace("get_", ""), SettingType.OfLong);

                    if (StoredValue == 0)
                    {
                        return Value;
                    }
                    else
                    {
                        // Ticks carry the value but not DateTime.Kind; the result is always
                        // Unspecified.
                        return new DateTime(StoredValue);
                    }
                }
                catch (Exception e)
                {
                    Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                    return DateTime.Now;
                }
            }
            set
            {
                try
                {
                    // Stored as Ticks in the Integers table. DateTime.MinValue has 0 ticks and so
                    // reads back as the current time.
                    UpdateSettingValue(MethodInfo.GetCurrentMethod().Name.Replace("set_", "").Replace("get_", ""), value.Ticks, SettingType.OfLong);
                }
                catch (Exception e)
                {
                    Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                }
            }
        }

        public static Image SPLogo
        {
            get
            {
                try
                {
                    Image Value = Resources.SolvaVex_Dark;
                    // Null when no image row exists or the read failed; that selects the embedded
                    // resource.
                    Image StoredValue = (Image)FindSettingValue(MethodInfo.GetCurrentMethod().Name.Replace("set_", "").Replace("get_", ""), SettingType.OfImage);

                    if (StoredValue == null)
                    {
                        return Value;
                    }
                    else
                    {
                        return StoredValue;
                    }
                }
                catch (Exception e)
                {
                    Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                    return null;
                }
            }
            set
            {
                try
                {
                    byte[] ImageBytes = null;

                    if (value != null)
                    {
                        using (MemoryStream ImageStream = new MemoryStream())
                        {
                            // Re-encoded as PNG whatever format the image came in.
                            value.Save(ImageStream, ImageFormat.Png);
                            ImageBytes = ImageStream.ToArray();
                        }
                    }

                    UpdateSettingValue(MethodInfo.GetCurrentMethod().Name.Replace("set_", "").Replace("get_", ""), ImageBytes, SettingType.OfImage);
                }
                catch (Exception e)
                {
                    Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                }
            }
        }

        #endregion PublicImplementation

        #region PrivateImplementation

        private static object FindSettingValue(string ValueName, SettingType TypeOfSetting)
        {
            try
            {
                // Without ok every type returns null; callers then fall back to defaults or end in
                // their catch blocks.
                if (ok)
                {
                    string TableName = "Strings";
                    object DbValue = null;

                    switch (TypeOfSetting)
                    {
                        case SettingType.OfString:
                            TableName = "Strings";
                            // Each SettingType maps to one table suffix. The same mapping is
                            // repeated in UpdateSettingValue, and the two must stay in step.
                            DbValue = FindDBValue(ValueName, TableName);

                            if (DbValue != null)
                            {
                                return DbValue.ToString();
                            }
                            else
                            {
                                return "";
                            }

                        case SettingType.OfLong:
                            TableName = "Integers";
                            DbValue = FindDBValue(ValueName, TableName);

                            if (DbValue != null)
                            {
                                // Convert.ToInt64 accepts whichever numeric type the provider
                                // returns for the bigint column.
                                return Convert.ToInt64(DbValue);
                            }
                            else
                            {
                                return 0L;
                            }
                        case SettingType.OfImage:
                            TableName = "Images";
                            DbValue = FindDBValue(ValueName, TableName);
                            if (DbValue != null)
                            {
                                // The MemoryStream is not disposed, because GDI+ needs the stream
                                // to stay open for as long as the image is used.
                                return Image.FromStream(new MemoryStream((byte[])DbValue));
                            }
                            // A missing image falls through to the null below.
                            break;
                    }
                }

                return null;
            }
            catch (Exception e)
            {
                Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }

        private static object FindDBValue(string ValueName, string TableName)
        {
            try
            {
                if (ok)
                {
                    object FoundValue = null;

                    try
                    {
                        // TOP 1 without ORDER BY: if a name has several rows, any one of them may
                        // be returned. The name is quoted through EscapeSqlLiteral, and the N
                        // prefix keeps it Unicode.
                        if (SQLINT.Query_Returning_Single_Value(out FoundValue, "SELECT TOP 1 SettingsValue FROM  tblSettings_" + TableName + " WHERE (SettingsName = N'" + EscapeSqlLiteral(ValueName) + "')", CommandType.Text, true))
                        {
                            return FoundValue;
                        }// End If

                        return null;
                    }
                    catch (Exception)
                    {
                        // Query errors give null with no log entry, so the property falls back to
                        // its default.
                        return null;
                    }// End Try
                }

                return null;
            }
            catch (Exception e)
            {
                Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return null;
            }
        }

        /// <summary>
        /// Picks the table from the type and hands off to Updatetable. Its bool result is ignored,
        /// so a failed write is not reported to the property setter.
        /// </summary>
        private static void UpdateSettingValue(string _ValueName, object _ValueValue, SettingType TypeOfSetting)
        {
            try
            {
                // An unknown SettingType keeps the Strings table.
                string _TableName = "Strings";

                switch (TypeOfSetting)
                {
                    case SettingType.OfString:
                        _TableName = "Strings";
                        break;

                    case SettingType.OfLong:
                        _TableName = "Integers";
                        break;

                    case SettingType.OfImage:
                        _TableName = "Images";
                        break;
                }

                Updatetable("tblSettings_" + _TableName, _ValueName, _ValueValue);
            }
            catch (Exception e)
            {
                Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Returns true once the row is inserted or updated. Returns false when the count query,
        /// insert or update fails, or when an exception is logged. Unlike the reads, it does not
        /// check ok.
        /// </summary>
        private static bool Updatetable(string TableName, string ValueName, object ValueValue)
        {
            try
            {
                string sqlInsert = "Insert Into " + TableName + " (SettingsName, SettingsValue) Values (@SettingsName, @SettingsValue)";
                string sqlUpdate = "Update " + TableName + " SET SettingsValue = @SettingsValue Where SettingsName = @SettingsName";

                object CountValue = null;

                // CHECK IF exists in DB, Perform Insert/Update accordingly...
                if (SQLINT.Query_Returning_Single_Value(out CountValue, "SELECT count(SettingsValue) as m FROM  " + TableName + " WHERE (SettingsName = N'" + EscapeSqlLiteral(ValueName) + "')", CommandType.Text, true))
                {
                    // Add the parameters..
                    SQLINT.ADD_New_Parameter("@SettingsName", SqlDbType.NVarChar, ValueName, ParameterDirection.Input, true, "");

                    // The SqlDbType of @SettingsValue is chosen by the full table name, so any
                    // name other than these three adds no value parameter. Both parameters are
                    // added before the statement is chosen, since insert and update use the same
                    // names.
                    if (TableName == "tblSettings_Strings")
                    {
                        SQLINT.ADD_New_Parameter("@SettingsValue", SqlDbType.NVarChar, ValueValue.ToString(), ParameterDirection.Input, true, "");
                    }
                    else if (TableName == "tblSettings_Integers")
                    {
                        SQLINT.ADD_New_Parameter("@SettingsValue", SqlDbType.BigInt, Convert.ToInt64(ValueValue), ParameterDirection.Input, true, "");
                    }
                    else if (TableName == "tblSettings_Images")
                    {
                        byte[] ImageBytes = (byte[])ValueValue;

                        SQLINT.ADD_New_Parameter("@SettingsValue", SqlDbType.Image, ImageBytes, ParameterDirection.Input, true, "");
                    }

                    // Update the item If found..
                    if ((long)CountValue == 0)
                    {
                        // Not Found... >> Insert...
                        object TempL;
                        // Runs for a name with no row yet; the count above decides between this
                        // insert and the update below.
                        if (SQLINT.Insert(sqlInsert, out TempL, "", true) == false)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // Found ... >> Update
                        if (SQLINT.Non_Query(sqlUpdate, CommandType.Text, true) == false)
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return false;
            }
        }

        private static bool CreateStringSettingsTable()
        {
            try
            {
                // Names up to 150 characters and string values up to 500; both columns are NOT
                // NULL.
                if (CreateSettingsTable("tblSettings_Strings", "[SettingsName] [nvarchar](150) NOT NULL", "[SettingsValue] [nvarchar](500) NOT NULL"))
                {
                    return true;
                }// End If

                return false;
            }
            catch (Exception e)
            {
                Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return false;
            }// End Try
        }// End SUB

        private static bool CreateLongSettingsTable()
        {
            try
            {
                // Integers and DateTime ticks share this bigint column.
                if (CreateSettingsTable("tblSettings_Integers", "[SettingsName] [nvarchar](150) NOT NULL", "[SettingsValue] [bigint] NOT NULL"))
                {
                    return true;
                }// End If

                return false;
            }
            catch (Exception e)
            {
                Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return false;
            }// End Try
        }// End SUB

        private static bool CreateImageSettingsTable()
        {
            try
            {
                if (CreateSettingsTable("tblSettings_Images", "[SettingsName] [nvarchar](150) NOT NULL", "[SettingsValue] [image] NOT NULL"))
                {
                    return true;
                }// End If

                return false;
            }
            catch (Exception e)
            {
                Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return false;
            }// End Try
        }// End SUB

        /// <summary>
        /// Returns true when the table already exists or was created. The check counts tables with
        /// this name in any schema, while creation targets dbo. The new table gets an identity
        /// SettingsID as its clustered primary key.
        /// </summary>
        private static bool CreateSettingsTable(string TableName, string NameColumn, string ValueColumn)
        {
            string TableQuery = "CREATE TABLE [dbo].[" + TableName + "](" +
            "[SettingsID] [bigint] IDENTITY(1,1) NOT NULL," +
            NameColumn + "," +
            ValueColumn + "," +
            " CONSTRAINT [PK_" + TableName + "] PRIMARY KEY CLUSTERED " +
            "( [SettingsID] Asc)WITH (PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON [PRIMARY]) ON [PRIMARY]";

            // Count the number of tables with this name in the database
            string sSQLCount = "Select count(*) as res From INFORMATION_SCHEMA.TABLES  Where Table_Name = '" + EscapeSqlLiteral(TableName) + "'";

            object CountValue = null;

            if (!SQLINT.Query_Returning_Single_Value(out CountValue, sSQLCount, CommandType.Text, true))
            {
                return false;
            }

            // Zero means there is no table with this name, so the CREATE runs; any other count
            // leaves the table as it is.
            if ((long)CountValue == 0)
            {
                if (SQLINT.Non_Query(TableQuery, CommandType.Text, true) == false)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Doubles each single quote so the text stays one SQL string literal, e.g. it's becomes
        /// it''s; null becomes an empty string.
        /// </summary>
        private static string EscapeSqlLiteral(string Text)
        {
            if (Text == null)
            {
                return "";
            }

            return Text.Replace("'", "''");
        }

        #endregion PrivateImplementation

        #region PrivateVars

        /// <summary>
        /// Set only by StartSettings when all three tables exist; every read checks it.
        /// </summary>
        private static bool ok = false;
        private static string ConnectionString = "";
        /// <summary>
        /// Shared by every read and write; created in StartSettings and set to null in
        /// CloseSettings.
        /// </summary>
        private static SQLClientInterface SQLINT = null;

        #endregion PrivateVars
    }
}
