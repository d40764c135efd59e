/*
 * Keeps application settings as id, name and value rows in one Settings table of a SQLite file,
 * opened in WAL journal mode and with the password when one is given. The constructor fixes the
 * path and connection string. InitSettingsDb should run first so the folder, file and table exist;
 * then SetSettings upserts, GetSettings reads and DeleteSettings removes rows. Each call opens its
 * own connection and closes it in finally, so none is held between calls. Failures are logged and
 * reported through a SqliteMessage out parameter, whose TaskMessage names the call and its input,
 * instead of being thrown.
 */
using System;
using System.Data.SQLite;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using SolvaVex.Core.Constructs;

namespace SolvaVex.Core.SQL
{

    public class Sqlite
    {
        /// <summary>
        /// Path of the database file; InitSettingsDb takes its folder from the text before the last
        /// backslash.
        /// </summary>
        private String dbPath = "";
        private String password = "";

        /// <summary>
        /// SettingId is the key, SettingName must also be unique across rows, and SettingValue may
        /// be NULL.
        /// </summary>
        private String CreateTableScript = "CREATE TABLE Settings(" +
                                   "SettingId TEXT NOT NULL PRIMARY KEY UNIQUE," +
                                   "SettingName TEXT NOT NULL UNIQUE," +
                                   "SettingValue TEXT)";

        /// <summary>
        /// Built once in the constructor and used by every connection this class opens.
        /// </summary>
        private String constring = "";

        /// <summary>
        /// For path app\settings.db and password "pw" the string becomes "Data
        /// Source=app\settings.db; Version=3;Journal Mode=Wal;Password=pw;". An empty password
        /// leaves the Password key out.
        /// </summary>
        public Sqlite(String _dbPath, String _password = "")
        {
            this.dbPath = _dbPath;
            this.password = _password;
            constring = "Data Source=" + dbPath + "; Version=3;Journal Mode=Wal";

            if (!string.IsNullOrEmpty(this.password))
            {
                constring = constring + ";Password=" + password + ";";
            }

        }



