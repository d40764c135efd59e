/*
 * Holds process-wide default values for the alert API: site and app pool names, file locations,
 * database and log setting ids and names, the starting log level, the API header key setting, and
 * fixed identities for the rules engine and for auto-processed actions. Every member is a public
 * static field rather than a const or readonly, so any code can overwrite a value at run time and
 * every later reader sees the change.
 */
using DB_Return_Constructs;
using SolvaVex.Core.Constructs;
using System;
namespace DB_Return_Constructs
{
    public static class Defaults
    {
        public static string AlertApiSystemVersion = "1.1.4";
        /// <summary>
        /// Starts as Guid.Empty, meaning no manager key is set; the store that issues manager keys
        /// sets it.
        /// </summary>
        public static Guid ManagerApiKey = new Guid("00000000-0000-0000-0000-000000000000");
        public static string AlertApiAppPoolName = "welnoTiaApi_AppPool";
        public static string AlertApiWebsiteName = "welnoTiaApi";
        public static string AlertApiVirtualDirPath = @"C:\Program Files\Solvavex\welnoTia\ApplicationFiles\AlertApi\Service";
        public static string AlertApiSqlitePath =  @"C:\ProgramData\SolvaVex\welnoTia\Settings\AlertApiSettingsDb.db";
        public static string AlertApiSqliteDbPassword = "";
        /// <summary>
        /// Each SettingId here is paired with the SettingName after it. The id is held as a string,
        /// not a Guid, so comparing it with a Guid value needs a parse or ToString first.
        /// </summary>
        public static string AlertApiDatabaseConnectionSettingId = "a19bbf49-dd6c-4963-8def-42878f83eee0";
        public static string AlertApiDatabaseConnectionSettingName = "SpDbConstring";
        public static string AlertApiDefaultDatabaseName = "SPwelnoTia";
        public static string AlertApiDefaultDatabaseConnectionString = "Data Source=Localhost\\SPSQLServer;Initial Catalog=SPwelnoTia;Integrated Security=False;User ID=welnotia;Password=PLACEHOLDER_PASSWORD;MultipleActiveResultSets=True;";
        public static string AlertApiLogPath = @"C:\ProgramData\SolvaVex\welnoTia\Logs";
        public static string AlertApiLogName = "welnoTiaAPI";
        public static string AlertApiLogSettingId = "4298cb67-cf0c-403a-a64a-ed8e8301f4b3";
        public static string AlertApiLogSettingName = "LogLevel";
        /// <summary>
        /// LogPriority comes from SolvaVex.Core.Constructs; Normal is the level in force until
        /// something assigns another.
        /// </summary>
        public static LogPriority AlertApiLogLevel = LogPriority.Normal;
        public static string ApiUrlValue = "https://localhost:44399/";
        public static string ApiHeaderKeySettingId = "84195306-5acb-47ee-b2a3-8d9d92677437";
        public static string ApiHeaderKeySettingName = "ApiHeaderKey";
        public static string ApiHeaderKeySettingValue = Guid.Empty.ToString();
        /// <summary>
        /// Holds the same text as ApiHeaderKeySettingName, but as a separate field; reassigning one
        /// does not change the other.
        /// </summary>
        public static string APIKEYNAME = "ApiHeaderKey";
        public static string RulesEngineUserName = "Rules Engine";
        /// <summary>
        /// RulesEngineUserId and AutoProcessedUserId are fixed Guids, each paired with the display
        /// name above it, so the same id and name go together wherever these two identities are
        /// recorded.
        /// </summary>
        public static Guid RulesEngineUserId = new Guid("0969362B-07C1-4141-BEEC-2AFC65908756");
        public static string AutoProcessedUserName = "Auto Processed";
        public static Guid AutoProcessedUserId = new Guid("F7FD474F-50C4-47F4-B613-40B37507BCB7");
    }
}
