/*
 * Checks that a SQL connection string works and remembers it. Load calls CheckDbCanConnect, which
 * builds a SQLClientInterface and asks it to test the connection; only on success are
 * SpDbConstring and SpDbCanConnect set. Failures are logged through the MasterManager's server
 * logger and reported as false.
 */
namespace welnoTia.Alerts.Shared.Managers
{
    using System;
    using System.Reflection;
    using SolvaVex.Core.Constructs;
    
    public class DatabaseManager 
    {
        private MasterManager master;

        #region Properties

        /// <summary>
        /// Set to true by a successful Load; nothing in this class sets it to false.
        /// </summary>
        public bool SpDbCanConnect { get; set; }
        public string SpDbConstring { get; set; }

        #endregion

        #region Constructors and Destructors

        public DatabaseManager(MasterManager _master)
        {
            this.master = _master;
        }

        #endregion

        #region Public methods

        public bool Load(string spDbConstring)
        {
            try
            {

                // On failure both properties keep their earlier values, so a previous success
                // still shows as connected.
                if (CheckDbCanConnect(spDbConstring))
                {
                    this.SpDbConstring = spDbConstring;
                    SpDbCanConnect = true;
                    master.ServerLogger.LogEvent(LogPriority.Information, "Database Connected", "",
                        MethodBase.GetCurrentMethod()?.DeclaringType?.Name, MethodBase.GetCurrentMethod()?.Name);
                    return true;
                }
            }
            catch (Exception ex){ master.ServerLogger.LogError(ex, MethodBase.GetCurrentMethod()?.DeclaringType?.Name,
                MethodBase.GetCurrentMethod()?.Name, false);}

            return false;
        }

        #endregion

        #region Local methods

        public bool CheckDbCanConnect(string spDbConstring)
        {
            try
            {
                // Exceptions from building the client or testing the connection are logged here
                // and turned into false, so they do not reach Load's catch.
                var sc = new SolvaVex.Core.SQL.SQLClientInterface(spDbConstring, true, false);
                return sc.TestConnection(true);
            }
            catch (Exception ex)
            {
                master.ServerLogger.LogError(ex, MethodBase.GetCurrentMethod()?.DeclaringType?.Name,
                    MethodBase.GetCurrentMethod()?.Name, false);
            }

            return false;
        }

        #endregion
    }
}
