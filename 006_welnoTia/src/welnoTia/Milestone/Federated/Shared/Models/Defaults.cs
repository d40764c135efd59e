/*
 * Static defaults for the federation app: folder layout, log and service names, settings record
 * ids and names, and hub and server addresses. They are plain static fields rather than constants,
 * so code can reassign them at run time. The derived paths, however, are computed only once, when
 * the class is initialised.
 */
using System.IO;

namespace welnoTia.Milestone.Federated.Shared.Models
{
    public static class Defaults
    {
        public static string AppFolder = @"C:\ProgramData\SolvaVex\Federation\";

        /// <summary>
        /// Built from AppFolder during static initialisation, so changing AppFolder later does not
        /// move LogFolder, SettingsFolder or SettingsDbPath.
        /// </summary>
        public static string LogFolder = Path.Combine(AppFolder, "Logs");
        public static string SettingsFolder = Path.Combine(AppFolder, "Settings");
        public static string SettingsDbPath = Path.Combine(SettingsFolder, "SpSettingsDb.db");
        public static string TrayLogName = "TrayApp";
        public static string TrayServiceDisplayName = "welnoTia Federation";
        public static string ServiceLogName = "Service";

        public static string LocalSCSqliteDbPassword = "<sqlite-db-password>";

        /// <summary>
        /// Each stored setting has an Id, Name and Value triple, and every Value field starts
        /// empty.
        /// </summary>
        public static string MilestoneLoginSetting_Id = "f325d56f-0ab1-4ccc-9f68-b422e6a8b77a";
        public static string MilestoneLoginSetting_Name = "MilestoneLoginObj";
        public static string MilestoneLoginSetting_Value = "";

        public static string ServerEndpointSetting_Id = "0ce79af0-52a4-4cb5-b306-8fa53f3b3453";
        public static string ServerEndpointSetting_Name = "ServerEndpointObj";
        public static string ServerEndpointSetting_Value = "";

        public static string ClientEndpointSetting_Id = "cc47f819-4dce-4fbb-9481-684964df4f92";
        public static string ClientEndpointSetting_Name = "ClientEndpointObj";
        public static string ClientEndpointSetting_Value = "";

        public static string MilestoneServerAddress = @"http://localhost/";
        /// <summary>
        /// The * host listens on all interfaces on port 8083, the same port that ClientHubUrl
        /// reaches through the loopback address.
        /// </summary>
        public static string ServerHubAddress = @"http://*:8083";

        public static string ClientHubUrl = @"http://127.0.0.1:8083/";

        public static string HubEndpointName = @"AlertHub";
    }
}
