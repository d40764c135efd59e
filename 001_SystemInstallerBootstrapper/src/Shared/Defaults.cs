namespace Shared
{
    public static class Defaults
    {
        public static string mainversion = "2023.1.0";
        public static string MajorVersion = "2023 R1";

        // The federation service's data folder; the launcher lets the machine's users modify it after installing the service.
        public static string MS_HubMainFolder = "C:\\ProgramData\\SolvaVex\\Federation\\";
    }
}
