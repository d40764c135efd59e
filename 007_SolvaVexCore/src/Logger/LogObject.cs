/*
 * Writes log lines to daily text files without making the caller wait for disk. Each LogError or
 * LogEvent call builds one message, and events are first filtered by LogLevel. _Log then packs
 * class, error flag, method and message into a string array for a thread-pool item, where
 * WriteLogEntry appends it under a lock. If that append throws, the entry goes instead to a
 * sibling file whose name adds "_1" to the log name. LogObject takes its level, folder and name
 * from InitialiseLog after construction, while LogInstance_OLD takes them in its constructor and
 * leaves out property lines that mention Picture.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SolvaVex.Core.Constructs;
using SolvaVex.Core.Milestone;
using SolvaVex.Core.Utilities;

namespace SolvaVex.Core.Logger
{
    /// <summary>
    /// Runs at LogPriority.Full with the default folder and name until InitialiseLog replaces them.
    /// LogLevel can change at any time and is read again for each entry, partly on the worker
    /// thread.
    /// </summary>
    public class LogObject
    {
        public LogPriority LogLevel {get;set;}
        public string LogObjectIdentifier = "";
        /// <summary>
        /// Set while a message box from this object is open; error dialogs asked for meanwhile are
        /// skipped, not queued.
        /// </summary>
        private bool ShowingDialog;

        /// <summary>
        /// Default folder under the machine-wide application data folder, used until InitialiseLog
        /// sets another; WriteLogEntry creates it if missing.
        /// </summary>
        private string LogFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\SolvaVex";
        private string LogName = "SolvaVexLog";

        /// <summary>
        /// Appends to the main file hold the first lock and appends to the fallback file hold the
        /// second, so the two files are serialized independently.
        /// </summary>
        public object _writeTextEntryLock = new object();
        public object _writeTextEntryLock2 = new object();


        /// <summary>
        /// Taken around each trim in CleanupMessage.
        /// </summary>
        private object CleanupLock = new object();

        /// <summary>
        /// Only the identifier is set here; folder and name keep their defaults until
        /// InitialiseLog.
        /// </summary>
        public LogObject(string LogObjectName)
        {
            LogObjectIdentifier = LogObjectName;
            LogLevel = LogPriority.Full;
        }

        /// <summary>
        /// Initialises the logger
        /// </summary>
        /// <param name="_LogLevel"></param>
        /// <param name="_LogFilePath"></param>
        /// <param name="_LoggerName"></param>
        public void InitialiseLog(LogPriority _LogLevel, string _LogFilePath, string _LoggerName)
        {
            try
            {
                // Entries already queued read LogFilePath and LogName only when their worker runs,
                // so they may land under the new settings too.
                LogLevel = _LogLevel;
                LogFilePath = _LogFilePath;
                LogName = _LoggerName;
            }
            catch (Exception ex)
            {
                LogLevel = LogPriority.Full;
            }
        }

        /// <summary>
        /// Logs an exception
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="NameOfClass"></param>
        /// <param name="NameOfMethod"></param>
        /// <param name="DisplayUI"></param>
        public void LogError(Exception ex, string ClassName, string MethodName, bool DisplayUI = false)
        {
            try
            {
                // At or below Core only ex.Message is kept; above it ex.ToString() adds type,
                // inner exceptions and stack trace. A null ex throws here, and the catch below
                // drops the entry.
                string TextToLog = LogLevel <= LogPriority.Core ? ex.Message : ex.ToString();
                _Log(ClassName, true, MethodName, TextToLog);
                if (DisplayUI)
                {
                    // Shows the same text that was logged; MessageBox.Show blocks this caller
                    // until it is closed, after the entry has already been queued.
                    ShowExceptionDialog(TextToLog);
                }
            }
            catch (Exception ex_)
            {

            }
        }


        /// <summary>
        /// Logs an exception
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="NameOfClass"></param>
        /// <param name="NameOfMethod"></param>
        /// <param name="DisplayUI"></param>
        public void LogError(string ex, string ClassName, string MethodName, bool DisplayUI = false)
        {
            try
            {
                // The string is logged as given at every LogLevel; unlike the Exception overloads
                // there is no Core cut-down.
                string TextToLog = ex;
                _Log(ClassName, true, MethodName, ex);
                if (DisplayUI)
                {
                    ShowExceptionDialog(TextToLog);
                }
            }
            catch (Exception ex_)
            {

            }
        }

        /// <summary>
        /// Logs an exception and the object that caused it
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="ErrorObject"></param>
        /// <param name="NameOfClass"></param>
        /// <param name="NameOfMethod"></param>
        /// <param name="DisplayUI"></param>
        public void LogError(Exception ex, object ErrorObject, string ClassName, string MethodName, bool DisplayUI = false)
        {
            try
            {
                string TextToLog = LogLevel <= LogPriority.Core ? ex.Message : ex.ToString();
                // The object's properties follow the exception text after ": ", but the dialog
                // below shows only the exception text.
                _Log(ClassName, true, MethodName, TextToLog + ": " + GetPropertyinformation(ErrorObject));
                if (DisplayUI)
                {
                    ShowExceptionDialog(TextToLog);
                }
            }
            catch (Exception ex_)
            {

            }
        }

        /// <summary>
        /// Logs an exception and the object that caused it
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="ErrorObject"></param>
        /// <param name="NameOfClass"></param>
        /// <param name="NameOfMethod"></param>
        /// <param name="DisplayUI"></param>
        public void LogError(string ex, object ErrorObject, string ClassName, string MethodName, bool DisplayUI = false)
        {
            try
            {
                string TextToLog = ex;
                // Same layout as the Exception overload: the text, then ": ", then one property
                // per line from GetPropertyinformation.
                _Log(ClassName, true, MethodName, TextToLog + ": " + GetPropertyinformation(ErrorObject));
                if (DisplayUI)
                {
                    ShowExceptionDialog(TextToLog);
                }
            }
            catch (Exception ex_)
            {

            }
        }

        /// <summary>
        /// Displays a dialog showing the error that has occured.
        /// </summary>
        /// <param name="ErrorMessage"></param>
        private void ShowExceptionDialog(string ErrorMessage)
        {
            try
            {
                // Checked and set without a lock, so it only suppresses repeats while a box from
                // this object is already showing.
                if (!ShowingDialog)
                {
                    ShowingDialog = true;
                    System.Windows.Forms.MessageBox.Show(ErrorMessage, "An Error has Occurred", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    ShowingDialog = false;
                }
            }
            catch (Exception ex_)
            {

            }
        }

        /// <summary>
        /// Logs an event
        /// </summary>
        /// <param name="Priority"></param>
        /// <param name="EventType"></param>
        /// <param name="EventDescription"></param>
        /// <param name="NameOfClass"></param>
        /// <param name="NameOfMethod"></param>
        public void LogEvent(LogPriority Priority, string EventType, string EventDescription, string ClassName, string MethodName)
        {
            try
            {
                // Filtering happens here on the caller's thread: an event is queued only when its
                // Priority compares at or below LogLevel, so a higher LogLevel lets more events
                // through. Errors are not filtered by level.
                if (Priority <= LogLevel)
                {
                    // Each part is cleaned separately, and _Log cleans the joined text again;
                    // EventType " Start " with EventDescription " x\0" gives "Start : x".
                    _Log(ClassName, false, MethodName, CleanupMessage(EventType) + " : " + CleanupMessage(EventDescription));
                }
            }
            catch (Exception ex)
            {

            }

        }

        /// <summary>
        /// Logs an event and the object that was centrol to it
        /// </summary>
        /// <param name="Priority"></param>
        /// <param name="EventType"></param>
        /// <param name="EventObject"></param>
        /// <param name="NameOfClass"></param>
        /// <param name="NameOfMethod"></param>
        public void LogEvent(LogPriority Priority, string EventType, object EventObject, string ClassName, string MethodName)
        {
            try
            {
                if (Priority <= LogLevel)
                {
                    // Properties start on their own line after " : ". Each ends with a newline,
                    // and the last one is stripped when _Log trims the joined text.
                    _Log(ClassName, false, MethodName,  CleanupMessage(EventType) + " : " + Environment.NewLine + GetPropertyinformation(EventObject));
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Turns ReflectionHelper's ';'-separated property string into one property per line;
        /// "A=1;B=2" becomes "A=1", newline, "B=2", newline. If anything throws along the way, it
        /// returns an empty string.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        [System.Security.SecurityCritical]
        public string GetPropertyinformation(object EventObject)
        {
            try
            {
                string[] msg = ReflectionHelper.GetPropertiesString(EventObject).Split(Convert.ToChar(";"));
                string lines = "";
                foreach (string x in msg)
                {
                    lines += x + Environment.NewLine;
                }
                return lines;
            }
            catch (Exception ex_)
            {

            }
            return "";
        }

        /// <summary>
        /// Cleans the message on the caller's thread and queues the write, so callers return before
        /// the file is touched. Entries queued close together may be appended out of call order,
        /// because pool items can run concurrently and the lock only keeps them apart.
        /// </summary>
        private void _Log(string nameofClass, bool isError, string nameofMethod, string msg)
        {
            // The work item takes one object, so isError travels as "True" or "False" and
            // WriteLogEntry parses it back with Convert.ToBoolean; the order here must match the
            // indexes read there.
            string[] _MessageStrings = new string[] {nameofClass,isError.ToString(),nameofMethod,CleanupMessage(msg)};
            ThreadPool.QueueUserWorkItem(new WaitCallback(WriteLogEntry), _MessageStrings);
        }

        /// <summary>
        /// Trims whitespace and null characters from both ends of the message to be logged
        /// </summary>
        /// <param name="Mesg"></param>
        /// <returns></returns>
        private string CleanupMessage(string Mesg)
        {
            try
            {
                lock (CleanupLock)
                {
                    // Trim() drops whitespace but not '\0', and Trim('\0') drops only nulls, so "
                    // a\0" becomes "a". A null message makes Trim throw and comes back as null.
                    return Mesg.Trim().Trim('\0');
                }
            }
            catch(Exception ex)
            {
                return Mesg;
            }
        }

        /// <summary>
        /// Runs on a pool thread and expects the four-string array that _Log builds.
        /// </summary>
        private void WriteLogEntry(object MessageData)
        {
            try
            {
                string[] BreakDown = MessageData as string[];
                string nameofClass = BreakDown[0];
                bool isError = Convert.ToBoolean(BreakDown[1]);
                string nameofMethod = BreakDown[2];
                string msg = BreakDown[3];

                string nameLog = LogName;
                // At vDev or above each class gets its own file, named after the class instead of
                // LogName; a class "HubClientManager" writes HubClientManager followed by yyyyMMdd
                // and ".log".
                if (LogLevel >= LogPriority.vDev)
                {
                    nameLog = nameofClass;
                }

                try
                {
                    lock (_writeTextEntryLock)
                    {
                        DateTime NowTime = DateTime.Now;
                        // The directory check and the append happen under the same lock, so two
                        // entries from this object are never written at the same moment.
                        string LocalLogFilePath = LogFilePath;
                        if (!Directory.Exists(LocalLogFilePath)) Directory.CreateDirectory(LocalLogFilePath);
                        // One file per day, e.g. "SolvaVexLog20240105.log"; each line reads
                        // "2024-01-05 13:04:22 Error: name (class): method: msg".
                        File.AppendAllText(string.Format(@"{0}\{1}{2}.log", LocalLogFilePath, nameLog, NowTime.ToString("yyyyMMdd")), string.Format("{0} {1}: {2} ({3}): {4}: {5}" + "\r\n", NowTime.ToString("yyyy-MM-dd HH:mm:ss"), isError ? "Error" : "Debug", nameLog, nameofClass, nameofMethod, msg));
                    }
                }
                catch (Exception log_ex1)
                {
                    // Reached when the main append throws, for example while the file is held open
                    // elsewhere. The entry goes to nameLog + "_1", such as "SolvaVexLog_1" plus
                    // the date, under its own lock, while the line itself still names nameLog
                    // without the suffix.
                    lock (_writeTextEntryLock2)
                    {
                        DateTime NowTime2 = DateTime.Now;
                        string LocalLogFilePath2 = LogFilePath;
                        if (!Directory.Exists(LocalLogFilePath2)) Directory.CreateDirectory(LocalLogFilePath2);
                        File.AppendAllText(string.Format(@"{0}\{1}{2}.log", LocalLogFilePath2, nameLog + "_1", NowTime2.ToString("yyyyMMdd")), string.Format("{0} {1}: {2} ({3}): {4}: {5}" + "\r\n", NowTime2.ToString("yyyy-MM-dd HH:mm:ss"), isError ? "Error" : "Debug", nameLog, nameofClass, nameofMethod, msg));
                    }
                }

            }
            catch (Exception log_ex3)
            {
                //NOTHING MORE WE CAN DO
            }
        }

    }

    /// <summary>
    /// Variant of LogObject that is configured in its constructor. Its files are always named after
    /// LogName at every LogLevel, and its LogEvent overloads clean only the joined message, not
    /// each part.
    /// </summary>
    public class LogInstance_OLD
    {
        public LogPriority LogLevel { get; set; }
        private string LogFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\SolvaVex";
        private string LogName = "SolvaVexLog";
        public object _writeTextEntryLock = new object();
        public object _writeTextEntryLock2 = new object();
        private bool LogToMilestone = false;
        private bool ShowingDialog;
        /// <summary>
        /// Level, folder and name are fixed here; only LogLevel can be changed afterwards.
        /// </summary>
        public LogInstance_OLD(LogPriority _LogLevel, string _LogFilePath, string _LoggerName)
        {
            LogLevel = _LogLevel;
            LogFilePath = _LogFilePath;
            LogName = _LoggerName;
        }

        /// <summary>
        /// Logs an exception
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="NameOfClass"></param>
        /// <param name="NameOfMethod"></param>
        /// <param name="DisplayUI"></param>
        public void LogError(Exception ex, string ClassName,string MethodName, bool DisplayUI = false)
        {
            try
            {
                // Same cut-down as LogObject: only the message at or below Core, and the full
                // ToString above it.
                string TextToLog = LogLevel <= LogPriority.Core ? ex.Message : ex.ToString();
                _Log(ClassName, true, MethodName, TextToLog);
                if (DisplayUI)
                {
                    ShowExceptionDialog(TextToLog);
                }
            }
            catch (Exception ex_)
            {

            }
        }
        

        /// <summary>
        /// Logs an exception
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="NameOfClass"></param>
        /// <param name="NameOfMethod"></param>
        /// <param name="DisplayUI"></param>
        public void LogError(string ex, string ClassName, string MethodName, bool DisplayUI = false)
        {
            try
            {
                string TextToLog = ex;
                _Log(ClassName, true, MethodName, ex);
                if (DisplayUI)
                {
                    ShowExceptionDialog(TextToLog);
                }
            }
            catch (Exception ex_)
            {

            }
        }

        /// <summary>
        /// Logs an exception and the object that caused it
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="ErrorObject"></param>
        /// <param name="NameOfClass"></param>
        /// <param name="NameOfMethod"></param>
        /// <param name="DisplayUI"></param>
        public void LogError(Exception ex, object ErrorObject, string ClassName, string MethodName, bool DisplayUI = false)
        {
            try
            {
                string TextToLog = LogLevel <= LogPriority.Core ? ex.Message : ex.ToString();
                // Properties follow the exception text after ": "; the dialog shows only the
                // exception text.
                _Log(ClassName, true, MethodName, TextToLog + ": " + GetPropertyinformation(ErrorObject));
                if (DisplayUI)
                {
                    ShowExceptionDialog(TextToLog);
                }
            }
            catch (Exception ex_)
            {

            }
        }

        /// <summary>
        /// Logs an exception and the object that caused it
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="ErrorObject"></param>
        /// <param name="NameOfClass"></param>
        /// <param name="NameOfMethod"></param>
        /// <param name="DisplayUI"></param>
        public void LogError(string ex, object ErrorObject, string ClassName, string MethodName, bool DisplayUI = false)
        {
            try
            {
                string TextToLog = ex;
                _Log(ClassName, true, MethodName, TextToLog + ": " + GetPropertyinformation(ErrorObject));
                if (DisplayUI)
                {
                    ShowExceptionDialog(TextToLog);
                }
            }
            catch (Exception ex_)
            {

            }
        }

        /// <summary>
        /// Displays a dialog showing the error that has occured.
        /// </summary>
        /// <param name="ErrorMessage"></param>
        private void ShowExceptionDialog(string ErrorMessage)
        {
            try
            {
                if (!ShowingDialog)
                {
                    ShowingDialog = true;
                    System.Windows.Forms.MessageBox.Show(ErrorMessage, "An Error has Occurred", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    ShowingDialog = false;
                }
            }
            catch (Exception ex_)
            {

            }
        }

        /// <summary>
        /// Logs an event
        /// </summary>
        /// <param name="Priority"></param>
        /// <param name="EventType"></param>
        /// <param name="EventDescription"></param>
        /// <param name="NameOfClass"></param>
        /// <param name="NameOfMethod"></param>
        public void LogEvent(LogPriority Priority, string EventType, string EventDescription, string ClassName, string MethodName)
        {
            try
            {
                // Only events pass this check; every LogError call is queued at any LogLevel.
                if (Priority <= LogLevel)
                {
                    // Only the joined text is cleaned, in _Log, so a '\0' at the end of EventType
                    // stays inside the line: "Start\0" with "x" gives "Start\0 : x".
                    _Log(ClassName, false, MethodName, EventType + " : " + EventDescription);
                }
            }
            catch (Exception ex)
            {

            }

        }

        /// <summary>
        /// Logs an event and the object that was centrol to it
        /// </summary>
        /// <param name="Priority"></param>
        /// <param name="EventType"></param>
        /// <param name="EventObject"></param>
        /// <param name="NameOfClass"></param>
        /// <param name="NameOfMethod"></param>
        public void LogEvent(LogPriority Priority, string EventType, object EventObject, string ClassName, string MethodName)
        {
            try
            {
                if (Priority <= LogLevel)
                {
                    _Log(ClassName, false, MethodName, EventType + " : " + Environment.NewLine + GetPropertyinformation(EventObject));
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Unlike LogObject's version, any line containing "Picture" is left out;
        /// "Id=5;PictureData=abc;Name=a" yields just the Id and Name lines.
        /// </summary>
        public string GetPropertyinformation(object EventObject)
        {
            try
            {
                string[] msg = ReflectionHelper.GetPropertiesString(EventObject).Split(Convert.ToChar(";"));
                string lines = "";
                foreach (string x in msg)
                {
                    if (!x.Contains("Picture"))  // Picture contents would flood the logs
                    {
                        lines += x + Environment.NewLine;
                    }
                }
                return lines;
            }
            catch (Exception ex_)
            {

            }
            return "";
        }

        /// <summary>
        /// Public here, so a caller can queue an entry with no level check; the message is still
        /// cleaned first.
        /// </summary>
        public void _Log(string nameofClass, bool isError, string nameofMethod, string msg)
        {
            string[] _MessageStrings = new string[] { nameofClass, isError.ToString(), nameofMethod, CleanupMessage(msg) };
            ThreadPool.QueueUserWorkItem(new WaitCallback(WriteLogEntry), _MessageStrings);
        }

        /// <summary>
        /// Trims whitespace and null characters from both ends of the message to be logged
        /// </summary>
        /// <param name="Mesg"></param>
        /// <returns></returns>
        private string CleanupMessage(string Mesg)
        {
            try
            {
                // No lock is taken here, unlike LogObject; a null message makes Trim throw and
                // comes back unchanged.
                return Mesg.Trim().Trim('\0');
            }
            catch (Exception ex)
            {
                return Mesg;
            }
        }

        /// <summary>
        /// Runs on a pool thread from _Log and reads the same four-string layout as LogObject's
        /// WriteLogEntry.
        /// </summary>
        public void WriteLogEntry(object MessageData)
        {
            try
            {
                string[] BreakDown = MessageData as string[];
                string nameofClass = BreakDown[0];
                bool isError = Convert.ToBoolean(BreakDown[1]);
                string nameofMethod = BreakDown[2];
                string msg = BreakDown[3];

                if(LogToMilestone  && MilestoneLog.WriteLogToMilestone(nameofClass, isError, LogName, nameofMethod, msg))
                {
                    return;
                }
                try
                {
                    lock (_writeTextEntryLock)
                    {
                        DateTime NowTime = DateTime.Now;
                        string LocalLogFilePath = LogFilePath;
                        if (!Directory.Exists(LocalLogFilePath)) Directory.CreateDirectory(LocalLogFilePath);
                        // The file name always uses LogName, and the line layout matches
                        // LogObject's.
                        File.AppendAllText(string.Format(@"{0}\{1}{2}.log", LocalLogFilePath, LogName, NowTime.ToString("yyyyMMdd")), string.Format("{0} {1}: {2} ({3}): {4}: {5}" + "\r\n", NowTime.ToString("yyyy-MM-dd HH:mm:ss"), isError ? "Error" : "Debug", LogName, nameofClass, nameofMethod, msg));
                    }
                }
                catch (Exception log_ex1)
                {
                    // The fallback goes to LogName + "_1" under the second lock, and the line
                    // still shows LogName without the suffix.
                    lock (_writeTextEntryLock2)
                    {
                        DateTime NowTime2 = DateTime.Now;
                        string LocalLogFilePath2 = LogFilePath;
                        if (!Directory.Exists(LocalLogFilePath2)) Directory.CreateDirectory(LocalLogFilePath2);
                        File.AppendAllText(string.Format(@"{0}\{1}{2}.log", LocalLogFilePath2, LogName + "_1", NowTime2.ToString("yyyyMMdd")), string.Format("{0} {1}: {2} ({3}): {4}: {5}" + "\r\n", NowTime2.ToString("yyyy-MM-dd HH:mm:ss"), isError ? "Error" : "Debug", LogName, nameofClass, nameofMethod, msg));
                    }
                }

            }
            catch (Exception log_ex3)
            {
                //NOTHING MORE WE CAN DO
            }
        }

    }
}
