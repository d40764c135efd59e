/*
 * Writes entries for one named log, filtering events by a priority threshold and formatting
 * exceptions before passing four-field records to a log item obtained from the shared Log class.
 * The constructor registers the log with Log and the finalizer removes it again by name. In
 * between, every LogError and LogEvent call ends in _Log, which writes the record and then calls
 * Log.CheckWriter. Error overloads write whatever LogLevel is and can show a message box, event
 * overloads write only when their priority does not exceed LogLevel, and every public method
 * swallows its own exceptions so logging never throws to the caller.
 */
using System;
using SolvaVex.Core.Utilities;
using SolvaVex.Core.Constructs;

namespace SolvaVex.Core.Logger
{
    public class LogInstance
    {
        public LogPriority LogLevel { get; set; }
        /// <summary>
        /// Both defaults are overwritten by the only constructor, so they never reach Log.
        /// </summary>
        private string LogFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\SolvaVex";
        private string LogName = "SolvaVexLog";
        private bool ShowingDialog = false;
        private Individual_Log_Item ThisLog;

        /// <summary>
        /// Log.Log_Cleanup_Days is shared by every instance and only ever lowered here: with it at
        /// 30, an instance passing 7 sets it to 7, and a later one passing 30 leaves it at 7.
        /// </summary>
        public LogInstance(LogPriority _LogLevel, string _LogFilePath, string _LoggerName, int _LogDays = 30)
        {
            LogLevel = _LogLevel;
            LogFilePath = _LogFilePath;
            LogName = _LoggerName;

            if (Log.Log_Cleanup_Days > _LogDays)
            {
                Log.Log_Cleanup_Days = _LogDays;
            }

            ThisLog = Log.Create_New_Log_Instance(Log.Log_Cleanup_Days, LogName, LogFilePath);
        }

        /// <summary>
        /// Runs on the finalizer thread whenever the garbage collector reclaims the instance;
        /// removal is keyed by LogName, so instances sharing a name share that entry.
        /// </summary>
        ~LogInstance()
        {
            Log.Remove_Log_Instance(LogName);
            ThisLog = null;
        }

        public void LogError(Exception ex, string ClassName, string MethodName, bool DisplayUI = false)
        {
            try
            {
                // At Heavy or below only the message is logged; above Heavy, Exception.ToString
                // adds the type, inner exceptions and stack trace. The test relies on the numeric
                // order of LogPriority values.
                string Temp = LogLevel <= LogPriority.Heavy ? ex.Message : ex.ToString();

                _Log(ClassName, true, MethodName, Temp);

                if (DisplayUI == true)
                {
                    ShowExceptionDialog(Temp);
                }

            }
            catch (Exception) { }
        }

        public void LogError(string ex, string ClassName, string MethodName, bool DisplayUI = false)
        {
            try
            {
                string Temp = ex;

                _Log(ClassName, true, MethodName, ex);

                if (DisplayUI == true)
                {
                    ShowExceptionDialog(Temp);
                }
            }
            catch (Exception) { }
        }

        public void LogError(Exception ex, object ErrorObject, string ClassName, string MethodName, bool DisplayUI = false)
        {
            try
            {
                string Temp = LogLevel <= LogPriority.Heavy ? ex.Message : ex.ToString();

                // The dialog shows just the error text, not the property dump appended to the log
                // entry.
                _Log(ClassName, true, MethodName, Temp + ": " + GetPropertyinformation(ErrorObject));

                if (DisplayUI == true)
                {
                    ShowExceptionDialog(Temp);
                }
            }
            catch (Exception) { }
        }

        public void LogError(Exception ex, string ErrorObject, string ClassName, string MethodName, bool DisplayUI = false)
        {
            try
            {
                string Temp = LogLevel <= LogPriority.Heavy ? ex.Message : ex.ToString();

                _Log(ClassName, true, MethodName, Temp + ": " + ErrorObject);

                if (DisplayUI == true)
                {
                    ShowExceptionDialog(Temp);
                }
            }
            catch (Exception) { }
        }

        public void LogError(string ex, object ErrorObject, string ClassName, string MethodName, bool DisplayUI = false)
        {
            try
            {
                string Temp = ex;

                _Log(ClassName, true, MethodName, Temp + ": " + GetPropertyinformation(ErrorObject));

                if (DisplayUI == true)
                {
                    ShowExceptionDialog(Temp);
                }
            }
            catch (Exception) { }
        }

        public void LogError(string ex, string ErrorObject, string ClassName, string MethodName, bool DisplayUI = false)
        {
            try
            {
                string Temp = ex;

                _Log(ClassName, true, MethodName, Temp + ": " + ErrorObject);

                if (DisplayUI == true)
                {
                    ShowExceptionDialog(Temp);
                }
            }
            catch (Exception) { }
        }


        /// <summary>
        /// Per instance, the flag is set while a dialog is open, so errors logged meanwhile show no
        /// second dialog.
        /// </summary>
        private void ShowExceptionDialog(string ErrorMessage)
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


        /// <summary>
        /// Events above LogLevel are dropped, while errors have no such filter, so errors are
        /// written at every level.
        /// </summary>
        public void LogEvent(LogPriority Priority, string EventType, string EventDescription, string ClassName, string MethodName)
        {
            try
            {
                if (Priority <= LogLevel) //show if the requested level is lower than set
                {
                    //write to file
                    _Log(ClassName, false, MethodName, EventType + " : " + EventDescription);
                }

            }
            catch (Exception) { }
        }

        public void LogEvent(LogPriority Priority, string EventType, object EventObject, string ClassName, string MethodName)
        {
            try
            {
                if (Priority <= LogLevel)
                {
                    _Log(ClassName, false, MethodName, EventType + " : " + Environment.NewLine + GetPropertyinformation(EventObject));
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Splits the reflection text on ';' and puts each piece on its own line, dropping any
        /// piece containing "Picture". Example: "A=1;Picture=x;B=2" becomes "A=1", newline, "B=2",
        /// newline.
        /// </summary>
        private string GetPropertyinformation(object EventObject)
        {
            try
            {
                string[] Properties = ReflectionHelper.GetPropertiesString(EventObject).Split(Convert.ToChar(";"));
                string LineBreaksProperties = "";

                foreach (string s in Properties)
                {
                    if (s.Contains("Picture") == false)
                    {
                        LineBreaksProperties += s + Environment.NewLine;
                    }
                }

                // An empty result, or any failure while reflecting, yields an empty string rather
                // than null.
                if (string.IsNullOrEmpty(LineBreaksProperties) == false)
                    return LineBreaksProperties;
            }
            catch (Exception) { }
            return "";
        }

        /// <summary>
        /// Fields go in the order class, error flag as "True" or "False", method, message; once
        /// ThisLog is null, as after the finalizer, nothing is written.
        /// </summary>
        private void _Log(string nameofClass, bool isError, string nameofMethod, string msg)
        {
            string[] LogFields = new string[4];
            LogFields[0] = nameofClass;
            LogFields[1] = isError.ToString();
            LogFields[2] = nameofMethod;
            LogFields[3] = msg;

            if (ThisLog != null)
            {
                ThisLog.WriteLogEntry(LogFields);
                Log.CheckWriter(); // try to write the logs
            }
        }

    }
}
