/*
 * Turns compressed alert payloads into analytics events on a VideoOS management server. InitAsync
 * logs in with stored or supplied credentials, reads the server's analytic event names and builds
 * a cached camera list. PostMilestoneEventAsync then decompresses each alert, matches its device
 * id against that list, registers an unknown rule name as an analytic event, builds the event and
 * puts it on a shared queue. A timer started in the constructor drains that queue on its ticks,
 * sending one event at a time and notifying the hub after each send. Close raises a closing flag
 * that stops the draining, stops the timer and logs out.
 */
using welnoTia.Milestone.Federated.Shared.Helpers;
using welnoTia.Milestone.Federated.Shared.Interfaces;
using welnoTia.Milestone.Federated.Shared.Models;
using Newtonsoft.Json;
using SolvaVex.Core.Constructs;
using SolvaVex.Core.Utilities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using VideoOS.Platform;
using VideoOS.Platform.ConfigurationItems;
using VideoOS.Platform.Data;
using VideoOS.Platform.Login;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.SDK.Platform;
using Environment = VideoOS.Platform.SDK.Environment;

namespace welnoTia.Milestone.Federated.Shared.Managers
{
    public class MilestoneManager : IMilestoneManager, IInitClose
    {
        #region Class Variables

        /// <summary>
        /// Passed as the source name to every logger call in the class.
        /// </summary>
        private static string ClassName = "MilestoneManager";
        /// <summary>
        /// Supplies the Logger, the DataManager that holds the stored login and the
        /// HubClientManager told about each sent event; it is used from the constructor on.
        /// </summary>
        private IMasterManager master;

        /// <summary>
        /// Rebuilt by LoginMilestone from the login object and passed to both LoadSiteItem and
        /// AddServer, so both use the same credentials.
        /// </summary>
        private CredentialCache _credentialCache = new CredentialCache();
        /// <summary>
        /// The site loaded at login. A non-null value tells LogOutMilestone that a server is
        /// registered with the SDK environment; LogOutMilestone always resets it to null.
        /// </summary>
        private Item siteItem;
        private MilestoneLoginObject MilestoneLoginObject;
        List<Item> InterConnectCameras = new List<Item>();
        List<Item> Cameras = new List<Item>();
        /// <summary>
        /// Accumulates cameras across GetCamerasAsync calls. Alerts are resolved only against this
        /// list, and entries are added by ObjectId but never removed or updated.
        /// </summary>
        List<TreeViewModel> MasterCameraList = new List<TreeViewModel>();
        /// <summary>
        /// Holds only the result of the most recent camera fetch; MasterCameraList keeps the union.
        /// </summary>
        List<TreeViewModel> LocalCameras = new List<TreeViewModel>();
        /// <summary>
        /// Analytic event names known on the server. A rule name is appended only after it is
        /// registered, so a name already here is not registered again.
        /// </summary>
        List<string> localAnalyticEvents = new List<string>();
        /// <summary>
        /// Filled by PostMilestoneEventAsync on pool threads and drained by the timer handler;
        /// ConcurrentQueue lets both sides use it without a lock.
        /// </summary>
        ConcurrentQueue<AnalyticsEvent> AlertQueue = new ConcurrentQueue<AnalyticsEvent>();

        /// <summary>
        /// Management server obtained in InitAsync; later passed to AddAnalyticEvent when a new
        /// rule name has to be registered.
        /// </summary>
        private ManagementServer ms;
        /// <summary>
        /// Created in InitAsync only after the management server was retrieved. Until then it is
        /// null, so any method that calls it throws and ends in its own catch block.
        /// </summary>
        private MilestoneHelper MilestoneHelper;
        /// <summary>
        /// Re-entry guard for the tick handler. That handler is async void, so the timer can fire
        /// again while an earlier tick is still awaiting PushAlerts; a tick that finds this set
        /// returns at once.
        /// </summary>
        private bool PushTimerIsBusy;
        /// <summary>
        /// Set by the tick handler just before PushAlerts and cleared by PushAlerts when it ends;
        /// PushAlerts drains the queue only while it is set.
        /// </summary>
        private bool PushingAlerts;
        private TimerInstance PushTimer;
        /// <summary>
        /// Set by Close and never cleared. Both the tick handler and the drain loop check it, so
        /// events still queued at that point stay unsent.
        /// </summary>
        private bool closing;
        /// <summary>
        /// True only after InitAsync got both the analytic event list and the camera list;
        /// InitAsync returns this value.
        /// </summary>
        public bool ManagerIsInit { get; set; }
        #endregion

