/*
 * Appends one-line error and info records straight to a daily text file, with no buffering or
 * level filter. Each static write builds a colon-separated line and passes it to WriteToLog, which
 * relies on shared static fields for path, machine and user. The first write with no path set
 * builds the lazy singleton, whose constructor fills those fields and creates the folder.
 * Constructing any instance recomputes the path from the current date, so the file name stays
 * fixed between constructions. LogError swallows its own failures, while LogInfo lets them reach
 * the caller.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using SolvaVex.Core.Constructs;
using SolvaVex.Core.Utilities;

namespace SolvaVex.Core.Logger
{
    public class TextFileLog
    {
        /// <summary>
        /// PcName and UserName stay empty until a TextFileLog is constructed, so lines written before
        /// that carry empty fields.
        /// </summary>
        static string PcName = "";
        static string UserName = "";
        /// <summary>
        /// Root folder; the constructor adds the executing assembly's name as a subfolder beneath
        /// it.
        /// </summary>
        static string LogFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        static string LogFilePath = "";
        static TextFileLog instance;

        /// <summary>
        /// Reading this is what triggers path and folder setup on first use.
        /// </summary>
        static TextFileLog Instance
        {
            get 
            {
                if (instance == null)
                {
                    instance = new TextFileLog();
                }
                return instance;
            }
        }

        public TextFileLog()
        {
            try
            {
                string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;

                UserName = Environment.UserName;
                PcName = Environment.MachineName;

                DateTime date = DateTime.Now;

                // Year, month and day separated by spaces, giving root\assembly\yyyy MM dd.txt.
                string logDateFileName = date.ToString("yyyy MM dd");
                LogFilePath = LogFolderPath + "\\" + assemblyName + "\\" + logDateFileName + ".txt";
            }
            catch { throw; }


            try
            {
                // Creates the folder if missing; an I/O or access error propagates out of the
                // constructor.
                DirectoryInfo dtInfo = new DirectoryInfo(Path.GetDirectoryName(LogFilePath));
                if (!dtInfo.Exists)
                {
                    dtInfo.Create();
                }
            }
            catch { throw; }
        }

        /// <summary>
        /// These overloads fill in an empty message and null data.
        /// </summary>
        public static void LogError(string className, string methodName, Exception ex)
        {
            LogError(className, methodName, ex, "");
        }

        public static void LogError(string className, string methodName, Exception ex, string message)
        {
            LogError(className, methodName, ex, message, null);
        }

        /// <summary>
        /// Line layout: time as HH.mm.ss, machine, user, "Error", class, method, message, then
        /// exception details, each field followed by " : ". A null ex throws inside the try and is
        /// swallowed, so nothing is written.
        /// </summary>
        public static void LogError(string className, string methodName, Exception ex, string message, object data)
        {
            try
            {
                string logTime = DateTime.Now.ToString("HH.mm.ss") + " : ";
                string logPcName = PcName + " : ";
                string logUserName = UserName + " : ";
                string logType = "Error : ";
                string logClassName = className + " : ";
                string logMethodName = methodName + " : ";
                string logMessage = message + " : ";

                string logException = "ErrorDetails : ";

                if (ex.Message != null)
                {
                    logException = logException + "Message - " + ex.Message.ToString() + Environment.NewLine;
                }

                if (ex.InnerException != null)
                {
                    // The inner exception is added in full ToString form with its own stack trace,
                    // while the outer one is split into message and stack trace.
                    logException = logException + "InnerException - " + ex.InnerException.ToString() + Environment.NewLine;
                }
                if (ex.StackTrace != null)
                {
                    logException = logException + "StackTrace - " + ex.StackTrace;
                }

                // Property lines follow the stack trace; empty when data is null.
                string logData = GetObjectProperties(data);

                string logLine = logTime + logPcName + logUserName + logType + logClassName + logMethodName + logMessage + logException + logData;

                WriteToLog(logLine);
            }
            catch { }
        }

        public static void LogInfo(LogPriority logPriority, string className, string methodName, string message)
        {
            LogInfo(logPriority, className, methodName, message, null);
        }

        public static void LogInfo(LogPriority logPriority, string className, string methodName, string message, object data)
        {
            // Same layout as LogError with type "Info" and no exception part; unlike LogError, the
            // catch rethrows, so a failed append surfaces to the caller.
            try
            {
                string logTime = DateTime.Now.ToString("HH.mm.ss") + " : ";
                string logPcName = PcName + " : ";
                string logUserName = UserName + " : ";
                string logType = "Info : ";
                string logClassName = className + " : ";
                string logMethodName = methodName + " : ";
                string logMessage = message + " : ";

                string logData = GetObjectProperties(data);

                string logLine = logTime + logPcName + logUserName + logType + logClassName + logMethodName + logMessage + logData;

                WriteToLog(logLine);
            }
            catch { throw; }
        }

        private static void WriteToLog(string logLine)
        {
            try
            {
                // Before any TextFileLog was constructed the path is still empty; Instance constructs
                // one, which sets the path and creates its folder.
                if (string.IsNullOrEmpty(LogFilePath))
                {
                    _ = Instance;
                }

                // AppendAllText opens, appends and closes the file on each call and creates the
                // file if absent; the folder must already exist, which construction ensures.
                File.AppendAllText(LogFilePath, logLine + Environment.NewLine);
            }
            catch { throw; }
        }

        /// <summary>
        /// Builds "Properties :" followed by one Name=Value line per property reported by
        /// ReflectObject, with "Name=" for a null value. Null data gives an empty string, and a
        /// reflection failure returns whatever was built up to that point.
        /// </summary>
        private static string GetObjectProperties(object data)
        {
            string logData = "";

            try
            {
                if (data != null)
                {
                    logData = logData + "Properties : " + Environment.NewLine;

                    ReflectObject r = new ReflectObject();

                    foreach (ReflectObject.PropertyInformation p in r.GetObjectProperties(data))
                    {
                        if (p.Value != null)
                        {
                            logData = logData + p.Name + "=" + p.Value.ToString();
                        }
                        else
                        {
                            logData = logData + p.Name + "=";
                        }

                        logData = logData + Environment.NewLine;
                    }
                }
            }
            catch { }

            return logData;
        }
    }
}
