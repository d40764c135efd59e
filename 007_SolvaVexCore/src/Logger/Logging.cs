/*
 * Keeps a static registry of LogObject loggers keyed by name and routes error calls to the one
 * with the matching name. Initialise_New_Log must run for a name before errors sent to that name
 * are recorded. Calls for an unknown name do nothing, and any exception raised while logging is
 * swallowed.
 */
using System;
using System.Collections.Generic;
using SolvaVex.Core.Constructs;
using SolvaVex.Core.Utilities;

namespace SolvaVex.Core.Logger
{
    public static class Logging
    {
        /// <summary>
        /// Shared across the whole process; entries are added here and never removed.
        /// </summary>
        private static List<LogObject> Loggers = new List<LogObject>();

        public static void Initialise_New_Log(string LogInstanceName, LogPriority _LogLevel, string _LogFilePath, string _LogFileName)
        {
            // A second call with a name already present is ignored, so the first call's level,
            // path and file name stay in force.
            if(!Logging.Loggers.Exists(X => X.LogObjectIdentifier == LogInstanceName))
            {
                LogObject TempLogger = new LogObject(LogInstanceName);
                TempLogger.InitialiseLog(_LogLevel,_LogFilePath,_LogFileName);
                Loggers.Add(TempLogger);
            }
        }
        
        
        public static void LogError(string LogInstanceName,Exception ex, string ClassName, string MethodName, bool DisplayUI = false)
        {
            try
            {
                // Find returns null when no logger has this name, so the error is dropped without
                // notice.
                LogObject TempLogger = Loggers.Find(X => X.LogObjectIdentifier == LogInstanceName);
                if(TempLogger != null)
                {
                    TempLogger.LogError(ex, ClassName, MethodName, DisplayUI);
                }
            }
            catch (Exception ex_)
            {

            }
        }

        public static void LogError(string LogInstanceName, string ex, string ClassName, string MethodName, bool DisplayUI = false)
        {
            try
            {
                LogObject TempLogger = Loggers.Find(X => X.LogObjectIdentifier == LogInstanceName);
                if (TempLogger != null)
                {
                    TempLogger.LogError(ex, ClassName, MethodName, DisplayUI);
                }
            }
            catch (Exception ex_)
            {

            }
        }

        public static void LogError(string LogInstanceName, Exception ex, object ErrorObject, string ClassName, string MethodName, bool DisplayUI = false)
        {
            try
            {
                LogObject TempLogger = Loggers.Find(X => X.LogObjectIdentifier == LogInstanceName);
                if (TempLogger != null)
                {
                    TempLogger.LogError(ex, ClassName, MethodName, DisplayUI);
                }
            }
            catch (Exception ex_)
            {

            }
        }

        public static void LogError(string LogInstanceName, string ex, object ErrorObject, string ClassName, string MethodName, bool DisplayUI = false)
        {
            try
            {
                LogObject TempLogger = Loggers.Find(X => X.LogObjectIdentifier == LogInstanceName);
                if (TempLogger != null)
                {
                    TempLogger.LogError(ex, ClassName, MethodName, DisplayUI);
                }
            }
            catch (Exception ex_)
            {

            }
        }
    }
}