        #region Constructors

        /// <summary>
        /// The push timer starts here, before InitAsync. Until InitAsync fills the camera list,
        /// every alert lookup fails, so nothing reaches the queue and ticks find it empty.
        /// </summary>
        public MilestoneManager(IMasterManager _master)
        {
            master = _master;

            //Start our Alert Push Timer
            InitTimer();
        }

        #endregion
        #region Private Functions
        /// <summary>
        /// Stops the push timer and drops the reference. PushTimer is set to null after the try
        /// block, so the instance is released even when stopping throws.
        /// </summary>
        private void CloseTimer()
        {
            string MethodName = "CloseTimer";
            try
            {
                if (PushTimer != null)
                {
                    PushTimer.Stop_TimerInstance();
                }
                if (PushTimer != null)
                {
                    PushTimer.Stop_TimerInstance();
                }

            }
            catch (Exception ex)
            {
                master.Logger.LogError(ex, ClassName, MethodName);

            }
            PushTimer = null;
        }
        /// <summary>
        /// Attaches the tick handler before starting the timer, so no tick fires without a handler.
        /// If this throws, the error is only logged and no timer drains the alert queue.
        /// </summary>
        private void InitTimer()
        {
            string MethodName = "InitTimer";
            try
            {
                PushTimer = new TimerInstance(2500, true);
                PushTimer.TimerInstance_Has_Ticked += PushTimer_TimerInstance_Has_Ticked;
                PushTimer.Start_TimerInstance(5);
            }
            catch (Exception ex)
            {
                master.Logger.LogError(ex, ClassName, MethodName);

            }
        }
        #endregion
        #region IMilestoneManger Members
        /// <summary>
        /// Runs the start-up chain in order: SDK environment initialisation, login, management
        /// server, helper, analytic event names, then cameras. Each step runs only if the one
        /// before succeeded, and ManagerIsInit becomes true only at the end. A failure part way
        /// leaves earlier effects such as the login in place. An exception is logged and the
        /// current ManagerIsInit is returned.
        /// </summary>
        public async Task<bool> InitAsync()
        {
            
            this.ManagerIsInit = false;
            SqliteMessage _msg = new SqliteMessage();
            bool goodtogo = false;
            string MethodName = "InitAsync";
            try
            {
                this.master.Logger.LogEvent(LogPriority.Information, "starting..", "", ClassName, "InitAsync");
                //First we need to login to Milestone
                VideoOS.Platform.SDK.Environment.Initialize();
                #region Login Milestone and get list of analytic events
                if (this.LoginMilestone(out _msg))
                {
                    this.master.Logger.LogEvent(LogPriority.Information,
                        "Logged into Milestone Server: " + this.siteItem.Name, "", ClassName, MethodName);

                    // A parameterless helper is used only to fetch the management server. The
                    // field helper is built afterwards with the logger and this server, and all
                    // later calls use it.
                    MilestoneHelper helper = new MilestoneHelper();
                    SuccessErrorModel seRes = new SuccessErrorModel();
                    this.ms = helper.GetManagementServer(this.siteItem.FQID, out seRes);
                    if (seRes.HasError)
                    {
                        this.master.Logger.LogError("Could not get Milestone Management Server Object",
                            seRes, ClassName, MethodName);
                    }
                    else
                    {
                        this.master.Logger.LogEvent(LogPriority.Information,
                        "Retrieved Milestone Management Server Object", "", ClassName, MethodName);

                        //Create a new milestone helper using logged in manager server object
                        MilestoneHelper = new MilestoneHelper(master.Logger, this.ms);

                        //Get our list of analytic events from the child server
                        localAnalyticEvents = MilestoneHelper.GetLocalAnalyticEvents(this.ms, out goodtogo);
                        // GetLocalAnalyticEvents reports success through goodtogo. That flag also
                        // gates the camera fetch below, so a failed event list skips cameras as
                        // well.
                        if (!goodtogo)
                        {
                            this.master.Logger.LogError("Could not get a list of Analytic Events from Milestone",
                            "", ClassName, MethodName);
                        }
                        else
                        {
                            this.master.Logger.LogEvent(LogPriority.Information,
                        "Retrieved " + localAnalyticEvents.Count.ToString() + " analytic events", "",
                         ClassName, MethodName);
                        }
                    }
                }
                else
                {
                    this.master.Logger.LogError("Could not log into Milestone", "", ClassName, MethodBase.GetCurrentMethod().Name);
                }
                #endregion
                #region If log in was good - Get the Camera List from Milestone

                // goodtogo is true here only when login, management server and event list all
                // succeeded; on any failure it is still false.
                if (goodtogo)
                {
                    goodtogo = await GetCamerasAsync();

                    if (!goodtogo)
                    {
                        this.master.Logger.LogEvent(LogPriority.Information,
                        "Could not retrieve camera list from Milestone", "", ClassName, MethodBase.GetCurrentMethod().Name);
                    }
                }
                #endregion
                #region If we got the camera list

                if (goodtogo)
                {
                    //If we are here were good to go!
                    this.ManagerIsInit = true;
                }
                #endregion

            }
            catch (Exception ex)
            {
                master.Logger.LogError(ex, ClassName, ClassName, MethodName);
            }
            return ManagerIsInit;
        }
        /// <summary>
        /// Uses the given login object or, when none is passed, the one stored by the data manager.
        /// The current session is logged out before the new site is loaded. It returns true only
        /// when IsLoggedIn confirms the session; on every other path _msg.ExMsg carries the reason
        /// and Success stays false.
        /// </summary>
        public bool LoginMilestone(out SqliteMessage _msg, MilestoneLoginObject _milestoneLoginObject = null)
        {
            _msg = new SqliteMessage();
            _msg.Success = false;
            _msg.TaskMessage = "Login Milestone";
            try
            {
                if (_milestoneLoginObject == null)
                {
                    // On failure this replaces _msg with the data manager's message, which is then
                    // prefixed below; on success it also overwrites the TaskMessage set above.
                    this.MilestoneLoginObject = master.DataManager.GetMilestoneLoginObject(out _msg);
                    if (!_msg.Success)
                    {
                        _msg.ExMsg = "Could not retrieve Milestone Login creds from sqlite. " + _msg.ExMsg;
                        return false;
                    }
                }
                else
                {
                    this.MilestoneLoginObject = _milestoneLoginObject;
                }

                //Log out if logged in
                LogOutMilestone();

                if (MilestoneLoginObject != null)
                {
                    // ADUserAuth chooses Negotiate (Windows authentication); otherwise Basic
                    // authentication is built from the stored user name and password.
                    var method = MilestoneLoginObject.ADUserAuth ? "Negotiate" : "Basic";
                    var uri = new Uri(MilestoneLoginObject.ServerAddress);

                    _credentialCache = Util.BuildCredentialCache(uri, MilestoneLoginObject.UserName,
                                                                                     MilestoneLoginObject.Password, method);

                    // A null result means the server could not be contacted with these
                    // credentials; that case falls to the else branch below.
                    siteItem = Environment.LoadSiteItem(false, uri, _credentialCache);

                    if (siteItem != null)
                    {
                        // The server has to be added to the environment before Login can address
                        // it by its URI.
                        Environment.AddServer(false, siteItem, _credentialCache, false);

                        try
                        {
                            // Each catch below removes the server added above before returning
                            // false, so a failed attempt does not leave it registered in the
                            // environment.
                            Environment.Login(siteItem.FQID.ServerId.Uri, false);
                        }
                        catch (ServerNotFoundMIPException e)
                        {
                            _msg.ExMsg = "Server not found: " + e.Message;
                            Environment.RemoveServer(siteItem.FQID.ServerId.Id);
                            return false;
                        }
                        catch (InvalidCredentialsMIPException e)
                        {
                            _msg.ExMsg = "Invalid credentials for: " + e.Message;
                            Environment.RemoveServer(siteItem.FQID.ServerId.Id);
                            return false;
                        }
                        catch (Exception)
                        {
                            _msg.ExMsg = "Internal error connecting to: " + siteItem.FQID.ServerId.Uri.DnsSafeHost;
                            Environment.RemoveServer(siteItem.FQID.ServerId.Id);
                            return false;
                        }

                        // Login can return without throwing and still not leave the site logged
                        // in. This check is the only path on which the method returns true.
                        if (Environment.IsLoggedIn(siteItem.FQID.ServerId.Uri))
                        {
                            _msg.Success = true;
                            _msg.ExMsg = "Server " + siteItem.Name + " connected";
                            return true;
                        }
                        else
                        {
                            _msg.ExMsg = "Site not logged in, no error";
                        }
                    }
                    else
                    {
                        _msg.ExMsg = "Unable to contact server with given credentials";
                    }
                }
                else
                {
                    _msg.ExMsg = "Config Manager MilestoneLoginObject is null";
                }
            }
            catch (Exception ex)
            {
                _msg.ExMsg = ex.Message;
                _msg.ExInnerMsg = ex.InnerException?.Message;
                this.master.Logger.LogError(ex, ClassName, MethodBase.GetCurrentMethod().Name);
            }

            return false;
        }
        /// <summary>
        /// Does nothing when no site is set. siteItem is cleared in the finally block, so it is
        /// null after every call, even when Logout or RemoveServer throws.
        /// </summary>
        public void LogOutMilestone()
        {
            try
            {
                if (siteItem != null)
                {
                    Environment.Logout();
                    Environment.RemoveServer(siteItem.FQID.ObjectId);
                    this.master.Logger.LogEvent(LogPriority.Information,
                        "Logged out of Milestone Server: " + siteItem.Name, "", ClassName, MethodBase.GetCurrentMethod().Name);
                }

            }
            catch (Exception ex)
            {
                this.master.Logger.LogError(ex, ClassName, MethodBase.GetCurrentMethod().Name);
            }
            finally
            {
                siteItem = null;
            }
        }

