/*
 * Receives status messages from a WCF host, keeps the newest ones in a short list ordered by time,
 * and shows the latest on the tray icon. The constructor creates the WCFHost on a background
 * thread. Each message the host raises is passed to the thread pool, where ProcessStatusMessage
 * updates the list under StatusListLock, then raises StatusEventReceived and updates the tray text
 * and icon. Close waits for the start thread before it closes the host.
 */
using SolvaVex.Core.Logger;
using SolvaVex.Core.ServiceTray.WCF;
using SolvaVex.Core.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace SolvaVex.Core.ServiceTray.Communication
{
    public class CommunicationManager
    {
        #region Events

        /// <summary>
        /// Raised on a thread-pool thread after the list has been updated and the lock released;
        /// any exception thrown by a handler is swallowed.
        /// </summary>
        public event EventHandler<StatusMessage> StatusEventReceived;

        #endregion Events

        #region Private Vars

        /// <summary>
        /// Upper bound on StatusMessageList.Count: the list is trimmed to 19 entries before a
        /// message is added, so it holds at most 20.
        /// </summary>
        private int StatusListLenght = 20;
        private bool Closing;

        #endregion Private Vars

        #region Public Vars

        /// <summary>
        /// Null until the first message arrives. Each message assigns a new list instance and
        /// clears the old one first, so read the field and its contents while holding
        /// StatusListLock.
        /// </summary>
        public List<StatusMessage> StatusMessageList;
        public object StatusListLock = new object();

        #endregion Public Vars

        #region Private Members

        private WCF.WCFHost ThisHost;
        private AppContext TrayIcon;
        private Thread WCFThread;

        #endregion Private Members

        #region Constructor

        /// <summary>
        /// Returns before the host exists; ServiceURI reaches StartWCFService as the thread's start
        /// argument. Errors while creating the host are logged on that thread, not here.
        /// </summary>
        public CommunicationManager(AppContext _TrayIcon, string ServiceURI)
        {
            try
            {
                TrayIcon = _TrayIcon;

                WCFThread = new Thread(StartWCFService);
                WCFThread.IsBackground = true;
                WCFThread.Start(ServiceURI);
            }
            catch (Exception e)
            {
                Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
        }

        #endregion Constructor

        #region Private Implementation

        /// <summary>
        /// Waits for the background thread to finish creating the host; throws and logs if the
        /// host could not be created, since ThisHost is still null.
        /// </summary>
        public void Close()
        {
            Closing = true;
            try
            {
                WCFThread.Join();
                ThisHost.Close();
                ThisHost = null;
            }
            catch (Exception e)
            {
                Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
        }

        private void StartWCFService(Object ServiceURIobj)
        {
            try
            {
                string ServiceURI = ServiceURIobj as string;

                ThisHost = new WCF.WCFHost(ServiceURI);
                ThisHost.StatusMessageReceived += ThisHost_StatusMessageReceived;
            }
            catch (Exception e)
            {
                Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
        }

        private void ThisHost_StatusMessageReceived(object sender, StatusMessage e)
        {
            try
            {
                // Queued so the host's dispatch thread returns at once. Pool items may run in any
                // order, which is why the list is ordered by StatusTime and not by arrival.
                ThreadPool.QueueUserWorkItem(ProcessStatusMessage, e);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Runs on a pool thread per message. The list is rebuilt and swapped in while holding
        /// StatusListLock, so messages processed in parallel each see the other's result and
        /// readers always see a complete list.
        /// </summary>
        private void ProcessStatusMessage(Object Message)
        {
            try
            {
                StatusMessage STM = Message as StatusMessage;

                List<StatusMessage> newstatuslist = new List<StatusMessage>();

                lock (StatusListLock)
                {
                    // Lazy creation on the first message.
                    if (StatusMessageList == null)
                    {
                        StatusMessageList = new List<StatusMessage>();
                    }

                    if (StatusMessageList.Count > 0)
                    {
                        // Keeps one entry per Status text: an older entry with the same Status is
                        // dropped so the new message takes its place. Find returns only the first
                        // match.
                        StatusMessage found = StatusMessageList.Find(x => x.Status == STM.Status);
                        if (found != null)
                        {
                            StatusMessageList.Remove(found);
                        }
                    }

                    newstatuslist = StatusMessageList.OrderByDescending(o => o.StatusTime).ToList();

                    // Drops entries from the end, which after the descending sort are the oldest,
                    // until one slot is free. Example: 20 entries with no match, so one is
                    // removed, 19 remain, and adding STM makes 20.
                    while (true)
                    {
                        if (((newstatuslist.Count) + 1) <= StatusListLenght)
                        {
                            break;
                        }
                        else
                        {
                            newstatuslist.Remove(newstatuslist[newstatuslist.Count - 1]);
                        }
                    }

                    newstatuslist.Add(STM);

                    // The list is replaced wholesale.
                    StatusMessageList.Clear();

                    // Sorted again because STM was appended at the end; its StatusTime decides
                    // where it lands.
                    StatusMessageList = newstatuslist.OrderByDescending(o => o.StatusTime).ToList();
                }

                newstatuslist.Clear();
                newstatuslist = null;

                try
                {
                    // Raised outside the lock, so slow handlers do not hold up other messages
                    // waiting to update the list.
                    if (StatusEventReceived != null)
                    {
                        StatusEventReceived(this, STM);
                    }
                }
                catch (Exception)
                {
                }

                try
                {
                    TrayIcon.MakeStatusMenuVisible();
                    TrayIcon.UpdateTrayIconText(STM.Status);

                    // An empty icon array leaves the current tray icon as it is; only the text
                    // changes.
                    if (STM.StatusIcon.Length != 0)
                    {
                        TrayIcon.UpdateTrayIconIcon(Utils.BytesToIcon(STM.StatusIcon));
                    }
                }
                catch (Exception e)
                {
                    Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
        }

        #endregion Private Implementation
    }
}
