/*
 * Gathers shared settings for the federation components: folder and database paths, log and
 * service names, the id, name and empty value of three stored settings, and default service
 * addresses. All are mutable static fields, and the endpoint and login objects copy the current
 * value when constructed, so a later change reaches only objects built afterwards.
 */
using System;

namespace welnoTia.Milestone.Federated.Shared.Models
{
    public static class Defaults
    {
        public static String AppFolder = "C:\\ProgramData\\SolvaVex\\Federation\\";
        /// <summary>
        /// Static initializers run in textual order, so AppFolder must stay above these lines or
        /// Path.Combine would receive null and throw. The paths are computed once, so reassigning
        /// AppFolder later leaves them unchanged.
        /// </summary>
        public static String LogFolder = System.IO.Path.Combine(AppFolder, "Logs");
        public static String SettingsFolder = System.IO.Path.Combine(AppFolder, "Settings");
        public static String SettingsDbPath = System.IO.Path.Combine(SettingsFolder, "SpSettingsDb.db");

        public static string TrayLogName = "TrayApp";
        public static string TrayServiceDisplayName = "welnoTia Federation";
        public static string ServiceLogName = "Service";

        public static string LocalSCSqliteDbPassword = "<sqlite-db-password>";

        public static string MilestoneLoginSetting_Id = "f325d56f-0ab1-4ccc-9f68-b422e6a8b77a";
        public static string MilestoneLoginSetting_Name = "MilestoneLoginObj";
        public static string MilestoneLoginSetting_Value = "";

        public static string ServerEndpointSetting_Id = "0ce79af0-52a4-4cb5-b306-8fa53f3b3453";
        public static string ServerEndpointSetting_Name = "ServerEndpointObj";
        public static string ServerEndpointSetting_Value = "";

        public static string ClientEndpointSetting_Id = "cc47f819-4dce-4fbb-9481-684964df4f92";
        public static string ClientEndpointSetting_Name = "ClientEndpointObj";
        public static string ClientEndpointSetting_Value = "";

        public static string MilestoneServerAddress = "http://localhost/";
        public static string ServerHubAddress = "http://localhost:8083/alerthub";
        public static string ClientHubUrl = "http://127.0.0.1:8080/";
        public static string HubEndpointName = "AlertHub";

        /// <summary>
        /// Parsed when the class first initializes; a malformed string would throw there and
        /// surface as TypeInitializationException on any use of Defaults.
        /// </summary>
        public static Guid welnoTiaRulesEventId = new Guid( "f2f9f5a7-2714-4113-b70a-7c93a5a81b05");
    }
}
