/*
 * Passes log entries to the VideoOS.Platform EnvironmentManager one at a time under a shared lock,
 * and reports through its return value whether the entry was handed over.
 */
using System;
using VideoOS.Platform;

namespace SolvaVex.Core.Milestone
{
    public static class MilestoneLog
    {
        /// <summary>
        /// Public, so other code can lock the same object to keep its own writes from interleaving
        /// with these.
        /// </summary>
        public static object _writeEntryLock = new object();

        /// <summary>
        /// Writes a log entry to the milestone loggging system
        /// </summary>
        /// <param name="NameOfClass"></param>
        /// <param name="IsError"></param>
        /// <param name="LogName"></param>
        /// <param name="NameOfMethod"></param>
        /// <param name="Message"></param>
        /// <returns></returns>
        public static bool WriteLogToMilestone(string NameOfClass, bool IsError, string LogName, string NameOfMethod, string Message)
        {
            try
            {
                // Returns false without writing when no EnvironmentManager instance exists yet,
                // and also when the write throws.
                if (EnvironmentManager.Instance != null)
                {
                    lock (_writeEntryLock)
                    {
                        // Null method or message become empty strings: method "Start" with message
                        // "ok" gives " Start: ok", and a null method gives " : ok".
                        EnvironmentManager.Instance.Log(NameOfClass, IsError, LogName, String.Format(" {0}: {1}", NameOfMethod ?? String.Empty, Message ?? String.Empty));
                        return true;
                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        
    }
}
