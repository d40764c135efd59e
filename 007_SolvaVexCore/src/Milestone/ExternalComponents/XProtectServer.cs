using SolvaVex.Core.Logger;
using SolvaVex.Core.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.SDK.Platform;
using VideoOS.Platform.SDK.RemoteRetrievalTasks;

namespace SolvaVex.Core.Milestone.ExternalComponents
{
    /// <summary>
    /// Class to house the details for a given open milestone server connection.
    /// </summary>
    public class XProtectServer
    {
        /// <summary>
        /// Backing field for ServerItem. Stays null until the first successful LoadSiteItem, and
        /// LoginServer picks its AddServer overload based on whether it is null.
        /// </summary>
        private Item _ServerItem = null;

        /// <summary>
        ///  Retrieval Task Manager for this server.
        /// </summary>
        public RetrievalTaskManager Retrieval_Task_Manager = null;

        /// <summary>
        /// Determines whether remote retrieval is supported for this server, managed by the licensing component.
        /// </summary>
        public bool SupportRemoteRetrieval { get; set; }

        /// <summary>
        /// Is this server the master server for this connection.
        /// </summary>
        public bool IsMaster { get; set; }

        /// <summary>
        /// The siteid of this server connection.
        /// </summary>
        public string SiteId { get; set; }

        /// <summary>
        /// The logged in user name that is associated with this server, it could change.
        /// </summary>
        public string LoggedInUserName { get; set; }

        /// <summary>
        /// The loopback messages used to air loop message checking.
        /// </summary>
        private ExternalMIPMessenger<bool> LoopBackMessenger = null;

        /// <summary>
        /// Has the loopback been received.
        /// </summary>
        private bool LoopbackReceived = false;

        /// <summary>
        /// Should we log out regardless. IE Logout has been called.
        /// </summary>
        private bool LogoutCalled = false;

        /// <summary>
        /// Determines whether is the milestone environment for the uri is actually logged in.
        /// </summary>
        public bool IsLoggedIn = false;

        /// <summary>
        /// Server URI.
        /// </summary>
        public Uri ServerURI { get; set; }

        /// <summary>
        /// Credential cache for this server.
        /// </summary>
        public CredentialCache ServerCredentialCache { get; set; }

        /// <summary>
        /// This servers item.
        /// </summary>
        public Item ServerItem
        {
            get
            {
                // Returns the stored reference as is, with no lookup, so it can still be null
                // before the first login.
                return _ServerItem;
            }
            set
            {
                _ServerItem = value;
            }
        }