        /// <summary>
        /// Brings the database into the state the other methods need. If the file is missing, it
        /// creates the folder, an empty file and the Settings table. If the file exists but the
        /// probe in CheckIfTableExists fails, it creates only the table. An existing file whose
        /// table can be read is left untouched.
        /// </summary>
        public void InitSettingsDb(out SqliteMessage res)
        {
            res = new SqliteMessage();
            res.TaskMessage = "Init Db:";

            SQLiteConnection con = null;
            SQLiteCommand com = null;

            try
            {
                if (!File.Exists(dbPath))
                {
                    // The path must contain a backslash: "C:\Data\app.db" gives "C:\Data", while a
                    // path without one makes Substring throw, and that failure lands in res.
                    String dpaDir = dbPath.Substring(0, dbPath.LastIndexOf("\\"));
                    if (!Directory.Exists(dpaDir))
                    {
                        Directory.CreateDirectory(dpaDir);
                    }

                    // CreateFile leaves an empty database with no tables, which is why the table
                    // script runs right after it.
                    SQLiteConnection.CreateFile(dbPath);

                    con = new SQLiteConnection(constring);
                    con.Open();

                    com = new SQLiteCommand(CreateTableScript, con);
                    com.ExecuteNonQuery();
                }
                else
                {
                    //Check if the Table exists
                    if (!CheckIfTableExists())
                    {
                        con = new SQLiteConnection(constring);
                        con.Open();

                        //Create Table
                        com = new SQLiteCommand(CreateTableScript, con);
                        com.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                res.Success = false;

                res.ExMsg = e.Message;
                if (e.InnerException != null)
                {
                    res.ExInnerMsg = e.InnerException.ToString();
                }
            }
            finally
            {
                if (com != null)
                {
                    com.Dispose();
                }

                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
        }

        /// <summary>
        /// Probes by counting rows in Settings. If the query runs, the table is taken to exist; any
        /// exception, a missing table included, is logged and yields false. The count itself is
        /// discarded.
        /// </summary>
        private bool CheckIfTableExists()
        {
            bool exists = false;

            SQLiteConnection con = new SQLiteConnection(constring);
            SQLiteCommand com = null;

            try
            {
                //check if the settings table exists
                con.Open();

                com = new SQLiteCommand(con);
                var query = "select count(SettingId) from Settings";

                com.CommandText = query;
                com.ExecuteScalar(System.Data.CommandBehavior.SingleResult);

                exists = true;
            }
            catch (Exception e)
            {
                Logger.Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                exists = false;
            }
            finally
            {
                if (com != null)
                {
                    com.Dispose();
                }

                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }

            return exists;
        }

        /// <summary>
        /// Upserts each setting in list order on one connection and one reused command; a count by
        /// SettingId picks INSERT or UPDATE. No transaction groups the rows. An exception, such as
        /// a new id carrying an already used SettingName, stops the loop, and the earlier rows stay
        /// saved.
        /// </summary>
        public void SetSettings(List<SettingsDbObject> Settings, out SqliteMessage res)
        {
            SQLiteConnection con = new SQLiteConnection(constring);
            SQLiteCommand com = null;

            res = new SqliteMessage();
            res.TaskMessage = "SetSettings: SettingsCount = " + Settings.Count.ToString();

            try
            {
                //Open Connection and initiate the commands
                con.Open();
                com = new SQLiteCommand(con);

                foreach (SettingsDbObject settingsDbObject in Settings)
                {

                    //Check If the Setting Exists 
                    String query = "select count(SettingId) from Settings where SettingId = @SettingId";

                    // Parameters are rebuilt for each setting, and all three are bound even for
                    // the count query. A null id, name or value is stored as an empty string.
                    com.Parameters.Clear();
                    com.Parameters.AddWithValue("@SettingId", settingsDbObject.SettingId ?? "");
                    com.Parameters.AddWithValue("@SettingName", settingsDbObject.SettingName ?? "");
                    com.Parameters.AddWithValue("@SettingValue", settingsDbObject.SettingValue ?? "");

                    com.CommandText = query;

                    var queryRes = com.ExecuteScalar(System.Data.CommandBehavior.SingleResult);

                    // A null or unconvertible count stays 0 and so leads to an insert.
                    Int32 uRes = 0;
                    try
                    {
                        if (queryRes != null)
                        {
                            uRes = Convert.ToInt32(queryRes);
                        }
                    }
                    catch
                    {
                    }


                    // An id already stored gives count 1 and takes the UPDATE branch, which
                    // rewrites name and value but keeps the id.
                    if (uRes == 0)
                    {
                        query = "insert into Settings (SettingId,SettingName,SettingValue) " +
                                "values (@SettingId,@SettingName,@SettingValue)";
                    }
                    else
                    {
                        query = "update Settings set " +
                                "SettingName = @SettingName, " +
                                "SettingValue = @SettingValue " +
                                "where SettingId = @SettingId";
                    }

                    com.CommandText = query;
                    com.ExecuteNonQuery();

                }
            }
            
            catch (Exception e)
            {
                Logger.Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);

                res.Success = false;

                res.ExMsg = e.Message;
                if (e.InnerException != null)
                {
                    res.ExInnerMsg = e.InnerException.ToString();
                }
            }
            finally
            {
                if (com != null)
                {
                    com.Dispose();
                }

                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }
        }



        /// <summary>
        /// Returns the List of Settings stored in the Database.
        /// </summary>
        public List<SettingsDbObject> GetSettings(out SqliteMessage res,String SettingId = "")
        {
            res = new SqliteMessage();
            res.TaskMessage = "GetSettings: SettingId = " + SettingId;



            SQLiteConnection con = new SQLiteConnection(constring);
            SQLiteCommand com = null;

            List<SettingsDbObject> lstSettings = new List<SettingsDbObject>();

            try
            {
                String query = "";

                // A null or empty SettingId selects every row; anything else filters by that id,
                // which as the key matches at most one row.
                if(String.IsNullOrEmpty(SettingId))
                {
                    query = "select SettingId,SettingName,SettingValue from Settings";
                }
                else
                {
                    query = "select SettingId,SettingName,SettingValue from Settings where SettingId = @SettingId";
                }

                con.Open();
                com = new SQLiteCommand(query, con);

                if (!String.IsNullOrEmpty(SettingId))
                {
                    com.Parameters.AddWithValue("@SettingId", SettingId);
                }

                using (SQLiteDataReader reader = com.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var sObj = new SettingsDbObject();
                        // A NULL column comes back as DBNull rather than null, so the check passes
                        // and DBNull's ToString leaves the field as an empty string.
                        object o = reader["SettingId"];

                        if (o != null)
                        {
                            sObj.SettingId = o.ToString();
                        }

                        o = reader["SettingName"];

                        if (o != null)
                        {
                            sObj.SettingName = o.ToString();
                        }

                        o = reader["SettingValue"];

                        if (o != null)
                        {
                            sObj.SettingValue = o.ToString();
                        }

                        lstSettings.Add(sObj);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);

                res.Success = false;

                res.ExMsg = e.Message;
                if (e.InnerException != null)
                {
                    res.ExInnerMsg = e.InnerException.ToString();
                }
            }
            finally
            {
                if (com != null)
                {
                    com.Dispose();
                }

                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }

            // Returned even after an error, so it may hold only the rows read before the failure;
            // res is what tells a partial list from a full one.
            return lstSettings;
        }


        /// <summary>
        /// Deletes a specific setting or if the SettingId is empty, deletes all settings in the Database.
        /// </summary>
        public void DeleteSettings(out SqliteMessage res,String SettingId = "")
        {
            res = new SqliteMessage();
            res.TaskMessage = "DeleteSettings: SettingId = " + SettingId;

            SQLiteConnection con = new SQLiteConnection(constring);
            SQLiteCommand com = null;

            try
            {
                String query = "";

                // Deleting everything empties the table but keeps it, so InitSettingsDb need not
                // run again before new settings are saved.
                if (String.IsNullOrEmpty(SettingId))
                {
                    query = "delete from Settings";
                }
                else
                {
                    query = "delete from Settings where SettingId = @SettingId";
                }

                con.Open();
                com = new SQLiteCommand(query, con);

                if (!String.IsNullOrEmpty(SettingId))
                {
                    com.Parameters.AddWithValue("@SettingId", SettingId);
                }

                // An id that matches no row deletes nothing and raises no error.
                com.ExecuteNonQuery();

            }
            catch (Exception e)
            {
                Logger.Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);

                res.Success = false;

                res.ExMsg = e.Message;
                if (e.InnerException != null)
                {
                    res.ExInnerMsg = e.InnerException.ToString();
                }
            }
            finally
            {
                if (com != null)
                {
                    com.Dispose();
                }

                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
            }

        }


        public void ForceCloseSQLiteConnection()
        {
            
        }








    }
}
