/*
 * Every public query method goes through Execute. Execute opens the shared connection if needed,
 * attaches the pending parameters, runs a delegate on the command, and then optionally clears the
 * parameters and closes the connection. Errors are logged and returned as false, with any out
 * value left null. Calls on one instance share one connection and one parameter list. Passing
 * ClearParameters false lets the next command reuse the same parameters, and Close empties them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using SolvaVex.Core.Logger;

namespace SolvaVex.Core.SQL
{
    /// <summary>
    /// Thin wrapper over a SQL Server connection. Parameters added with ADD_New_Parameter are used by the next
    /// command and cleared after it when that command is asked to. Whole numbers come back as long.
    /// </summary>
    public class SQLClientInterface
    {
        /// <summary>
        /// Created once by the constructor and reused by every call, being opened and closed as
        /// needed rather than replaced.
        /// </summary>
        private readonly SqlConnection Connection;
        private readonly bool KeepConnectionOpen;
        /// <summary>
        /// Pending parameters waiting for the next command, kept between calls until they are
        /// cleared.
        /// </summary>
        private readonly List<SqlParameter> Parameters = new List<SqlParameter>();

        public SQLClientInterface(string ConnectionString, bool Pooling, bool KeepConnectionOpen)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(ConnectionString);
            // Overrides any Pooling setting already in the connection string.
            builder.Pooling = Pooling;
            Connection = new SqlConnection(builder.ConnectionString);
            this.KeepConnectionOpen = KeepConnectionOpen;
        }

        /// <summary>
        /// Returns true when the database answers; with ReOpen a closed connection is opened again first.
        /// </summary>
        public bool TestConnection(bool ReOpen)
        {
            try
            {
                if (Connection.State != ConnectionState.Open)
                {
                    if (!ReOpen)
                    {
                        // Without ReOpen, a closed connection reports false and the server is not
                        // contacted.
                        return false;
                    }
                    Connection.Open();
                }
                using (SqlCommand command = new SqlCommand("SELECT 1", Connection))
                {
                    command.ExecuteScalar();
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return false;
            }
            finally
            {
                // Runs on every path, so when KeepConnectionOpen is false the test closes the
                // connection again; the test shows only that the database can be reached.
                Release();
            }
        }

        public void ADD_New_Parameter(string Name, SqlDbType Type, object Value, ParameterDirection Direction, bool IsNullable, string SourceColumn = "")
        {
            SqlParameter parameter = new SqlParameter(Name, Type);
            // SqlClient does not send a parameter whose Value is null, so null is turned into
            // DBNull to send SQL NULL.
            parameter.Value = Value ?? DBNull.Value;
            parameter.Direction = Direction;
            parameter.IsNullable = IsNullable;
            parameter.SourceColumn = SourceColumn;
            Parameters.Add(parameter);
        }

        /// <summary>
        /// Runs a query and returns the first column of its first row in Value: null when there is no row or the
        /// value is NULL, whole numbers as long.
        /// </summary>
        public bool Query_Returning_Single_Value(out object Value, string Query, CommandType Type = CommandType.Text, bool ClearParameters = true)
        {
            Value = null;
            try
            {
                object result = Execute(Query, Type, ClearParameters, command => command.ExecuteScalar());
                // For example, COUNT(*) gives int 5, which is returned as long 5. Other types,
                // such as decimal, pass through unchanged.
                if (result is int || result is short || result is byte)
                {
                    result = Convert.ToInt64(result);
                }
                // ExecuteScalar already gives null when there is no row; this also maps a NULL
                // column value to null.
                Value = result == DBNull.Value ? null : result;
                return true;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, Query, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return false;
            }
        }

        /// <summary>
        /// Runs an insert and returns in NewRowID the identity it created (SCOPE_IDENTITY), or the value of IdentityQuery when one is given.
        /// </summary>
        public bool Insert(string InsertQuery, out object NewRowID, string IdentityQuery = "", bool ClearParameters = true)
        {
            NewRowID = null;
            try
            {
                // For example, "INSERT INTO T(a) VALUES(@a)" runs as "INSERT INTO T(a) VALUES(@a);
                // SELECT SCOPE_IDENTITY()". SCOPE_IDENTITY returns a decimal, so NewRowID is not
                // converted to long here, and it is NULL, returned as null, when no identity was
                // created.
                string query = InsertQuery + "; " + (string.IsNullOrEmpty(IdentityQuery) ? "SELECT SCOPE_IDENTITY()" : IdentityQuery);
                object result = Execute(query, CommandType.Text, ClearParameters, command => command.ExecuteScalar());
                NewRowID = result == DBNull.Value ? null : result;
                return true;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, InsertQuery, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return false;
            }
        }

        public bool Non_Query(string Query, CommandType Type = CommandType.Text, bool ClearParameters = true)
        {
            try
            {
                // The affected row count is discarded; only success or failure is reported.
                Execute(Query, Type, ClearParameters, command => command.ExecuteNonQuery());
                return true;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, Query, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                return false;
            }
        }

        public void Close()
        {
            Parameters.Clear();
            Connection.Close();
        }

        private object Execute(string Query, CommandType Type, bool ClearParameters, Func<SqlCommand, object> Run)
        {
            try
            {
                if (Connection.State != ConnectionState.Open)
                {
                    Connection.Open();
                }
                using (SqlCommand command = new SqlCommand(Query, Connection))
                {
                    command.CommandType = Type;
                    // A SqlParameter can belong to only one parameter collection at a time.
                    // Clearing the command's collection after the run detaches the parameters, so
                    // a kept list can be attached to the next command.
                    command.Parameters.AddRange(Parameters.ToArray());
                    object result = Run(command);
                    command.Parameters.Clear();
                    return result;
                }
            }
            finally
            {
                // Parameters are cleared even when the command failed, whenever the caller asked
                // for it.
                if (ClearParameters)
                {
                    Parameters.Clear();
                }
                Release();
            }
        }

        private void Release()
        {
            // With KeepConnectionOpen, the connection stays open across calls until Close.
            if (!KeepConnectionOpen)
            {
                Connection.Close();
            }
        }
    }
}