        /// <summary>
        /// This server has been connected.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                try
                {
                    // Any exception from the SDK check counts as not connected, so this getter
                    // never throws.
                    bool serverconnected = VideoOS.Platform.SDK.Environment.IsServerConnected(ServerURI);

                    if (serverconnected)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Whether this connection is still logged in.
        /// </summary>
        /// <returns></returns>
        public bool CheckLoggedInStatus
        {
            get
            {
                try
                {
                    // Checks the SDK's own login state first. If that says logged out, the method
                    // falls through to the end and clears IsLoggedIn.
                    bool sdkLoggedIn = VideoOS.Platform.SDK.Environment.IsLoggedIn(ServerURI);

                    // Milestone is stupid sometimes, it says they are logged in but there are no message communication objects.

                    if (sdkLoggedIn)
                    {
                        // Needs ServerItem to be set. If it is null, the dereference throws, the
                        // catch swallows it, and the result is "not logged in".
                        MessageCommunication loopBackMessageCommunication = MessageCommunicationManager.Get(ServerItem.FQID.ServerId);

                        // A missing communication object counts as logged out; with one, the loopback
                        // round trip below decides.
                        if (loopBackMessageCommunication == null)
                        {
                            IsLoggedIn = false;
                            return false;
                        }
                        else if (loopBackMessageCommunication != null && LoopBackMessenger != null)
                        {
                            // Cleared before sending so that only a reply to this message can set
                            // it again.
                            LoopbackReceived = false;
                            LoopBackMessenger.SendMessage(true, LoopBackMessenger.SourceID);

                            // This is a safety. Sometimes milestone is really slow to receive a loopback message.
                            Log.LogEvent(SolvaVex.Core.Constructs.LogPriority.Full, "XProtect Connection", "Loopback Sent", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
                            // Polls 11 times, about one second apart, so the wait tops out at
                            // about 11 seconds before the connection is treated as logged out.
                            for (int i = 0; i <= 10; i++)
                            {
                                if (LoopbackReceived)
                                {
                                    IsLoggedIn = true;
                                    return true;
                                }

                                // Stops waiting as soon as LogoutServer has begun, so a caller
                                // polling this check does not hold up for the full wait.
                                if (LogoutCalled)
                                {
                                    break;
                                }
                                else
                                {
                                    // Each pass creates a new event that is never set, so WaitOne
                                    // always runs its full one-second timeout.
                                    new ManualResetEvent(false).WaitOne(1000);
                                }
                            }
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
                catch (Exception)
                {
                }

                // Reached after an exception, an SDK logged-out result, or a loopback that never
                // arrived within the wait. All three update the public flag the same way.
                IsLoggedIn = false;
                return false;
            }
        }

        /// <summary>
        /// A list of camera items the this servers environment can see.
        /// </summary>
        public List<Item> CamerasForThisServer
        {
            get
            {
                // Returns the live list rather than a copy. RefreshListOfCameraItems swaps in a
                // new list instead of changing this one.
                return _CamerasForThisServer;
            }
        }

        /// <summary>
        /// The camera items for this server.
        /// </summary>
        private List<Item> _CamerasForThisServer = new List<Item>();

        /// <summary>
        /// Simple async timer that Fires every 2 minutes.
        /// </summary>
        private TimerInstance RetrievalTimer = null;

        /// <summary>
        /// Block all incomming communications
        /// </summary>
        public bool BlockIncommingCommunications = false;

        /// <summary>
        /// Block all outgoing communications
        /// </summary>
        public bool BlockOutgoingCommunications = false;

        /// <summary>
        /// Constructor
        /// </summary>
        public XProtectServer()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="_ServerURI"></param>
        /// <param name="_SiteId"></param>
        public XProtectServer(Uri _ServerURI, CredentialCache _ServerCredentialCache, bool _IsMaster, string _SiteId, bool _SupportRemoteRetrieval, string _LoginUserName, bool _BlockIncommingCommunications, bool _BlockOutgoingCommunications)
        {
            ServerURI = _ServerURI;
            ServerCredentialCache = _ServerCredentialCache;
            IsMaster = _IsMaster;
            SiteId = _SiteId;
            SupportRemoteRetrieval = _SupportRemoteRetrieval;
            LoggedInUserName = _LoginUserName;

            BlockIncommingCommunications = _BlockIncommingCommunications;
            BlockOutgoingCommunications = _BlockOutgoingCommunications;

            if (SupportRemoteRetrieval)
            {
                // 1000 * 60 * 2 = 120000 ms, a two-minute tick. The timer exists only when remote
                // retrieval is on, so LogoutServer checks it for null.
                RetrievalTimer = new TimerInstance(1000 * 60 * 2, true);
                RetrievalTimer.TimerInstance_Has_Ticked += RetrievalTimer_TimerInstance_Has_Ticked;
            }
        }

        /// <summary>
        /// Fires every 2 minutes (async) 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RetrievalTimer_TimerInstance_Has_Ticked(object sender, EventArgs e)
        {
            // Ticks can arrive before login has created the task manager, or after Close has
            // cleared it. Both cases are skipped.
            if (!SupportRemoteRetrieval || Retrieval_Task_Manager == null)
            {
                return;
            }

            try
            {
                IList<RetrievalTask> tasklist = Retrieval_Task_Manager.GetTasks();

                foreach (var item in tasklist)
                {
                    // Only tasks created by this connection's user are checked. Other users' tasks
                    // are never stopped from here.
                    if (item.User == LoggedInUserName)
                    {
                        TimeSpan durationofretrievaltask = item.EndTime - item.StartTime;
                        // Age is measured from StartTime unless the task has a real CreationTime,
                        // which then replaces it.
                        TimeSpan actualdurationinsystem = DateTime.UtcNow - item.StartTime;

                        if (item.CreationTime != DateTime.MinValue)
                        {
                            actualdurationinsystem = DateTime.UtcNow - item.CreationTime;
                        }

                        // Remote retrieval tasks are cloggingup the system, since 2020 R3 has been rediculous.

                        if (actualdurationinsystem.TotalSeconds > durationofretrievaltask.TotalSeconds * 4)
                        {
                            item.Stop();
                            SolvaVex.Core.Logger.Log.LogError("Recording Retrieval task has been cancelled due to age:", item, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged without rethrowing, so the next tick tries again.
                Log.LogError(ex, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, false);
            }
        }

        /// <summary>
        /// Attempt to log this environment into the Milestone Environment
        /// Start a server connection periodically waiting to see if it is online first?
        /// </summary>
        public bool LoginServer()
        {
            try
            {
                // Resets state and removes any earlier registration of this URI so the SDK does
                // not see it twice when it is added again.
                IsLoggedIn = false;
                LogoutCalled = false;
                VideoOS.Platform.SDK.Environment.RemoveServer(ServerURI);

                // do we have our server item?
                if (_ServerItem == null)
                {
                    // If we are the master we just need the server uri and credentials to log in. after that we get the server item.
                    _ServerItem = VideoOS.Platform.SDK.Environment.LoadSiteItem(ServerURI, ServerCredentialCache);

                    // A null site item means the server could not be reached or authenticated.
                    // Returning here leaves _ServerItem null, so the next call tries the full load
                    // again.
                    if (_ServerItem == null)
                    {
                        return false;
                    }

                    VideoOS.Platform.SDK.Environment.AddServer(_ServerItem, ServerCredentialCache);
                }
                else
                {
                    // On a repeat login the cached item already exists, so only the URI is
                    // registered again.
                    VideoOS.Platform.SDK.Environment.AddServer(ServerURI, ServerCredentialCache);
                }

                // Now we need to log in the server item.
                try
                {
                    // Logs in by the item's own server URI, which can differ from ServerURI.
                    VideoOS.Platform.SDK.Environment.Login(_ServerItem.FQID.ServerId.Uri, false);

                    // Only the master server stores the server item.
                    if (_ServerItem.FQID.ServerId.UserContext == null)
                    {
                        // With no user context, the configuration's Server item replaces the
                        // loaded site item. It is cleared first so the null check below sees only
                        // the result of the lookup.
                        Item serveritem = VideoOS.Platform.Configuration.Instance.GetItem(_ServerItem.FQID.ObjectId, Kind.Server);
                        _ServerItem = null;
                        ServerItem = serveritem;

                        if (_ServerItem == null)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        ServerItem = _ServerItem;
                    }

                    // Now Let us try to start the message communication manager for this server.
                    MessageCommunicationManager.Start(ServerItem.FQID.ServerId);
                }
                catch (ServerNotFoundMIPException ex)
                {
                    SolvaVex.Core.Logger.Log.LogError(ex, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name + " : Server not found: " + ServerURI.ToString(), false);

                    // Cleans up the server registered above so that a retry starts with a fresh
                    // AddServer.
                    VideoOS.Platform.SDK.Environment.RemoveServer(_ServerItem.FQID.ServerId.Id);

                    return false;
                }
                catch (InvalidCredentialsMIPException ex)
                {
                    SolvaVex.Core.Logger.Log.LogError(ex, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name + " : Invalid credentials for: " + ServerURI.ToString(), false);

                    VideoOS.Platform.SDK.Environment.RemoveServer(_ServerItem.FQID.ServerId.Id);

                    return false;
                }
                catch (Exception ex)
                {
                    // This message uses _ServerItem. If it is null, this line throws into the
                    // outer catch, and the RemoveServer below is skipped.
                    SolvaVex.Core.Logger.Log.LogError("Internal error connecting to: " + _ServerItem.FQID.ServerId.Uri.DnsSafeHost, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, false);
                    SolvaVex.Core.Logger.Log.LogError(ex, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, false);

                    VideoOS.Platform.SDK.Environment.RemoveServer(_ServerItem.FQID.ServerId.Id);

                    return false;
                }

                // Validate the connection made it authenicated.
                if (Connect_Retrieval_Manager() && VideoOS.Platform.SDK.Environment.IsLoggedIn(_ServerItem.FQID.ServerId.Uri))
                {
                    RefreshListOfCameraItems();

                    // Start LOOPBACK messaging system....
                    LoopBackMessenger = GetMIPMessenger<bool>(_ServerItem.FQID.ServerId.Uri.ToString() + "LOOPBACK", string.Empty, Constructs.MIPMessagingDirection.Bi_Directional);

                    // Subscribe to Loopback messages
                    LoopBackMessenger.MessageReceived += LoopBackMessenger_MessageReceived;

                    // Loopback message counts as logging in.
                    IsLoggedIn = true;
                    return true;
                }
                else
                {
                    // Undoes the SDK login above, as LogoutServer would, since IsLoggedIn stays false.
                    VideoOS.Platform.SDK.Environment.Logout(ServerURI);
                    VideoOS.Platform.SDK.Environment.RemoveServer(_ServerItem.FQID.ServerId.Id);
                    return false;
                }
            }
            catch (Exception ex)
            {
                SolvaVex.Core.Logger.Log.LogError(ex, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name + " : Login Failed: " + ServerURI.ToString(), false);
                return false;
            }
        }

        /// <summary>
        /// Connects the retrieval manager for this server, to this user.
        /// </summary>
        /// <returns></returns>
        private bool Connect_Retrieval_Manager()
        {
            // if remote retrieval is not supported, continue as normal.
            if (!SupportRemoteRetrieval)
            {
                return true;
            }

            try
            {
                Retrieval_Task_Manager = new RetrievalTaskManager(ServerItem.FQID);
                Retrieval_Task_Manager.Connect();
                return true;
            }
            catch (NotAuthorizedMIPException ex)
            {
                // This is required if you have signed in with Basic authentication, in this case
                // normal login (PermissionClass.User) works fine, but this function requires the user is logged in as an Administrator.
                // Otherwise the NotAuthorizedMIPException is thrown
                SolvaVex.Core.Logger.Log.LogError(ex, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name + " : Login Failed: " + ServerURI.ToString(), false);
                return false;
            }
            catch (MIPException ex)
            {
                SolvaVex.Core.Logger.Log.LogError(ex, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name + " : Login Failed: " + ServerURI.ToString(), false);
                return false;
            }
        }

        /// <summary>
        /// Loopback message handler. If we receive a loopback message we know we are connected.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LoopBackMessenger_MessageReceived(object sender, Constructs.MIPMessageEventArgs<bool> e)
        {
            try
            {
                // Read by the polling loop in CheckLoggedInStatus, which runs on a different
                // thread from this handler.
                LoopbackReceived = true;
                Log.LogEvent(SolvaVex.Core.Constructs.LogPriority.Full, "XProtect Connection", "LoopbackReceived", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, false);
            }
        }

        public bool LogoutServer()
        {
            try
            {
                // Set first so that a loopback wait already running stops at its next poll.
                LogoutCalled = true;

                if (RetrievalTimer != null)
                {
                    RetrievalTimer.Stop_TimerInstance();
                }

                Log.LogEvent(SolvaVex.Core.Constructs.LogPriority.Full, "XProtect Connection", "Logout Called for :" + ServerURI.ToString() + "Which is Currently: " + (IsLoggedIn ? "Logged In" : "Logged Out"), System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);

                // Stop Loopback messaging system....
                if (LoopBackMessenger != null)
                {
                    // Unsubscribes before closing so that a late message cannot set
                    // LoopbackReceived after logout.
                    LoopBackMessenger.MessageReceived -= LoopBackMessenger_MessageReceived;
                    LoopBackMessenger.Close();
                    LoopBackMessenger = null;
                }

                // The SDK logout and removal run only if this object thinks it is logged in. A
                // failed login has already removed its server in its own catch blocks.
                if (IsLoggedIn)
                {
                    VideoOS.Platform.SDK.Environment.Logout(ServerURI);
                    VideoOS.Platform.SDK.Environment.RemoveServer(_ServerItem.FQID.ServerId.Id);
                }

                if (Retrieval_Task_Manager != null)
                {
                    Retrieval_Task_Manager.Disconnect();
                }

                IsLoggedIn = false;

                return true;
            }
            catch (Exception ex)
            {
                SolvaVex.Core.Logger.Log.LogError(ex, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name + " : Logout Failed: " + ServerURI.ToString(), false);
                return false;
            }
        }

        /// <summary>
        /// Retrieves an updated list of all camera items this environment can see.
        /// </summary>
        public void RefreshListOfCameraItems()
        {
            try
            {
                // Depends on ServerItem having been set by a successful login. Otherwise this
                // throws and the old list is kept.
                List<Item> listOfAvailCam = MilestoneUtils.GetItemsOfKind(ServerItem.GetChildren(), Kind.Camera);

                // An empty result leaves the previous list in place, so a transient empty response
                // does not clear the cameras.
                if (listOfAvailCam.Count > 0)
                {
                    // store camera items once per environment, not thousands of times.
                    _CamerasForThisServer = listOfAvailCam.ToList();
                }
            }
            catch (Exception ex)
            {
                SolvaVex.Core.Logger.Log.LogError(ex, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, false);
            }
        }

        /// <summary>
        /// Returns this servers Reference Event Manager.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="MessageFilter"></param>
        /// <param name="VersionNo"></param>
        /// <param name="Direction">Whether we are sending, receiving, or both.</param>
        /// <param name="Use_NetSerializer">if enabled, uses custom serialization instead of default</param>
        /// <returns>MIP Message Manager for this server.</returns>
        public ExternalMIPMessenger<T> GetMIPMessenger<T>(string MessageFilter, string VersionNo, Constructs.MIPMessagingDirection Direction, bool Use_NetSerializer = false)
        {
            try
            {
                ExternalMIPMessenger<T> MIPMessageManager = null;

                // Uses _ServerItem directly. Before login this throws, and the method returns
                // null, so callers must check the result.
                MIPMessageManager = new ExternalMIPMessenger<T>(_ServerItem.FQID, MessageFilter, VersionNo, Direction, Use_NetSerializer);

                // Copies the block flags at creation time. Changing the server's flags later does
                // not affect messengers that already exist.
                MIPMessageManager.BlockIncommingCommunications = BlockIncommingCommunications;
                MIPMessageManager.BlockOutgoingCommunications = BlockOutgoingCommunications;

                return MIPMessageManager;
            }
            catch (Exception ex)
            {
                SolvaVex.Core.Logger.Log.LogError(ex, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, false);
            }

            return null;
        }

        /// <summary>
        /// Sends an internal milestone message to the specified sender, only from someone in the current environment. IE Management server, Recording Server, Any Client, etc.
        /// </summary>
        /// <param name="MessageToSend"></param>
        /// <param name="Destination"></param>
        /// <returns></returns>
        public System.Collections.ObjectModel.Collection<object> SendInternalMipMessageWithReply(VideoOS.Platform.Messaging.Message MessageToSend, VideoOS.Platform.FQID Destination = null)
        {
            try
            {
                // Goes through the process-wide EnvironmentManager, not this server's connection,
                // so Destination decides where the message goes.
                return EnvironmentManager.Instance.SendMessage(MessageToSend, Destination);
            }
            catch (Exception ex)
            {
                SolvaVex.Core.Logger.Log.LogError(ex, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, false);
            }

            // On failure the caller gets an empty collection, never null, so it cannot tell a
            // failure apart from a message with no replies.
            return new System.Collections.ObjectModel.Collection<object>(); ;
        }

        /// <summary>
        /// Sends an internal milestone message to the specified sender, only from someone in the current environment. IE Management server, Recording Server, Any Client, etc.
        /// </summary>
        /// <param name="MessageToSend"></param>
        /// <param name="Destination"></param>
        /// <returns></returns>
        public bool SendInternalMipMessage(VideoOS.Platform.Messaging.Message MessageToSend, VideoOS.Platform.FQID Destination = null)
        {
            try
            {
                EnvironmentManager.Instance.SendMessage(MessageToSend, Destination);
                return true;
            }
            catch (Exception ex)
            {
                SolvaVex.Core.Logger.Log.LogError(ex, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, false);
            }

            return false;
        }

        /// <summary>
        /// Simple log out for this remote server, kill off the connections.
        /// </summary>
        public void Close()
        {
            // Runs outside the try. LogoutServer catches its own exceptions, so the cleanup below
            // always runs.
            LogoutServer();

            try
            {
                // The timer is not stopped here. LogoutServer has already stopped it just above.
                RetrievalTimer = null;

                if (Retrieval_Task_Manager != null)
                {
                    Retrieval_Task_Manager.Dispose();
                    Retrieval_Task_Manager = null;
                }

                // Uses ServerItem, which may be null if login never succeeded. The catch then logs
                // that case.
                VideoOS.Platform.Messaging.MessageCommunicationManager.Stop(ServerItem.FQID.ServerId);
            }
            catch (Exception ex)
            {
                SolvaVex.Core.Logger.Log.LogError(ex, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name, false);
            }
        }
    }

    /// <summary>
    /// Simple class for connection event changed.
    /// </summary>
    public class ConnectionChangedEventArgs : EventArgs
    {
        public XProtectServer Server { get; set; }
        public bool Connected { get; set; }

        public ConnectionChangedEventArgs(XProtectServer _Server, bool _Connected)
        {
            Server = _Server;
            Connected = _Connected;
        }
    }
}
