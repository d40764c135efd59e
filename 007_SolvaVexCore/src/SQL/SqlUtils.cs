/*
 * Static SQL Server helpers that share no state. One parses a connection string into a
 * SqlConnectionModel. Two push rows into a table with SqlBulkCopy. One shows the ConnectionUI
 * dialog so a user can build a connection string. BulkSQLInsert returns its error text through an
 * out parameter, while BulkSQLInsertFromDataset logs the exception and only returns false.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using SolvaVex.Core.Constructs;
using Microsoft.Data.ConnectionUI;
using System;
using System.Windows.Forms;

namespace SolvaVex.Core.SQL
{
    public static class SqlUtils
    {

        /// <summary>
        /// Splits on ';' and then each segment on '=', comparing keys after lowercasing, so "DATA
        /// SOURCE" also fills Server. For "Data Source=srv;Initial Catalog=db;Integrated
        /// Security=SSPI" the model gets Server "srv", Database "db" and Windows authentication,
        /// because any Integrated Security value other than "false" counts as Windows.
        /// </summary>
        public static SqlConnectionModel BuildModelFromConstring(string connectionString)
        {
            SqlConnectionModel conModel = new SqlConnectionModel();
            conModel.ConnectionString = connectionString;

            // A trailing ';' yields an empty last segment; its key "" matches no test, so
            // sParts[1] is never read for it.
            String[] conParts = connectionString.Split(';');
            bool hasAuthKey = false;

            foreach (string s in conParts)
            {
                String[] sParts = s.Split('=');

                //Server \ Data Source
                if (sParts[0].ToLower() == "data source")
                {
                    conModel.Server = sParts[1];
                }

                //Database \ Initial Catalog
                if (sParts[0].ToLower() == "initial catalog")
                {
                    conModel.Database = sParts[1];
                }

                //Authentication \ Integrated Security
                if (sParts[0].ToLower() == "integrated security")
                {
                    hasAuthKey = true;
                    if (sParts[1].ToLower() == "false")
                    {
                        conModel.IsWindowsAthentication = false;
                        conModel.Authentication = "SQL Server Authentication";
                    }
                    else
                    {
                        conModel.IsWindowsAthentication = true;
                        conModel.Authentication = "Windows Authentication";
                    }
                }

                //Username \ User ID
                if (sParts[0].ToLower() == "user id")
                {
                    conModel.UserName = sParts[1];
                }

                //Password \ Password
                if (sParts[0].ToLower() == "password")
                {
                    conModel.Password = sParts[1];
                    
                }
            }

            // With no Integrated Security key the model falls back to SQL Server Authentication,
            // the same as an explicit "false".
            if(!hasAuthKey)
            {
                conModel.IsWindowsAthentication = false;
                conModel.Authentication = "SQL Server Authentication";
            }

            return conModel;
        }





        /// <summary>
        /// Streams objectList, through the reader from AsDataReader, into tableName inside one
        /// transaction, so all batches commit together or the rollback discards them. Returns true
        /// only after the commit. msg then reads like "Updated 1200 Items (Orders) in 2.5 seconds";
        /// on failure it holds the exception message. Open and BeginTransaction run before the try,
        /// so their exceptions reach the caller instead of producing false.
        /// </summary>
        public static bool BulkSQLInsert<T>(List<T> objectList,String tableName,String dbConString, out string msg)
        {
            bool success = false;
            bool hasError = false;
            msg = "";
            using (var sqlBulk = new SqlConnection(dbConString))
            {
                DateTime startTime = DateTime.Now;
                // Open connection  
                sqlBulk.Open();

                // Transaction  
                SqlTransaction trans = sqlBulk.BeginTransaction();

                try
                {
                    //copy to sql  
                    using (var copy = new SqlBulkCopy(sqlBulk, SqlBulkCopyOptions.Default, trans))
                    {
                        // A timeout of 0 lets the copy run without a time limit, and rows reach
                        // the server 500 per batch, all under trans.
                        copy.BulkCopyTimeout = 0;
                        copy.BatchSize = 500;
                        copy.DestinationTableName = tableName;
                        var table = objectList.AsDataReader();

                        copy.WriteToServer(table);
                    }

                    // Commit  
                    trans.Commit();
                    if (!hasError)
                    {
                        success = true;
                    }
                    else
                    {
                        success = false;
                    }
                }
                catch (Exception EX)
                {
                    // Rollback  
                    hasError = true;
                    success = false;
                    msg = EX.Message;
                    trans.Rollback();
                }
                finally
                {
                    // Clean up  
                    trans.Dispose();
                    sqlBulk.Close();

                    DateTime endTime = DateTime.Now;
                    if (success)
                    {
                        // Built in finally so the elapsed time covers open, copy and commit; after
                        // a failure msg keeps the exception text set in the catch.
                        msg = "Updated " + objectList.Count.ToString() + " Items (" + tableName + ") in " + (endTime - startTime).TotalSeconds.ToString() + " seconds";
                    }
                }
            }

            return success;
        }


        

        /// <summary>
        /// Copies SourceDataTable into DestinationTableName with the given column mappings, 300
        /// rows per batch and a 30 second timeout by default. No transaction wraps the copy, so
        /// batches already sent stay in the table if a later one fails. Any exception, including a
        /// null ColumnMappings when rows exist, is logged and becomes false.
        /// </summary>
        public static bool BulkSQLInsertFromDataset(String DatabaseConnection, String DestinationTableName, DataTable SourceDataTable, List<SqlBulkCopyColumnMapping> ColumnMappings,int BatchSize = 300,int TimeoutSec = 30)
        {

            try
            {
                using (SqlConnection dbConnection = new SqlConnection(DatabaseConnection))
                {

                    if (dbConnection.State == ConnectionState.Broken || dbConnection.State == ConnectionState.Closed)
                    {
                        dbConnection.Close();
                        dbConnection.Open();
                    }

                    // An empty table skips the copy entirely, and the method still returns true.
                    if (SourceDataTable.Rows.Count > 0)
                    {
                        using (SqlBulkCopy s = new SqlBulkCopy(dbConnection))
                        {
                            s.BatchSize = BatchSize;
                            s.BulkCopyTimeout = TimeoutSec;
                            s.DestinationTableName = DestinationTableName;

                            foreach (SqlBulkCopyColumnMapping cm in ColumnMappings)
                            {
                                s.ColumnMappings.Add(cm);
                            }

                            s.WriteToServer(SourceDataTable);
                        }
                    }

                    dbConnection.Close();
                }

                return true;
            }
            catch(Exception e)
            {
                Logger.Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }

            return false;
        }




        /// <summary>
        /// Shows the ConnectionUI dialog for the SQL data provider. It returns true, with the built
        /// string in outConnectionString, only when the user presses OK; any other result gives ""
        /// and false.
        /// </summary>
        public static bool DisplayDataConnectionDialog(out String outConnectionString,DataSource[] DataSources = null,String CurrentConnectionString = "")
        {
            using (DataConnectionDialog dcd = new DataConnectionDialog())
            {



                // With no array given, the library's standard sources are offered; otherwise only
                // the supplied ones, in array order.
                if (DataSources == null)
                {
                    DataSource.AddStandardDataSources(dcd);
                }
                else
                {
                    foreach (DataSource ds in DataSources)
                    {
                        dcd.DataSources.Add(ds);
                    }
                }
                
                // Preselects the first listed source; FirstOrDefault gives null when the list is
                // empty.
                dcd.SelectedDataSource = dcd.DataSources.FirstOrDefault();

                dcd.SelectedDataProvider = DataProvider.SqlDataProvider;
                
                if(!String.IsNullOrEmpty(CurrentConnectionString))
                {
                    dcd.ConnectionString = CurrentConnectionString;
                }
                

                if ((DataConnectionDialog.Show(dcd) == DialogResult.OK))
                {
                    outConnectionString = dcd.ConnectionString;
                    
                    return true;
                }

                outConnectionString = "";
                return false;
            }
        }
        



    }


}
