// Stand-in for the video-management host's SDK: the host environment, here its log.
using System;
using System.Diagnostics;

namespace VideoOS.Platform
{
    public class EnvironmentManager
    {
        private static readonly EnvironmentManager _instance = new EnvironmentManager();

        public static EnvironmentManager Instance
        {
            get { return _instance; }
        }

        public void Log(bool isError, string location, string text)
        {
            Trace.WriteLine(DateTime.Now.ToString("s") + (isError ? " ERROR " : " ") + location + ": " + text);
        }

        public void Log(string className, bool isError, string location, string text)
        {
            Log(isError, className + "." + location, text);
        }
    }
}