        /// <summary>
        /// Runs the whole pipeline on a pool thread: decompress, look up the camera and rule, build
        /// the event, enqueue. Each stage logs its own failure, and the pipeline stops there
        /// without queuing. The returned task completes when the alert has been queued or dropped,
        /// not when it has been sent; the timer sends it later.
        /// </summary>
        public async Task PostMilestoneEventAsync(byte[] newAlert_Compressed)
        {
            string MethodName = "PostMilestoneEventAsync";
            try
            {
                await Task.Run(() => 
                {
                    if (DecompressAndDeserializeAlert(newAlert_Compressed, out welnoTiaAlert_Lite IA))
                    {
                        if (IA == null)
                        {
                            return;
                        }

                        //Get the camera
                        if (!LookUpCameraAndAnalyticEvent(IA, out TreeViewModel trv))
                        {
                            return;
                        }

                        if (!BuildAnalyticEvent(IA, trv, out AnalyticsEvent ae))
                        {
                            return;
                        }

                        if (ae == null)
                        {
                            return;
                        }

                        AlertQueue.Enqueue(ae);
                    } //End decompress 
                });

            }
            catch (Exception ex)
            {
                master.Logger.LogError(ex, ClassName, MethodName);

            }
        } //End post milestone event
        #endregion
        #region Event Handlers
        /// <summary>
        /// Exceptions are caught here because nothing awaits an async void handler, and an uncaught
        /// one would not reach a caller.
        /// </summary>
        private async void PushTimer_TimerInstance_Has_Ticked(object sender, EventArgs e)
        {
            string MethodName = "PushTimer_TimerInstance_Has_Ticked";
            try
            {
                if (PushTimerIsBusy) { return; }
                PushTimerIsBusy = true;
                PushingAlerts = true;

                if (!closing)
                {
                    if (AlertQueue.Count > 0)
                    {
                        await PushAlerts();
                    }
                }
            }
            catch (Exception ex)
            {
                master.Logger.LogError(ex, ClassName, MethodName);
            }
            // Reset after the try/catch, so an exception inside PushAlerts does not leave the
            // guard stuck and block every later tick.
            PushTimerIsBusy = false;
        }
        #endregion
        #region Push Alert Functions
        /// <summary>
        /// Drains the queue until it is empty or closing is set. Each event's send is awaited,
        /// including its 250 ms pause, before the next is taken, so events go out one at a time in
        /// queue order. For example, four queued events take at least about one second. Each
        /// successful send is followed by a hub notification.
        /// </summary>
        private async Task PushAlerts()
        {
            string MethodName = "PushAlerts";
            try
            {
                if (PushingAlerts)
                {
                    while (AlertQueue.Count > 0 && !closing)
                    {
                        //Dequeue
                        AnalyticsEvent ae = null;
                        // TryDequeue can still fail when the queue is empty; the loop then checks
                        // Count again rather than treating it as an error.
                        if (AlertQueue.TryDequeue(out ae))
                        {
                            if (ae != null)
                            {
                                bool sentSuccess = await SendToMilestone(ae);
                                if (sentSuccess)
                                {
                                    await NotifyHub();
                                }
                            }

                        }
                    }
                }

            }
            catch (Exception ex)
            {
                master.Logger.LogError(ex, ClassName, MethodName);
            }
            PushingAlerts = false;
        }
        /// <summary>
        /// Reverses the sender's encoding: gzip decompression, then UTF-8 text, then JSON. Input of
        /// 10 bytes or fewer is rejected, so a 10-byte array is logged as empty and returns false.
        /// IA starts as an empty instance, so failure paths hand back a default object unless
        /// deserialization itself returned null. True is returned only with a non-null result.
        /// </summary>
        private bool DecompressAndDeserializeAlert(byte[] _NewAlert_Compressed, out welnoTiaAlert_Lite IA)
        {
            string MethodName = "DecompressAndDeserializeAlert";
            IA = new welnoTiaAlert_Lite();
            try
            {

                if (_NewAlert_Compressed != null && _NewAlert_Compressed.Length > 10)
                {
                    //Decompress the Bytes
                    byte[] DecompressedBytes = Gzip_Helper.GZip_Decompress(_NewAlert_Compressed);
                    // A decompressed payload of one byte or less is treated as empty and rejected.
                    if (DecompressedBytes != null && DecompressedBytes.Length > 1)
                    {
                        // Convert back to a string
                        string decompressedMessage = Encoding.UTF8.GetString(DecompressedBytes, 0, DecompressedBytes.Length);
                        if (!string.IsNullOrEmpty(decompressedMessage))
                        {
                            IA = JsonConvert.DeserializeObject<welnoTiaAlert_Lite>(decompressedMessage);
                            if (IA != null)
                            {
                                return true;
                            }
                            else
                            {
                                master.Logger.LogError("Welnotia Alert is null after deserialization",
                                    "", ClassName, MethodName);
                            }
                        }
                        else
                        {
                            master.Logger.LogError("Serialized Welnotia Alert is empty after decoding bytes",
                                "", ClassName, MethodName);

                        }
                    }
                    else
                    {
                        master.Logger.LogError("Decompressed bytes is null or empty",
                            "",
                            ClassName, MethodName);

                    }
                }
                else
                {
                    master.Logger.LogError("Received bytes is null or empty",
                            "",
                            ClassName, MethodName);
                }
            }
            catch (Exception ex)
            {
                master.Logger.LogError(ex, ClassName, MethodName);
            }
            return false;
        }
        /// <summary>
        /// Matches the alert's external device id against either the camera's ObjectId or its
        /// interconnect id, and List.Find takes the first such camera. An empty AppliedRule skips
        /// the rule check and returns false, so the alert is dropped even when its camera was
        /// found.
        /// </summary>
        private bool LookUpCameraAndAnalyticEvent(welnoTiaAlert_Lite IA, out TreeViewModel trv)
        {
            string MethodName = "LookUpCameraAndAnalyticEvent";
            trv = null;
            try
            {
                //Look for the camera by its device Guid
                trv = MasterCameraList.Find(x => x.ObjectId == IA.ExternalSystemDeviceId ||
                                            x.InterConnectObjectId == IA.ExternalSystemDeviceId);
                if (trv == null)
                {
                    master.Logger.LogError("Camera not found in local list for " + IA.CameraName,
                    new
                    {
                        IA.MilestoneServerId,
                        IA.MilestoneServerName,
                        IA.ProcessingServerName,
                        ConfigObjName = IA.ProcessingServerName,
                        IA.welnoTiaServerID,
                        welnoTiaServerID2 = IA.welnoTiaServerID,
                        IA.ExternalSystemDeviceId,
                        IA.CameraName,
                        IA.FinalEventID,
                        IA.AlertId,
                        IA.DeviceId,
                        IA.AlertTimeUTC,
                        IA.EventTypeName,
                    }, ClassName, MethodName);

                    return false;
                }

                //Check if analytic event name is blank
                if (!string.IsNullOrEmpty(IA.AppliedRule))
                {

                    //Check if the analytic event is in the event list
                    string evt = localAnalyticEvents.Find(x => x == IA.AppliedRule);
                    // Find returns null when the name is not cached, and an empty string never
                    // reaches this point.
                    if (string.IsNullOrEmpty(evt))
                    {
                        //Add the analytic event
                        if (MilestoneHelper.AddAnalyticEvent(ms, IA.AppliedRule))
                        {
                            localAnalyticEvents.Add(IA.AppliedRule);
                        }
                        else
                        {
                            master.Logger.LogError("Could not add analytic event " + IA.AppliedRule + " in Milestone",
                                ClassName, MethodName);
                        }
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                master.Logger.LogError(ex, ClassName, MethodName);
            }
            return false;
        }
        /// <summary>
        /// Delegates construction to the helper and only checks the result. On rejection, ae may
        /// hold the helper's partial result or null, so callers use it only after a true return.
        /// </summary>
        private bool BuildAnalyticEvent(welnoTiaAlert_Lite IA, TreeViewModel trv, out AnalyticsEvent ae)
        {
            string MethodName = "BuildAnalyticEvent";
            ae = new AnalyticsEvent();
            try
            {
                bool built;
                ae = MilestoneHelper.BuildAnalyticsEvent(IA, trv, out built);
                // The event is accepted only when the helper reports it built
                // and the source has an FQID and a non-empty name. SendToMilestone later
                // dereferences that source name when it logs.
                if (built && ae != null && ae.EventHeader != null && ae.EventHeader.Source != null
                    && ae.EventHeader.Source.FQID != null
                    && !string.IsNullOrEmpty(ae.EventHeader.Source.Name))
                {
                    return true;
                }

                master.Logger.LogError("Failed to build analytic event", trv, ClassName, MethodName);
                return false;
            }
            catch (Exception ex)
            {
                master.Logger.LogError(ex, ClassName, MethodName);

            }
            return false;
        }
        /// <summary>
        /// Posts the event to the server as a NewEventCommand message through the environment
        /// manager. SendMessage reports no delivery status, so true only means no exception was
        /// thrown. The 250 ms delay is awaited inside the task, which spaces successive sends from
        /// PushAlerts.
        /// </summary>
        private async Task<bool> SendToMilestone(AnalyticsEvent ae)
        {
            string MethodName = "SendToMilestone";
            try
            {
                await Task.Run(async () =>
                {
                    EnvironmentManager.Instance.SendMessage(new Message(MessageId.Server.NewEventCommand)
                    {
                        Data = ae
                    });
                    master.Logger.LogEvent(LogPriority.Information,
                        "Analytic event sent to Milestone",
                        ae.EventHeader.Source.Name + " - " + ae.EventHeader.Message, ClassName, MethodName);


                    await Task.Delay(250);
                });

                return true;
            }
            catch (Exception ex)
            {
                master.Logger.LogError(ex, ClassName, MethodName);
            }
            return false;
        }
        /// <summary>
        /// Tells the hub that an event was just sent. PushAlerts ignores the result, and a failure
        /// here is only logged; it does not stop the drain.
        /// </summary>
        private async Task<bool> NotifyHub()
        {
            string MethodName = "NotifyHub";
            try
            {
                await master.HubClientManager.UpdateMilestoneLastSent();
                return true;
            }
            catch (Exception ex)
            {
                master.Logger.LogError(ex, ClassName, MethodName);
            }
            return false;
        }
        #endregion
        #region Camera List 

        /// <summary>
        /// Fetches the camera tree on a pool thread, merges it into MasterCameraList and dumps the
        /// merged list to a text file. Dump failures have their own catch, so the method still
        /// returns true; only a failed fetch or merge returns false.
        /// </summary>
        private async Task<bool> GetCamerasAsync()
        {
            string MethodName = "GetCamerasAsync";
            try
            {
                //Get cameras from Milestone Server and get Treeview model
                this.LocalCameras = await Task.Run(() =>
                        {
                            return MilestoneHelper.GetMilestoneCamTreeStructureFromMS(true).ToList();
                        });

                //Add Local cameras to the cached MasterCam list
                if (MasterCameraList.Count > 0)
                {
                    //Find new cameras in ServerCam list and add them to the local list
                    List<TreeViewModel> newCams = (LocalCameras.Where(n =>
                     !MasterCameraList.Select(c => c.ObjectId).Contains(n.ObjectId))).ToList();
                    if (newCams.Count > 0)
                    {
                        MasterCameraList.AddRange(newCams);
                    }
                }
                else
                {
                    //Add all cameras from the server cam list to the cached list
                    MasterCameraList.AddRange(LocalCameras);
                }

                this.master.Logger.LogEvent(LogPriority.Information,
                    this.LocalCameras.Count.ToString() + " Cameras found", "Exporting to file ...", ClassName, MethodName);

                try
                {
                    List<string> camInfo = new List<string>();

                    foreach (var cam in MasterCameraList)
                    {
                        string item = "ObjectId:" + cam.ObjectId.ToString() + ";  InterConnectId:" +
                            cam.InterConnectObjectId.ToString() + ";  CameraName:" + cam.Name;

                        camInfo.Add(item);
                    }

                    // Date parts are neither padded nor separated between hour and minute; at hour
                    // 9 minute 5 the name ends in ".95.txt".
                    string fileName = "CameraList_" + DateTime.Now.Year.ToString() + "." + DateTime.Now.Month.ToString() +
                        "." + DateTime.Now.Day.ToString() + "." + DateTime.Now.Hour.ToString() + DateTime.Now.Minute.ToString() + ".txt";
                    this.WriteListToFile(fileName, camInfo);
                }
                catch (Exception ex)
                {
                    master.Logger.LogError(ex, ClassName, MethodName);
                }

                return true;
            }
            catch (Exception ex)
            {
                this.master.Logger.LogError(ex, ClassName, MethodName);
            }

            return false;
        }

        /// <summary>
        /// Needs a completed InitAsync, because it uses the field helper and siteItem. It inspects
        /// only the first recording server. For each camera there it writes every property at
        /// several settings levels to a text file. It returns true after writing, even if the write
        /// failed, because WriteListToFile swallows its errors.
        /// </summary>
        public async Task<bool> GetInterConnectedCamerasAsync()
        {
            try
            {
                this.master.Logger.LogEvent(LogPriority.Information,
                        "Retrieving Interconnect Cameras ...", "", ClassName, MethodBase.GetCurrentMethod().Name);

                //Clear our local interconnect cam list
                InterConnectCameras = new List<Item>();


                //Get the milestones Managemenet server
                SuccessErrorModel seRes = new SuccessErrorModel();
                // This local server object shadows the field and is fetched fresh for this call.
                ManagementServer ms = MilestoneHelper.GetManagementServer(siteItem.FQID, out seRes);
                if (seRes.HasError || ms == null)
                {
                    this.master.Logger.LogError("Failed to get Miletone Management Server Object", seRes,
                        ClassName, MethodBase.GetCurrentMethod().Name);
                    return false;
                }

                //Get the hardware list from the first recording server
                RecordingServer rs = ms.RecordingServerFolder.RecordingServers.FirstOrDefault();
                // When no hardware driver with this number exists, or its Path is empty, the
                // method returns true without writing anything.
                if (string.IsNullOrEmpty(rs.HardwareDriverFolder.HardwareDrivers.Where(x => x.Number == 30002)
                               .FirstOrDefault()?.Path))
                {
                    this.master.Logger.LogEvent(LogPriority.Information,
                        "No Interconnect Cameras found", "", ClassName, MethodBase.GetCurrentMethod().Name);
                    return true;
                }

                //Get each recording servers hardware

                List<string> itms = new List<string>();
                // Each dump line names the camera and the level its property came from: the driver
                // settings folder, each settings entry's child item, the settings entry itself, or
                // the camera.
                foreach (Hardware hdw in rs.HardwareFolder.Hardwares)
                {
                    foreach (Camera cam in hdw.CameraFolder.Cameras)
                    {
                        //Get the Device Driver Settings Folder Properties
                        foreach (string propname in cam.DeviceDriverSettingsFolder.GetPropertyKeys())
                        {
                            itms.Add("Cam: " + cam.Name + ";  DeviceDriverSettingsFolderPropName: " + propname + 
                                ";  PropVal: " + cam.DeviceDriverSettingsFolder.GetProperty(propname));
                        }


                        //Get the Device Driver Settings Properties
                        foreach (DeviceDriverSettings dds in cam.DeviceDriverSettingsFolder.DeviceDriverSettings)
                        {
                            DeviceDriverSettingsChildItem ddschild = dds.DeviceDriverSettingsChildItem;
                            if (ddschild != null)
                            {
                                foreach (string propname in ddschild.GetPropertyKeys())
                                {
                                    itms.Add("Cam: " + cam.Name + ";  DeviceDriverSettings_ChildItem_PropName: " + propname + 
                                        ";  PropVal: " + ddschild.GetProperty(propname));
                                }
                            }

                            foreach (string propname in dds.GetPropertyKeys().ToList())
                            {
                                itms.Add("Cam: " + cam.Name + ";  DeviceDriverSettingsPropName: " + propname +
                                     ";  PropVal: " + dds.GetProperty(propname));
                            }
                        }

                        //Get the cams properties
                        foreach (string propname in cam.GetPropertyKeys().ToList())
                        {
                            itms.Add("Cam: " + cam.Name + ";  CameraPropName: " + propname +
                                ";  PropVal: " + cam.GetProperty(propname));
                        }
                    }
                }

                //Write out the properties
                string fileName = "Properties_" + DateTime.Now.Year.ToString() + "." + DateTime.Now.Month.ToString() +
                        "." + DateTime.Now.Day.ToString() + "." + DateTime.Now.Hour.ToString() + DateTime.Now.Minute.ToString() + ".txt";
                this.WriteListToFile(fileName, itms);
                return true;
            }
            catch (Exception ex)
            {
                this.master.Logger.LogError(ex, ClassName, MethodBase.GetCurrentMethod().Name);
            }

            return false;
        }
        /// <summary>
        /// Writes to a fixed log folder, and File.WriteAllLines replaces any existing file of the
        /// same name. Errors are logged and swallowed, so callers cannot tell whether the file was
        /// written.
        /// </summary>
        private void WriteListToFile(string filename, List<string> itms)
        {
            try
            {
                System.IO.File.WriteAllLines(@"C:\ProgramData\SolvaVex\Federation\Logs\" + filename, itms);
            }
            catch (Exception ex)
            {
                master.Logger.LogError(ex, ClassName, MethodBase.GetCurrentMethod().Name);
            }
        }
        #endregion

        #region IMilestoneManagerMembers

        /// <summary>
        /// Sets closing first, so a drain in progress stops at its next check and later ticks skip
        /// work; then stops the timer and logs out. Events still queued are not sent.
        /// </summary>
        public void Close()
        {
            try
            {
                this.master.Logger.LogEvent(LogPriority.Information, "closing..", "", ClassName, MethodBase.GetCurrentMethod().Name);
                closing = true;
                CloseTimer();
                LogOutMilestone();
            }
            catch (Exception ex)
            {
                this.master.Logger.LogError(ex, ClassName, MethodBase.GetCurrentMethod().Name);
            }
        }
        #endregion
    }
}
