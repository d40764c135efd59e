/*
 * Buffers log entries from many callers into named log items and flushes them to disk on a
 * background thread. Every error and event call funnels into Write_Entry_Into_Log, which finds or
 * creates the Individual_Log_Item for the current LogName, hands it a four-field entry, then calls
 * CheckWriter so the writer thread starts on first use. The thread wakes every LogWriteTimeMs and
 * calls WriteLogDataToDisk on each item under LogLock, the same lock that guards the LogsToWrite
 * list. StartLog only assigns settings, so it must run before the first entry for that entry to
 * use the chosen name, folder and retention. Console helpers and an optional error dialog sit
 * alongside the file path.
 */
using System;
using System.Reflection;
using VideoOS.Platform;
using System.Linq;
using SolvaVex.Core.Utilities;
using SolvaVex.Core.Constructs;

namespace SolvaVex.Core.Logger
{

    public static class Log
    {
        /// <summary>
        /// Default folder handed to a log item created before StartLog replaces it; it is joined
        /// with a backslash, so it is a Windows-style path.
        /// </summary>
        static string LogFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\SolvaVex";
        public static string LogName = "SolvaVexLog";
        static bool LogToMilestone = false;
        /// <summary>
        /// Retention days passed to each newly created log item; StartLog overwrites it and
        /// defaults to 30 there, so 14 applies only if StartLog is never called.
        /// </summary>
        public static int Log_Cleanup_Days = 14;
        /// <summary>
        /// Guards LogsToWrite and each flush, so adding, finding or removing an item never overlaps
        /// an item being written to disk.
        /// </summary>
        static object LogLock = new object();
        /// <summary>
        /// At most one item per log name, kept so by Create_New_Log_Instance.
        /// </summary>
        static System.Collections.Generic.List<Individual_Log_Item> LogsToWrite = new System.Collections.Generic.List<Individual_Log_Item>();
        static bool ShowingDialog = false;
        static System.Threading.Thread BackgroundWorkerThread = null;
        /// <summary>
        /// Read by the worker loop and CheckWriter; set only in StopWriter and cleared only in
        /// ReStartWriter, both under StartStop.
        /// </summary>
        static bool STOP = false;
        static object StartStop = new object();
        /// <summary>
        /// Sleep between flushes, in milliseconds.
        /// </summary>
        static int LogWriteTimeMs = 500;
        static object ConsoleLock1 = new object();
        static object ConsoleLock2 = new object();
        static object ConsoleLock3 = new object();
        /// <summary>
        /// Lock1 to Lock8 each serialize a single LogError or LogEvent overload; different
        /// overloads can run at the same time, and only the list access inside Write_Entry_Into_Log
        /// is shared under LogLock.
        /// </summary>
        static object Lock1 = new object();
        static object Lock2 = new object();
        static object Lock3 = new object();
        static object Lock4 = new object();
        static object Lock7 = new object();
        static object Lock8 = new object();
        static object Lock5 = new object();
        static object Lock6 = new object();
        /// <summary>
        /// Filter threshold for LogEvent and the detail level of exception text in LogError; the
        /// static constructor starts it at Full.
        /// </summary>
        public static LogPriority LogLevel { get; set; }

        static Log()
        {
            LogLevel = LogPriority.Full;
        }

        /// <summary>
        /// Stops any running writer, waiting for it, then starts a fresh one with the new interval;
        /// clearing STOP here is what lets CheckWriter start threads again.
        /// </summary>
        public static void ReStartWriter(int _LogWriteTimeMs = 500)
        {
            LogWriteTimeMs = _LogWriteTimeMs;
            //stop the thread if its already running
            StopWriter();

            //Now restart it
            lock (StartStop)
            {
                if (BackgroundWorkerThread == null)
                {
                    STOP = false;
                    BackgroundWorkerThread = new System.Threading.Thread(BackgroundWorker);
                    // A background thread does not keep the process alive once its foreground
                    // threads end.
                    BackgroundWorkerThread.IsBackground = true;
                    BackgroundWorkerThread.Start();
                }
            }
        }

        private static void StopWriter()
        {
            lock (StartStop)
            {
                if (BackgroundWorkerThread != null)
                {
                    STOP = true;
                    // Waits at most 2000 ms for the loop to notice STOP; the reference is cleared
                    // either way.
                    BackgroundWorkerThread.Join(2000);
                    BackgroundWorkerThread = null;
                }
            }
        }

