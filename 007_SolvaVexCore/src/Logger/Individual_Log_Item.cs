/*
 * Buffers formatted log lines for one named log in a concurrent queue and appends them in batches
 * to dated files under a given folder. Callers add entries through WriteLogEntry, and
 * EmptyBufferToDisk drains the queue. EmptyBufferToDisk runs either from a background thread every
 * LogWriteTimeMs or, when no thread was started, from WriteLogDataToDisk. At most once an hour the
 * same pass also deletes files that have passed the retention period held in the shared
 * Log.Log_Cleanup_Days. Failures in the logger itself are written through the writelogexceptions
 * and writelogmessages helpers into separate shared files, so logging errors never propagate to
 * callers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using SolvaVex.Core.Constructs;

namespace SolvaVex.Core.Logger
{
    /// <summary>
    /// Each instance owns one queue and one set of files named after Log_Name, but it shares the
    /// Log_Messages and Log_Exceptions files with any other instance using the same folder.
    /// </summary>
    public class Individual_Log_Item
    {
        public string Log_Name { get; set; }
        /// <summary>
        /// This default is replaced by the constructor's Path argument, so it only applies if the
        /// constructor throws before that assignment.
        /// </summary>
        private string LogFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\SolvaVex";
        /// <summary>
        /// Entries are already fully formatted strings; WriteLogEntry produces them and
        /// LogWriter_Worker consumes them in FIFO order.
        /// </summary>
        private ConcurrentQueue<string> LogMessageQueue = new ConcurrentQueue<string>();

        /// <summary>
        /// The clock starts at construction, so the first retention cleanup runs only once more
        /// than 60 minutes have passed.
        /// </summary>
        private DateTime LastCleanupTime = DateTime.Now;

        /// <summary>
        /// Sets the background thread's pause between flushes and the divisor for the idle
        /// heartbeat threshold in LogWriter_Worker.
        /// </summary>
        private int LogWriteTimeMs = 500;
        /// <summary>
        /// Holds the last exception message written, so repeats can be counted instead of written
        /// again; ExceptionString2 does the same for the string overload.
        /// </summary>
        private string ExceptionString = "";
        private string ExceptionString2 = "";

        private bool closing = false;
        private Thread BackgroundWorkerThread;
        private Thread LogRecoveryWorkerThread;
        private int Logswritten = 0;
        /// <summary>
        /// Writing1 to Writing3 are set while the matching helper appends to its main file; a call
        /// that finds its flag set writes to the "_b" file instead of the same file.
        /// </summary>
        private bool Writing1 = false;
        private int ExceptionCount = 0;
        private bool Writing2 = false;
        private int ExceptionCount2 = 0;
        private bool Writing3 = false;
        /// <summary>
        /// Stops the cleanup pass from re-entering itself while a pass is still deleting files.
        /// </summary>
        private bool Cleanup_Working = false;
        /// <summary>
        /// Stops LogWriter_Worker from re-entering itself, so the finalizer and the background loop
        /// do not drain the queue at the same time.
        /// </summary>
        private bool timer_Ticking = false;
        /// <summary>
        /// LogtoWrite and LogMessageItem are fields rather than locals; LogtoWrite keeps the last
        /// batch text until the next pass resets it.
        /// </summary>
        private string LogtoWrite = string.Empty;
        private string LogMessageItem = string.Empty;
        /// <summary>
        /// Counts consecutive passes that found the queue empty; it drives the heartbeat line
        /// written after a long silence.
        /// </summary>
        private int NoLogWrittenCounter = 0;
        private int numberOfMessages = 0;
        /// <summary>
        /// Sets the cap used both to trim the queue in WriteLogEntry and to bound one batch in
        /// LogWriter_Worker.
        /// </summary>
        private int MaxnumberOfMessages = 10000;

        /// <summary>
        /// Stores the name and folder, and can start a background flusher. Without the flusher, the
        /// owner must call WriteLogDataToDisk to get anything onto disk.
        /// </summary>
        public Individual_Log_Item(int _LogDays, string Name, string Path, bool RunBackgroundWriter = false)
        {
            try
            {
                this.Log_Name = Name;
                this.LogFilePath = Path;

                // Log_Cleanup_Days is shared across instances, and it only ever moves down. For
                // example, instances created with 30 and then 14 days leave 14, so every log uses
                // the shortest requested retention.
                if (Log.Log_Cleanup_Days > _LogDays)
                {
                    Log.Log_Cleanup_Days = _LogDays;
                }

                // The thread is a background thread, so it does not keep the process alive on
                // exit.
                if (RunBackgroundWriter)
                {
                    //Threaded version
                    BackgroundWorkerThread = new Thread(BackgroundWorker);
                    BackgroundWorkerThread.IsBackground = true;
                    BackgroundWorkerThread.Start();
                }
            }
            catch (Exception ex)
            {
                // Any failure during setup is recorded in the exception file, so construction
                // never throws to the caller.
                writelogexceptions(ex);
            }
        }

        private void LogRecoveryTimer_Worker()
        {
        }

        //Threaded Background Writer Methode
        private void BackgroundWorker()
        {
            // The loop exits only after the finalizer sets closing. Each pass waits on a fresh
            // event that nothing signals, so WaitOne simply times out after LogWriteTimeMs, and
            // several queued entries go out in one append.
            while (!closing)
            {
                //Small delay to bunch writing to improve disk writes!
                ManualResetEvent MyMRE = new ManualResetEvent(false);
                try
                {
                    // The catch below swallows everything, so one failed flush does not end the
                    // thread.
                    MyMRE.WaitOne(LogWriteTimeMs);

                    EmptyBufferToDisk();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// This is the manual flush for instances built with RunBackgroundWriter false. When the
        /// thread exists the call does nothing, so two writers never run the same drain.
        /// </summary>
        public void WriteLogDataToDisk()
        {
            //Not Threaded Write Only mode
            if (BackgroundWorkerThread == null)
            {
                EmptyBufferToDisk();
            }
        }

        /// <summary>
        /// Drains the queue, then runs the retention cleanup when more than 60 minutes have passed
        /// since the last one. The timestamp is reset before cleanup starts, so a failing cleanup
        /// is not retried until the next hour.
        /// </summary>
        private void EmptyBufferToDisk()
        {
            Logswritten++;

            try
            {
                if (!closing)
                {
                    LogWriter_Worker();

                    if ((DateTime.Now - LastCleanupTime).TotalMinutes > 60)
                    {
                        LastCleanupTime = DateTime.Now;
                        LogCleanupTimer_TimerInstance_Has_Ticked(null, null);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stops the loop, makes a final direct flush of whatever is still queued, and then waits
        /// up to one second for each worker thread.
        /// </summary>
        ~Individual_Log_Item()
        {
            //Lets Dump any remaing messages to disk (add them to buffer!)
            closing = true;

            // This calls LogWriter_Worker directly because EmptyBufferToDisk skips work once
            // closing is true.
            if (LogMessageQueue.Count > 0)
            {
                LogWriter_Worker();
            }

            if (BackgroundWorkerThread != null)
            {
                BackgroundWorkerThread.Join(1000);
                BackgroundWorkerThread = null;
            }
            if (LogRecoveryWorkerThread != null)
            {
                LogRecoveryWorkerThread.Join(1000);
                LogRecoveryWorkerThread = null;
            }
        }

        /// <summary>
        /// Appends an exception's message and full text to the Log_Exceptions1 file for today
        /// (yyyyMMdd stamp), while limiting repeats of the same message.
        /// </summary>
        private void writelogexceptions(Exception ex)
        {
            try
            {
                //Dont need to log log entry several times! here only record 20 occurances!
                if (ExceptionString != ex.Message)
                {
                    // A new message resets the repeat counter and is written at once.
                    ExceptionString = ex.Message;
                    ExceptionCount = 0;

                    // If another write to the main file is under way, the entry goes to the
                    // Log_Exceptions1_b file instead of waiting.
                    if (!Writing1)
                    {
                        Writing1 = true;
                        string LogToWrite = string.Format("{0} ({1}): {2} | {3}", DateTime.Now.ToString("o", CultureInfo.InvariantCulture), "Error", ex.Message, ex.ToString()) + System.Environment.NewLine;
                        System.IO.File.AppendAllText(string.Format(@"{0}\{1}_{2}.log", LogFilePath, "Log_Exceptions1", DateTime.Now.ToString("yyyyMMdd")), LogToWrite);
                        Writing1 = false;
                    }
                    else
                    {
                        string LogToWrite = string.Format("{0} ({1}): {2} | {3}", DateTime.Now.ToString("o", CultureInfo.InvariantCulture), "Error", ex.Message, ex.ToString()) + System.Environment.NewLine;
                        System.IO.File.AppendAllText(string.Format(@"{0}\{1}_{2}.log", LogFilePath, "Log_Exceptions1_b", DateTime.Now.ToString("yyyyMMdd")), LogToWrite);
                    }
                }
                else
                {
                    // Consecutive repeats of one message are counted up to 20, and the next repeat
                    // clears the remembered text so the one after that is written again. Message X
                    // arriving 23 times in a row is written on occurrences 1 and 23 only.
                    if (ExceptionCount < 20)
                    {
                        ExceptionCount++;
                    }
                    else
                    {
                        ExceptionString = "";
                    }
                }
            }
            catch (Exception)
            {
                // Clears the flag after a failed append; otherwise every later call would be sent
                // to the "_b" file.
                Writing1 = false;
            }
        }

        /// <summary>
        /// Same repeat-limiting scheme as the Exception overload, but it takes preformatted text,
        /// uses its own counter and flag, and writes to the Log_Exceptions2 files.
        /// </summary>
        private void writelogexceptions(string ex)
        {
            try
            {
                //Dont need to log log entry several times! here only record 20 occurances!
                if (ExceptionString2 != ex)
                {
                    ExceptionString2 = ex;
                    ExceptionCount2 = 0;

                    if (!Writing2)
                    {
                        Writing2 = true;
                        string LogToWrite = string.Format("{0} ({1}): {2}", DateTime.Now.ToString("o", CultureInfo.InvariantCulture), "Error", ex) + System.Environment.NewLine;
                        System.IO.File.AppendAllText(string.Format(@"{0}\{1}_{2}.log", LogFilePath, "Log_Exceptions2", DateTime.Now.ToString("yyyyMMdd")), LogToWrite);
                        Writing2 = false;
                    }
                    else
                    {
                        string LogToWrite = string.Format("{0} ({1}): {2}", DateTime.Now.ToString("o", CultureInfo.InvariantCulture), "Error", ex) + System.Environment.NewLine;
                        System.IO.File.AppendAllText(string.Format(@"{0}\{1}_{2}.log", LogFilePath, "Log_Exceptions2_b", DateTime.Now.ToString("yyyyMMdd")), LogToWrite);
                    }
                }
                else
                {
                    if (ExceptionCount2 < 20)
                    {
                        ExceptionCount2++;
                    }
                    else
                    {
                        ExceptionString2 = "";
                    }
                }
            }
            catch (Exception)
            {
                Writing2 = false;
            }
        }

        /// <summary>
        /// Writes one line tagged Error or Debug to the shared Log_Messages file. It is used for
        /// the logger's own notices and as the last fallback for a batch that could not be written.
        /// </summary>
        private void writelogmessages(bool isError, string message)
        {
            try
            {
                if (!Writing3)
                {
                    Writing3 = true;

                    string LogToWrite = string.Format("{0} ({1}): {2} ", DateTime.Now.ToString("o", CultureInfo.InvariantCulture), (isError) ? "Error" : "Debug", message) + System.Environment.NewLine;
                    System.IO.File.AppendAllText(string.Format(@"{0}\{1}_{2}.log", LogFilePath, "Log_Messages", DateTime.Now.ToString("yyyyMMdd")), LogToWrite);
                    Writing3 = false;
                }
                else
                {
                    // Used when Writing3 is already set, so concurrent notices land in
                    // Log_Messages_b rather than competing for the main file.
                    string LogToWrite = string.Format("{0} ({1}): {2} ", DateTime.Now.ToString("o", CultureInfo.InvariantCulture), (isError) ? "Error" : "Debug", message) + System.Environment.NewLine;
                    System.IO.File.AppendAllText(string.Format(@"{0}\{1}_{2}.log", LogFilePath, "Log_Messages_b", DateTime.Now.ToString("yyyyMMdd")), LogToWrite);
                }
            }
            catch (Exception)
            {
                Writing3 = false;
            }
        }

        /// <summary>
        /// Deletes the files dated exactly at the retention limit and on each of the 4 days before
        /// it. The sender and event arguments are unused, and EmptyBufferToDisk passes nulls.
        /// </summary>
        private void LogCleanupTimer_TimerInstance_Has_Ticked(object sender, EventArgs e)
        {
            if (Cleanup_Working) return;
            Cleanup_Working = true;

            // The shared value is read once, so a change made during the pass does not affect it.
            int LogLifeTime = Log.Log_Cleanup_Days;

            try
            {
                string LogName = this.Log_Name;
                string fileToDelete = "";
                for (int i = 0; i < 5; i++)
                {
                    //Delete the most recent, old day, ie 14 days + attempt delete one day extra! plus 5 attempts to get an old day!!

                    DateTime dt = DateTime.Now;
                    // With LogLifeTime 14, i running 0 to 4 gives dates 14, 15, 16, 17 and 18 days
                    // ago. Files older than that window are not touched by this pass.
                    DateTime dt2 = dt.AddDays(-LogLifeTime - i);

                    int attempt = 0;

                    // The writer names its files with suffixes _1, _2 and _3, so all three are
                    // targeted here. The bare Log_Name file is never produced or deleted, because
                    // attempt is incremented before the name is built.
                    while (attempt < 3)
                    {
                        attempt++; //Can have multiple logs per day due to high volume.
                        if (attempt > 0)
                        {
                            LogName = this.Log_Name + "_" + attempt.ToString();
                        }

                        try
                        {
                            // This gives a name like Name_1_yyyyMMdd.log in the log folder.
                            // File.Delete does not throw for a missing file, so the trace notice
                            // is written whether or not the file existed.
                            fileToDelete = string.Format(@"{0}\{1}_{2}.log", LogFilePath, LogName, dt2.ToString("yyyyMMdd"));

                            try
                            {
                                System.IO.File.Delete(fileToDelete);

                                if (Log.LogLevel >= LogPriority.Trace)
                                {
                                    string mesg = "Cleanup triggered for : " + Log_Name + " | Path: " + fileToDelete.ToString() + " Date: " + dt2.ToString("yyyyMMdd") + " Days." + System.Environment.NewLine;
                                    writelogmessages(false, mesg);
                                }
                            }
                            catch (Exception ex)
                            {
                                writelogexceptions(ex);
                            }

                            // Backup files carry the suffix after the date (Name_1_yyyyMMdd_b.log
                            // and _c.log), which matches the names LogWriter_Worker uses when the
                            // main file cannot be appended.
                            fileToDelete = string.Format(@"{0}\{1}_{2}.log", LogFilePath, LogName, dt2.ToString("yyyyMMdd") + "_b");

                            try
                            {
                                System.IO.File.Delete(fileToDelete);
                                System.IO.File.Delete(string.Format(@"{0}\{1}_{2}.log", LogFilePath, LogName, dt2.ToString("yyyyMMdd") + "_c"));

                                if (Log.LogLevel >= LogPriority.Trace)
                                {
                                    string mesg = "Cleanup triggered for : " + Log_Name + " | Path: " + fileToDelete.ToString() + " Date: " + dt2.ToString("yyyyMMdd") + " Days." + System.Environment.NewLine;
                                    writelogmessages(false, mesg);
                                }
                            }
                            catch (Exception ex)
                            {
                                writelogexceptions(ex);
                            }
                        }
                        catch (Exception ex)
                        {
                            writelogexceptions(ex.ToString() + " | Error deleting Log, Path: " + fileToDelete);
                            ManualResetEvent MyMRE = new ManualResetEvent(false);
                            MyMRE.WaitOne(100);
                        }
                    }

                    // The shared message and exception files are deleted once per date, outside
                    // the suffix loop. Their "_b" variants put the suffix before the date,
                    // matching the names the helpers write.
                    string fileToDelete2 = string.Format(@"{0}\{1}_{2}.log", LogFilePath, "Log_Messages", dt2.ToString("yyyyMMdd"));
                    string fileToDelete3 = string.Format(@"{0}\{1}_{2}.log", LogFilePath, "Log_Messages_b", dt2.ToString("yyyyMMdd"));
                    string fileToDelete4 = string.Format(@"{0}\{1}_{2}.log", LogFilePath, "Log_Exceptions1", dt2.ToString("yyyyMMdd"));
                    string fileToDelete5 = string.Format(@"{0}\{1}_{2}.log", LogFilePath, "Log_Exceptions1_b", dt2.ToString("yyyyMMdd"));
                    string fileToDelete6 = string.Format(@"{0}\{1}_{2}.log", LogFilePath, "Log_Exceptions2", dt2.ToString("yyyyMMdd"));
                    string fileToDelete7 = string.Format(@"{0}\{1}_{2}.log", LogFilePath, "Log_Exceptions2_b", dt2.ToString("yyyyMMdd"));

                    try
                    {
                        // Each group is deleted in its own try, so a locked file only skips the
                        // rest of that group and is reported through writelogexceptions.
                        System.IO.File.Delete(fileToDelete4);
                        System.IO.File.Delete(fileToDelete6);

                        if (Log.LogLevel >= LogPriority.Trace)
                        {
                            string mesg = "Cleanup triggered for : " + Log_Name + " | Path: " + fileToDelete4.ToString() + ", " + fileToDelete6 + " Date: " + dt2.ToString("yyyyMMdd") + " Days." + System.Environment.NewLine;
                            writelogmessages(false, mesg);
                        }
                    }
                    catch (Exception ex)
                    {
                        writelogexceptions(ex);
                    }

                    try
                    {
                        System.IO.File.Delete(fileToDelete2);

                        if (Log.LogLevel >= LogPriority.Trace)
                        {
                            string mesg = "Cleanup triggered for : " + Log_Name + " | Path: " + fileToDelete2.ToString() + " Date: " + dt2.ToString("yyyyMMdd") + " Days." + System.Environment.NewLine;
                            writelogmessages(false, mesg);
                        }
                    }
                    catch (Exception ex)
                    {
                        writelogexceptions(ex);
                    }

                    try
                    {
                        System.IO.File.Delete(fileToDelete5);
                        System.IO.File.Delete(fileToDelete7);

                        if (Log.LogLevel >= LogPriority.Trace)
                        {
                            string mesg = "Cleanup triggered for : " + Log_Name + " | Path: " + fileToDelete5.ToString() + ", " + fileToDelete7 + " Date: " + dt2.ToString("yyyyMMdd") + " Days." + System.Environment.NewLine;
                            writelogmessages(false, mesg);
                        }
                    }
                    catch (Exception ex)
                    {
                        writelogexceptions(ex);
                    }

                    try
                    {
                        System.IO.File.Delete(fileToDelete3);

                        if (Log.LogLevel >= LogPriority.Trace)
                        {
                            string mesg = "Cleanup triggered for : " + Log_Name + " | Path: " + fileToDelete3.ToString() + " Date: " + dt2.ToString("yyyyMMdd") + " Days." + System.Environment.NewLine;
                            writelogmessages(false, mesg);
                        }
                    }
                    catch (Exception ex)
                    {
                        writelogexceptions(ex);
                    }

                    // At the Full level, each of the 5 days emits one retention summary.
                    if (Log.LogLevel >= LogPriority.Full)
                    {
                        string mesg = "Cleanup triggered for : " + Log_Name + " | Retention: " + Log.Log_Cleanup_Days.ToString() + " Days." + System.Environment.NewLine;
                        writelogmessages(false, mesg);
                    }
                }
            }
            catch (Exception ex)
            {
                writelogexceptions(ex);
            }

            // This line is reached even after errors, because every failure above is caught, so
            // the next hourly pass can run.
            Cleanup_Working = false;
        }

        /// <summary>
        /// Formats one entry and queues it without touching the disk, so callers return quickly and
        /// the writer persists the entry later.
        /// </summary>
        public void WriteLogEntry(Object MessageData)
        {
            try
            {
                DateTime TimeStamp = DateTime.Now;
                string[] parray = MessageData as string[];

                // MessageData must be a string array of at least 4 items: class name, an error flag
                // parsed by Convert.ToBoolean ("True"/"False"), method name and message. A null, a
                // non-array, a short array or an unparsable flag throws, and the catch records it
                // while the entry is lost.
                var ClassName = parray[0];
                // Convert.ToBoolean accepts "True" or "False" in any letter case. Any other text
                // throws FormatException and sends the entry to the catch.
                var IsError = Convert.ToBoolean(parray[1]);

                var MethodName = parray[2];
                var message = parray[3];

                bool removed = false;
                //Basic flow control
                if (LogMessageQueue.Count == MaxnumberOfMessages)
                {
                    // When the queue reaches exactly the cap, Log.ReStartWriter(200) is called
                    // before this entry is added.
                    Log.ReStartWriter(200);
                }

                // Once the queue holds more than the cap, the oldest entries are discarded from
                // the front. At 10001 queued, one is removed before this entry is added, so the
                // queue stays at most one over the cap between calls.
                while (LogMessageQueue.Count > MaxnumberOfMessages)
                {
                    string itemtoremove = string.Empty;
                    if (LogMessageQueue.TryDequeue(out itemtoremove))
                    {
                        itemtoremove = null;
                        removed = true;
                    }
                }

                // Dropping entries is recorded once per call in Log_Messages, and Log.CheckWriter
                // is called, so the gap in the log is visible.
                if (removed)
                {
                    writelogmessages(true, this.Log_Name + " : Old log message dumped out of Queue to prevent memory buildup! > Logs will be incomplete.");
                    Log.CheckWriter();
                }

                // The line is laid out as: ISO round-trip timestamp, then Error or Debug, then
                // class, then method in parentheses, then the cleaned message.
                string L = string.Format("{0} {1}: {2} ({3}): {4}", TimeStamp.ToString("o", CultureInfo.InvariantCulture), (IsError) ? "Error" : "Debug", ClassName, MethodName, CleanupMessage(message));
                LogMessageQueue.Enqueue(L);
            }
            catch (Exception ex)
            {
                writelogexceptions(ex);
            }
        }

        /// <summary>
        /// Returns an empty string for null; otherwise it trims whitespace and then NUL characters
        /// from both ends, so "  abc\0\0" becomes "abc".
        /// </summary>
        private string CleanupMessage(string Mesg)
        {
            try
            {
                if (Mesg == null)
                {
                    return string.Empty;
                }
                else
                {
                    // NUL is not whitespace, so it needs this second Trim. Whitespace that sits
                    // inside trailing NULs, as in "abc \0", ends up as "abc ".
                    return Mesg.Trim().Trim(new char[] { '\0' });
                }
            }
            catch (Exception)
            {
            }
            return Mesg;
        }

        /// <summary>
        /// Moves queued lines into one string and appends it to today's file, retrying across
        /// backup names. If every write fails, the batch goes into Log_Messages rather than being
        /// lost.
        /// </summary>
        private void LogWriter_Worker()
        {
            // A pass that finds another pass running returns at once, and the queued lines wait
            // for the next pass.
            if (timer_Ticking) return;
            timer_Ticking = true;

            try
            {
                string LogName = this.Log_Name;

                // Resetting these fields first keeps a batch from a previous pass from being
                // written twice.
                LogtoWrite = string.Empty;
                LogMessageItem = string.Empty;
                numberOfMessages = 0;

                //first output Queued entries to buffer strings (in case Logfile is not available!)
                if (LogMessageQueue.Count > 0)
                {
                    //Read all log entries and write to disk (assume at least everty second)
                    while (LogMessageQueue.Count > 0 && numberOfMessages <= MaxnumberOfMessages && LogMessageQueue.TryDequeue(out LogMessageItem))
                    {
                        // The counter is checked before it is incremented, so one batch can take
                        // up to the cap plus one items (10001). Any more stay queued for the next
                        // pass.
                        numberOfMessages++;
                        // Empty strings are dequeued but add no blank line.
                        if (LogMessageItem != string.Empty)
                        {
                            LogtoWrite += LogMessageItem + System.Environment.NewLine;
                        }
                        LogMessageItem = string.Empty;
                    }
                    NoLogWrittenCounter = 0;
                }
                else
                {
                    // With LogWriteTimeMs 500 the threshold is 360000/500 = 720. On the 721st
                    // consecutive empty pass, a timestamp line is written so the file shows the
                    // logger is still alive.
                    NoLogWrittenCounter++;
                    //pickup lost log entries! * poor mens logging - most should be in the queue, but may have got lost due to closure and no where else to log them!* divide by 1000 to get seconds
                    if (NoLogWrittenCounter > 360000 / LogWriteTimeMs)  //6 min timeout
                    {
                        NoLogWrittenCounter = 0;
                        //Write out last messages
                        this.LogtoWrite = DateTime.Now.ToString("o", CultureInfo.InvariantCulture) + ". " + System.Environment.NewLine;
                    }
                }

                bool Written = false;
                int attempt = 0;
                string rs = string.Empty;

                // The length check also skips near-empty content. The heartbeat line is always
                // longer than 5 characters, so it always gets through.
                if (LogtoWrite != string.Empty && LogtoWrite.Length > 5)
                {
                    // The folder is created on demand, so a missing directory does not make every
                    // append fail.
                    if (!Directory.Exists(LogFilePath))
                    {
                        Directory.CreateDirectory(LogFilePath);
                    }

                    // Up to 3 rounds, with names suffixed _1, _2 and _3. Each round tries the main
                    // file, then "_b", then "_c", so a batch is tried on up to 9 files before the
                    // fallback.
                    while (!Written && attempt < 3)
                    {
                        attempt++;  //Can have multiple logs per day due to high volume.
                        if (attempt > 0)
                        {
                            LogName = this.Log_Name + "_" + attempt.ToString();
                        }

                        try
                        {
                            //Write main Log File on first attempt
                            rs = string.Format(@"{0}\{1}_{2}.log", LogFilePath, LogName, DateTime.Now.ToString("yyyyMMdd"));
                            // Only the first successful append sets Written; every later step in
                            // this round and later rounds is then skipped.
                            System.IO.File.AppendAllText(rs, LogtoWrite);
                            Written = true;
                        }
                        catch (Exception)
                        {
                            ManualResetEvent MyMRE = new ManualResetEvent(false);
                            // The 1-second pause gives a file held open elsewhere a chance to be
                            // released before the next name is tried. It blocks the calling
                            // thread, which can be the finalizer.
                            MyMRE.WaitOne(1000);
                        }

                        if (!Written)
                        {
                            //Backup and 2nd write
                            try
                            {
                                rs = string.Format(@"{0}\{1}_{2}.log", LogFilePath, LogName, DateTime.Now.ToString("yyyyMMdd") + "_b");
                                System.IO.File.AppendAllText(rs, LogtoWrite);
                                Written = true;
                            }
                            catch (Exception)
                            {
                                ManualResetEvent MyMRE = new ManualResetEvent(false);
                                MyMRE.WaitOne(1000);
                            }
                        }

                        if (!Written)
                        {
                            //Backup and 2nd write
                            try
                            {
                                rs = string.Format(@"{0}\{1}_{2}.log", LogFilePath, LogName, DateTime.Now.ToString("yyyyMMdd") + "_c");
                                System.IO.File.AppendAllText(rs, LogtoWrite);
                                Written = true;
                            }
                            catch (Exception ex)
                            {
                                // Only the second round's final failure is recorded in
                                // Log_Exceptions2, with path and batch text; failures in rounds 1
                                // and 3 are not recorded here.
                                if (attempt == 2)
                                {
                                    writelogexceptions(ex + " | Path: " + rs + " | Message: " + LogtoWrite);
                                }
                            }
                        }
                    }

                    // If all names failed, the whole batch is written as one Error entry in
                    // Log_Messages, so lines can appear there instead of in the named log.
                    if (!Written)
                    {
                        //Write to regular log mesg log as backup - may produce spam if logfile is locked - but better than lost logs!
                        writelogmessages(true, LogtoWrite);
                    }
                }
            }
            catch (Exception ex)
            {
                writelogexceptions(ex);
            }

            // This clears the guard even after an exception, because the catch above handles every
            // failure, so later passes are not blocked.
            timer_Ticking = false;
        }
    }
}