        /// <summary>
        /// Called after every entry: starts the writer lazily the first time, and does nothing
        /// while StopWriter holds STOP true.
        /// </summary>
        public static void CheckWriter()
        {
            //prevent restart
            if (!STOP)
            {
                //Now restart it
                lock (StartStop)
                {
                    if (BackgroundWorkerThread == null)
                    {
                        BackgroundWorkerThread = new System.Threading.Thread(BackgroundWorker);
                        BackgroundWorkerThread.IsBackground = true;
                        BackgroundWorkerThread.Start();
                    }
                }
            }
        }

        private static void BackgroundWorker()
        {
            while (!STOP)
            {
                // One wake-and-flush cycle per pass; any failure is swallowed and the loop sleeps
                // and retries, so the thread ends only through STOP.
                try
                {
                    //wake up every 500ms to check the file
                    System.Threading.ManualResetEvent me = new System.Threading.ManualResetEvent(false);
                    // The event is never set, so WaitOne simply times out after LogWriteTimeMs and
                    // acts as a sleep; with the default 500 the loop flushes about twice a second.
                    me.WaitOne(LogWriteTimeMs);

                    //now write the contents to the disk
                    if ((!STOP) && (LogsToWrite != null) && (LogsToWrite.Count > 0))
                    {
                        for (int i = 0; i < LogsToWrite.Count(); i++)
                        {
                            // LogLock is taken per item rather than around the loop, so callers
                            // adding entries or items wait only for one item's flush at a time.
                            lock (LogLock)
                            {
                                LogsToWrite[i].WriteLogDataToDisk();
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Only stores settings; it neither starts the writer nor changes existing log items. A new
        /// LogName sends later entries to a new item built from the path and cleanup days current
        /// at that moment.
        /// </summary>
        public static void StartLog(LogPriority _LogLevel, string _LogFilePath, string _LoggerName, bool _TryLogToMilestone = false, int _Log_Cleanup_Days = 30)
        {
            #region Setup Heavy Log
            try
            {
                LogLevel = _LogLevel;
                LogFilePath = _LogFilePath;
                LogName = _LoggerName;
                LogToMilestone = _TryLogToMilestone;
                Log_Cleanup_Days = _Log_Cleanup_Days;

            }
            catch (Exception) { LogLevel = LogPriority.Full; }
            #endregion
        }

        #region Console
        /// <summary>
        /// Prints a timestamped line tagged [Info] or [Error]; errors are always red and ignore
        /// TextColour. With Error true and "Disk full", the output is the local time as yyyy-MM-dd
        /// HH:mm:ss (24-hour), then "[Error] Disk full".
        /// </summary>
        public static void WriteToConsole(bool Error, string Message, ConsoleColor TextColour = ConsoleColor.White)
        {
            lock (ConsoleLock1)
            {
                // Have an option to write to the console
                try
                {
                    string TS = "Info";

                    if (Error == true)
                    {
                        TS = "Error";
                        Console.ForegroundColor = ConsoleColor.Red;
                    }
                    else
                    {
                        Console.ForegroundColor = TextColour;
                    }

                    Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [" + TS + "] " + Message);
                    // The console colour is process-wide, so it is reset to keep later output
                    // untinted.
                    Console.ResetColor();
                }
                catch (Exception ex)
                {
                    // A console failure goes to the file log instead of being raised to the
                    // caller.
                    LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                }
            }
        }

        /// <summary>
        /// Prints the message as given, with no timestamp or tag.
        /// </summary>
        public static void WriteToConsole(string Message, ConsoleColor TextColour = ConsoleColor.White)
        {
            // Each overload locks its own object, so output from different overloads can
            // interleave and set colours concurrently.
            lock (ConsoleLock2)
            {
                // Have an option to write to the console
                try
                {
                    Console.ForegroundColor = TextColour;
                    Console.WriteLine(Message);
                    Console.ResetColor();
                }
                catch (Exception ex)
                {
                    LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                }
            }
        }

        /// <summary>
        /// Same as the first overload but stamps the supplied WriteTime instead of the current
        /// time.
        /// </summary>
        public static void WriteToConsole(DateTime WriteTime, bool Error, string Message, ConsoleColor TextColour = ConsoleColor.White)
        {
            lock (ConsoleLock3)
            {
                // Have an option to write to the console
                try
                {
                    string TS = "Info";

                    if (Error == true)
                    {
                        TS = "Error";
                        Console.ForegroundColor = ConsoleColor.Red;
                    }
                    else
                    {
                        Console.ForegroundColor = TextColour;
                    }

                    Console.WriteLine(WriteTime.ToString("yyyy-MM-dd HH:mm:ss") + " [" + TS + "] " + Message);
                    Console.ResetColor();
                }
                catch (Exception ex)
                {
                    LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                }
            }
        }
        #endregion

        #region Error Event
        /// <summary>
        /// Error entries are always written; LogLevel only picks the text: at or below Heavy just
        /// ex.Message, otherwise ex.ToString(), which adds the type, stack trace and inner
        /// exceptions.
        /// </summary>
        public static void LogError(Exception ex, string ClassName, string MethodName, bool DisplayUI = false)
        {
            lock (Lock1)
            {
                try
                {
                    string Temp = LogLevel <= LogPriority.Heavy ? ex.Message : ex.ToString();

                    Write_Entry_Into_Log(ClassName, true, MethodName, Temp);

                    #region Display UI
                    // The dialog opens while Lock1 is held and MessageBox.Show blocks, so other
                    // calls to this overload wait until the user closes it.
                    if (DisplayUI == true)
                    {
                        ShowExceptionDialog(Temp);
                    }
                    #endregion

                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Writes the string unchanged, with no LogLevel check.
        /// </summary>
        public static void LogError(string ex, string ClassName, string MethodName, bool DisplayUI = false)
        {
            lock (Lock2)
            {
                try
                {
                    string Temp = ex;

                    Write_Entry_Into_Log(ClassName, true, MethodName, ex);

                    #region Display UI
                    if (DisplayUI == true)
                    {
                        ShowExceptionDialog(Temp);
                    }
                    #endregion

                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Appends ": " and the object's properties, one per line via GetPropertyinformation, after
        /// the exception text; the dialog shows only the exception text.
        /// </summary>
        public static void LogError(Exception ex, object ErrorObject, string ClassName, string MethodName, bool DisplayUI = false)
        {
            lock (Lock3)
            {
                try
                {
                    string Temp = LogLevel <= LogPriority.Heavy ? ex.Message : ex.ToString();

                    Write_Entry_Into_Log(ClassName, true, MethodName, Temp + ": " + GetPropertyinformation(ErrorObject));

                    #region Display UI
                    if (DisplayUI == true)
                    {
                        ShowExceptionDialog(Temp);
                    }
                    #endregion

                }
                catch (Exception) { }

            }
        }

        /// <summary>
        /// String form of the previous overload; the message is written unchanged before the
        /// property list.
        /// </summary>
        public static void LogError(string ex, object ErrorObject, string ClassName, string MethodName, bool DisplayUI = false)
        {
            lock (Lock4)
            {
                try
                {
                    string Temp = ex;

                    Write_Entry_Into_Log(ClassName, true, MethodName, Temp + ": " + GetPropertyinformation(ErrorObject));

                    #region Display UI
                    if (DisplayUI == true)
                    {
                        ShowExceptionDialog(Temp);
                    }
                    #endregion

                }
                catch (Exception) { }

            }
        }

        /// <summary>
        /// ErrorObject is already text and is appended verbatim after ": ".
        /// </summary>
        public static void LogError(string ex, string ErrorObject, string ClassName, string MethodName, bool DisplayUI = false)
        {
            lock (Lock7)
            {
                try
                {
                    string Temp = ex;

                    Write_Entry_Into_Log(ClassName, true, MethodName, Temp + ": " + ErrorObject);

                    #region Display UI
                    if (DisplayUI == true)
                    {
                        ShowExceptionDialog(Temp);
                    }
                    #endregion

                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Exception text chosen by LogLevel as in the first overload, followed by ": " and the
        /// given text.
        /// </summary>
        public static void LogError(Exception ex, string ErrorObject, string ClassName, string MethodName, bool DisplayUI = false)
        {
            lock (Lock8)
            {
                try
                {
                    string Temp = LogLevel <= LogPriority.Heavy ? ex.Message : ex.ToString();

                    Write_Entry_Into_Log(ClassName, true, MethodName, Temp + ": " + ErrorObject);

                    #region Display UI
                    if (DisplayUI == true)
                    {
                        ShowExceptionDialog(Temp);
                    }
                    #endregion

                }
                catch (Exception) { }
            }
        }


        /// <summary>
        /// The flag is set while a dialog is open, so errors logged meanwhile show no second
        /// dialog. MessageBox.Show blocks the calling thread.
        /// </summary>
        private static void ShowExceptionDialog(string ErrorMessage)
        {
            try
            {
                if (ShowingDialog == false)
                {
                    ShowingDialog = true;
                    System.Windows.Forms.MessageBox.Show(ErrorMessage, "An Error has Occurred", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    ShowingDialog = false;
                }
            }
            catch (Exception) { }
        }
        #endregion

        #region Event Log
        /// <summary>
        /// Writes only when Priority compares at or below LogLevel; the entry is flagged non-error
        /// and its message is EventType, " : ", then EventDescription.
        /// </summary>
        public static void LogEvent(LogPriority Priority, string EventType, string EventDescription, string ClassName, string MethodName)
        {
            lock (Lock5)
            {
                try
                {
                    if (Priority <= LogLevel) //show if the requested level is lower than set
                    {
                        //write to file
                        Write_Entry_Into_Log(ClassName, false, MethodName, EventType + " : " + EventDescription);
                    }

                }
                catch (Exception) { }

            }
        }

        /// <summary>
        /// Same filter; reflection runs only after the check passes, so filtered-out calls skip the
        /// property walk. The property list starts on a new line after the event type.
        /// </summary>
        public static void LogEvent(LogPriority Priority, string EventType, object EventObject, string ClassName, string MethodName)
        {
            lock (Lock6)
            {
                try
                {
                    if (Priority <= LogLevel)
                    {
                        string PropertyString = GetPropertyinformation(EventObject);

                        Write_Entry_Into_Log(ClassName, false, MethodName, EventType + " : " + Environment.NewLine + PropertyString);

                    }
                }
                catch (Exception) { }

            }
        }

        /// <summary>
        /// On .NET Framework this attribute pair lets the catch below receive corrupted-state
        /// exceptions, such as access violations raised while reading properties, and return an
        /// empty string instead.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        [System.Security.SecurityCritical]
        private static string GetPropertyinformation(object EventObject)
        {
            try
            {
                // The helper's output is split on ';' and each piece gets a line break, so
                // "A=1;B=2" becomes two lines, each ending in a newline; an empty string yields
                // one newline.
                string[] Properties = ReflectionHelper.GetPropertiesString(EventObject).Split(Convert.ToChar(";"));
                string LineBreaksProperties = "";
                foreach (string s in Properties)
                {
                    LineBreaksProperties += s + Environment.NewLine;
                }

                return LineBreaksProperties;
            }
            catch (Exception) { }
            // Any failure, including a null from the helper making Split throw, gives an empty
            // property list so the surrounding log call still writes its entry.
            return "";
        }
        #endregion

        #region Private
        /// <summary>
        /// Find-or-create under LogLock: an existing name returns the existing item, so two callers
        /// racing on the same name receive the same object and the list never holds duplicates.
        /// </summary>
        public static Individual_Log_Item Create_New_Log_Instance(int LogDays, string LogName, string LogFilePath)
        {
            lock (LogLock)
            {
                if (LogsToWrite.Exists(L => L.Log_Name == LogName) == false)
                {
                    //create a new log, add it, set ref attached to the new item
                    Individual_Log_Item NewLog = new Individual_Log_Item(LogDays, LogName, LogFilePath, false);
                    LogsToWrite.Add(NewLog);
                    return NewLog;
                }
                else
                {
                    return LogsToWrite.Find(L => L.Log_Name == LogName);
                }
            }
        }

        /// <summary>
        /// Removes every item with the name; an unknown name is a no-op. A removed item is no
        /// longer reached by the worker's flush loop.
        /// </summary>
        public static void Remove_Log_Instance(string LogName)
        {
            lock (LogLock)
            {
                if (LogsToWrite.Exists(L => L.Log_Name == LogName) == true)
                {
                    LogsToWrite.RemoveAll(L => L.Log_Name == LogName);
                }
            }
        }

        /// <summary>
        /// Looks up the item for the current LogName under LogLock, creates it outside that lock if
        /// missing (Create_New_Log_Instance rechecks inside its own lock), then hands it class,
        /// "True" or "False" from isError, method and message.
        /// </summary>
        private static void Write_Entry_Into_Log(string nameofClass, bool isError, string nameofMethod, string msg)
        {
            Individual_Log_Item ThisLog = null;

            lock (LogLock)
            {
                ThisLog = LogsToWrite.Find(L => L.Log_Name == Log.LogName);
            }
            if (ThisLog == null)
            {
                // The item takes the cleanup days and path current now; a later StartLog that
                // keeps the same LogName does not change them.
                ThisLog = Create_New_Log_Instance(Log.Log_Cleanup_Days, LogName, LogFilePath);
            }

            if (ThisLog != null)
            {
                string[] LogFields = new string[4];
                LogFields[0] = nameofClass;
                LogFields[1] = isError.ToString();
                LogFields[2] = nameofMethod;
                LogFields[3] = msg;

                ThisLog.WriteLogEntry(LogFields);
            }

            // Entries reach disk only on the writer's next wake, up to LogWriteTimeMs later.
            CheckWriter(); // try to write the logs
        }
        #endregion

    }
}
