/*
 * Reads camera groups and cameras from a Milestone management server into a flat list of tree
 * nodes, and turns a welnoTia alert into a Milestone analytics event.
 * GetMilestoneCamTreeStructureFromMS starts at a site node and walks folders through
 * GetCameraGroupFolder and GetCameraGroups, which call each other recursively, while GetCameras
 * adds the leaf nodes. Parent links work by a node's ParentId matching its parent's random Id.
 * BuildAnalyticsEvent first resolves the camera's FQID through BuildEventSource, which caches it
 * on the node, and then adds a header and snapshots. Most methods log exceptions through Logger
 * and return a default or partial result instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using welnoTia.Milestone.Federated.Shared.Interfaces;
using welnoTia.Milestone.Federated.Shared.Models;
using SolvaVex.Core;
using SolvaVex.Core.Constructs;
using VideoOS.Platform;
using VideoOS.Platform.ConfigurationItems;
using VideoOS.Platform.Data;
using VideoOS.Platform.UI;

namespace welnoTia.Milestone.Federated.Shared.Helpers
{
    /// <summary>
    /// Helper for Milestone
    /// </summary>
    public class MilestoneHelper
    {
        /// <summary>
        /// Logger and ms are set only by the two-argument constructor. The tree walk reads ms and
        /// every catch block calls Logger, so both are null after the parameterless constructor.
        /// </summary>
        private ILogManager Logger;
        private ManagementServer ms;

        /// <summary>
        /// MilestoneHelper
        /// </summary>
        /// <param name="_logInstance"></param>
        /// <param name="_ms"></param>
        public MilestoneHelper(ILogManager _logInstance, ManagementServer _ms)
        {
            Logger = _logInstance;
            ms = _ms;
        }

        /// <summary>
        /// MilestoneHelper
        /// </summary>
        public MilestoneHelper()
        {

        }

        /// <summary>
        /// GetManagementServer
        /// </summary>
        /// <param name="_fqid"></param>
        /// <param name="_errmsg"></param>
        /// <returns></returns>
        public ManagementServer GetManagementServer(FQID _fqid, out SuccessErrorModel _errmsg)
        {
            // Failures come back in _errmsg rather than as exceptions, and the finally block fills
            // in the elapsed time on both paths. The new server goes to a local that shadows the
            // field, so the instance's ms is left unchanged.
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            _errmsg = new SuccessErrorModel { HasError = false, Msg = "" };
            ManagementServer ms = null;
            try
            {
                ms = new ManagementServer(_fqid);
                if (ms == null)
                {
                    _errmsg.HasError = true;
                    _errmsg.Msg = "Could not find the Milestone Management Server (MasterSite)";
                }
            }
            catch (Exception ex)
            {
                _errmsg.HasError = true;
                _errmsg.Msg = ex.ToString();
            }
            finally
            {
                stopwatch.Stop();
                _errmsg.TimeElapsedMs = stopwatch.ElapsedMilliseconds;
                stopwatch = null;
            }
            return ms;
        }

        /// <summary>
        /// GetMilestoneCamTreeStructureFromMS
        /// </summary>
        /// <param name="CamsOnly"></param>
        /// <returns></returns>
        public List<TreeViewModel> GetMilestoneCamTreeStructureFromMS(bool CamsOnly)
        {
            List<TreeViewModel> Treelist = new List<TreeViewModel>();
            // This is read before the try, so a null ms throws to the caller instead of being
            // logged.
            CameraGroupFolder cameraGroupFolder = ms.CameraGroupFolder;
            try
            {
                // The site node comes first and gets a fresh random ParentId that matches no node,
                // which makes it the root. Its Id equals its ObjectId (the server id), and that
                // value is passed on as the ParentId of the top-level folders.
                TreeViewModel tr = new TreeViewModel
                {
                    ParentId = Guid.NewGuid(),
                    ParentObj = null,
                    Id = ms.ServerId.Id,
                    ObjectId = ms.ServerId.Id,
                    ServerId = ms.ServerId.Id,
                    Name = ms.Name,
                    ImageIndex = Util.HardwareIx,
                    TreeViewModelObjectType = TreeViewModelObjectType.MilestoneSite
                };
                Treelist.Add(tr);
                GetCameraGroupFolder(ref Treelist, cameraGroupFolder, tr.ObjectId, false, ms.ServerId.Id);
            }
            catch (Exception ex)
            {
                // After a logged failure the method still returns whatever nodes were added before
                // the exception.
                Logger.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }

            // A camera in two groups yields two nodes with the same ObjectId. CamsOnly keeps only
            // camera nodes and the first node per ObjectId; for example, one camera under groups A
            // and B is returned once, with A's ParentId if A was walked first.
            if (CamsOnly)
                return (Treelist.Where(x => x.TreeViewModelObjectType == TreeViewModelObjectType.Camera).GroupBy(p => p.ObjectId).Select(grp => grp.FirstOrDefault()).ToList());
            else
                return Treelist;
        }

        /// <summary>
        /// Adds one folder node for each group whose ObjectId is not already in the list, then that
        /// group's cameras, then each of its subgroups through GetCameraGroups. The try wraps the
        /// whole loop, so one failing group stops the remaining groups of this folder.
        /// </summary>
        private void GetCameraGroupFolder(ref List<TreeViewModel> trv, CameraGroupFolder cameraGroupFolder, Guid ParentId, bool IsSubCall, Guid MasterSiteId)
        {
            try
            {
                for (int i = 0; i < cameraGroupFolder.CameraGroups.ToList().Count; i++)
                {
                    CameraGroup cameraGroup = cameraGroupFolder.CameraGroups.ToList()[i];

                    // The duplicate check runs against the whole list, so a group already added
                    // anywhere is skipped together with its entire subtree.
                    if (trv.Find(x => x.ObjectId == new Guid(cameraGroup.Id)) == null)
                    {
                        // Id is a new random Guid for each node and differs from ObjectId.
                        // Children point at this Id through ParentId, so the hierarchy cannot be
                        // rebuilt from ObjectId alone.
                        TreeViewModel tr = new TreeViewModel
                        {
                            ParentId = ParentId,
                            ParentObj = null,
                            Id = Guid.NewGuid(),
                            ObjectId = new Guid(cameraGroup.Id),
                            ServerId = cameraGroup.ServerId.Id,
                            Name = cameraGroup.Name,
                            ImageIndex = Util.FolderIconIx,
                            TreeViewModelObjectType = TreeViewModelObjectType.Folder
                        };
                        trv.Add(tr);

                        GetCameras(ref trv, cameraGroup.CameraFolder.Cameras.ToList(), tr.Id, MasterSiteId);

                        for (int j = 0; j < cameraGroup.CameraGroupFolder.CameraGroups.ToList().Count; j++)
                        {
                            GetCameraGroups(ref trv, cameraGroup.CameraGroupFolder.CameraGroups.ToList()[j], tr.Id, MasterSiteId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
        }

        private void GetCameraGroups(ref List<TreeViewModel> trv, CameraGroup cameraGroup, Guid ParentId, Guid MasterSiteId)
        {
            try
            {

                if (trv.Find(x => x.ObjectId == new Guid(cameraGroup.Id)) == null)
                {
                    TreeViewModel tr = new TreeViewModel
                    {
                        ParentId = ParentId,
                        ParentObj = null,
                        Id = Guid.NewGuid(),
                        ObjectId = new Guid(cameraGroup.Id),
                        ServerId = cameraGroup.ServerId.Id,
                        Name = cameraGroup.Name,
                        ImageIndex = Util.FolderIconIx,
                        TreeViewModelObjectType = TreeViewModelObjectType.Folder
                    };
                    trv.Add(tr);

                    // A group's own cameras are added here only when it has no subgroups.
                    // Otherwise the walk continues through GetCameraGroupFolder, which adds the
                    // cameras of each subgroup; the mutual recursion ends at groups with no
                    // subgroups or at groups already listed.
                    if (cameraGroup.CameraGroupFolder.CameraGroups.ToList().Count > 0)
                    {
                        GetCameraGroupFolder(ref trv, cameraGroup.CameraGroupFolder, tr.Id, true, MasterSiteId);
                    }
                    else
                    {
                        GetCameras(ref trv, cameraGroup.CameraFolder.Cameras.ToList(), tr.Id, MasterSiteId);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
        }

        private void GetCameras(ref List<TreeViewModel> trv, List<Camera> cameras, Guid ParentId, Guid MasterSiteId)
        {
            try
            {
                for (int i = 0; i < cameras.Count; i++)
                {
                    Camera cam = cameras[i];

                    // The duplicate test pairs ObjectId with ParentId, so the same camera may be
                    // listed once under each parent folder but never twice under one.
                    if (trv.Find(x => x.ObjectId == new Guid(cam.Id) && x.ParentId == ParentId) == null)
                    {
                        // InterConnectObjectId stays Guid.Empty when none of the camera's driver
                        // settings holds a usable DeviceID.
                        TreeViewModel tr = new TreeViewModel
                        {
                            ParentId = ParentId,
                            ParentObj = null,
                            Id = Guid.NewGuid(),
                            ObjectId = new Guid(cam.Id),
                            ServerId = cam.ServerId.Id,
                            InterConnectObjectId = GetInterconnectId(cameras[i]),
                            Name = cam.Name,
                            ImageIndex = Util.CameraIconIx,
                            TreeViewModelObjectType = TreeViewModelObjectType.Camera,
                            Enabled = cam.Enabled
                        };
                        // Disabled cameras still get a node; EnabledStatus carries the text shown
                        // for them and is empty otherwise.
                        if (!cam.Enabled)
                            tr.EnabledStatus = "Camera disabled in Milestone";
                        else
                            tr.EnabledStatus = "";

                        trv.Add(tr);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
        }

        /// <summary>
        /// Searches every driver settings entry for a DeviceID property and parses it as a Guid.
        /// Each break leaves only the key loop, so a later entry with a DeviceID overwrites an
        /// earlier one. An empty value keeps the previous result. A value that is not a Guid
        /// throws, is logged, and the method returns what was found before, or Guid.Empty if
        /// nothing was.
        /// </summary>
        private Guid GetInterconnectId(Camera cam)
        {
            Guid InterConnectId = Guid.Empty;
            try
            {
                foreach (DeviceDriverSettings device in cam.DeviceDriverSettingsFolder.DeviceDriverSettings)
                {
                    DeviceDriverSettingsChildItem childItem = device.DeviceDriverSettingsChildItem;

                    if (childItem != null)
                    {
                        foreach (string propertyKey in childItem.GetPropertyKeys())
                        {
                            if (propertyKey == "DeviceID")
                            {
                                string deviceId = childItem.GetProperty(propertyKey);
                                if (string.IsNullOrEmpty(deviceId))
                                    break;

                                InterConnectId = new Guid(deviceId);
                                break;

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
            return InterConnectId;
        }

        /// <summary>
        /// Gets all local analytic events
        /// </summary>
        /// <param name="ms"></param>
        /// <param name="success"></param>
        /// <returns></returns>
        public List<string> GetLocalAnalyticEvents(ManagementServer ms, out bool success)
        {
            // success stays false and the list stays empty if reading the folder throws. The ms
            // parameter is used here, not the field.
            success = false;
            List<string> analyticsEvents = new List<string>();
            try
            {
                analyticsEvents = ms.AnalyticsEventFolder.AnalyticsEvents.Select(x => x.Name).ToList();
                success = true;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
            return analyticsEvents;
        }

        /// <summary>
        /// Adds an analytic event
        /// </summary>
        /// <param name="ms"></param>
        /// <param name="_analyticEventName"></param>
        /// <returns></returns>
        public bool AddAnalyticEvent(ManagementServer ms, string _analyticEventName)
        {
            try
            {
                // Save commits the added event. If adding succeeds but saving throws, the method
                // returns false.
                ms.AnalyticsEventFolder.AddAnalyticsEvent(_analyticEventName);
                ms.AnalyticsEventFolder.Save();
                return true;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
            return false;
        }

        /// <summary>
        /// Classifies a camera: a non-empty DeviceID property means InterConnectCamera; otherwise a
        /// ServerId different from MasterSiteId means FederatedCamera. Anything else, including a
        /// thrown exception, falls back to LocalCamera.
        /// </summary>
        private MilestoneItemType GetMilestoneItemType(Camera cam, Guid MasterSiteId, out string InterConnectId)
        {
            InterConnectId = "";
            try
            {
                InterConnectId = cam.GetProperty("DeviceID");
                if (!string.IsNullOrEmpty(InterConnectId))
                    return MilestoneItemType.InterConnectCamera;
                else if (MasterSiteId != cam.ServerId.Id)
                    return MilestoneItemType.FederatedCamera;

            }
            catch (Exception ex)
            {
                Logger.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
            return MilestoneItemType.LocalCamera;
        }

        /// <summary>
        /// BuildAnalyticsEventTest
        /// </summary>
        /// <param name="_alert"></param>
        /// <param name="_trv"></param>
        /// <param name="success"></param>
        /// <returns></returns>
        public AnalyticsEvent BuildAnalyticsEventTest(welnoTiaAlert_Lite _alert, TreeViewModel _trv, out bool success)
        {
            // Builds a header with fixed sample text and no snapshots around the resolved source.
            // success is false only when the source cannot be resolved or an exception is thrown.
            success = false;
            AnalyticsEvent analyticsEvent = new AnalyticsEvent();
            try
            {
                EventSource eventSource = BuildEventSource(_trv, out success);
                if (!success)
                {
                    Logger.LogError("Event Source could not be built", _trv, MethodBase.GetCurrentMethod().DeclaringType.Name, "PostMilestoneEventAsync", false);
                    return analyticsEvent;
                }

                EventHeader eventHeader = new EventHeader
                {
                    ID = Guid.NewGuid(),
                    Class = "MyEventClass",
                    Type = "MyEventType",
                    Timestamp = DateTime.Now,
                    Message = "Alarm-person detected",
                    Name = "MyEventName",
                    Source = eventSource
                };
                analyticsEvent.EventHeader = eventHeader;
                success = true;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
            return analyticsEvent;
        }

        /// <summary>
        /// BuildAnalyticsEvent
        /// </summary>
        /// <param name="_alert"></param>
        /// <param name="_trv"></param>
        /// <param name="success"></param>
        /// <returns></returns>
        public AnalyticsEvent BuildAnalyticsEvent(welnoTiaAlert_Lite _alert, TreeViewModel _trv, out bool success)
        {
            success = false;
            AnalyticsEvent analyticsEvent = new AnalyticsEvent();
            try
            {
                // BuildEventSource overwrites success; when it fails, the returned event has no
                // header.
                EventSource eventSource = BuildEventSource(_trv, out success);
                if (!success)
                {
                    Logger.LogError("Event Source could not be built", _trv, MethodBase.GetCurrentMethod().DeclaringType.Name, "PostMilestoneEventAsync", false);
                    return analyticsEvent;
                }
                // success is already true from BuildEventSource at this point, so an exception
                // thrown from here on is logged but the caller still sees success true.
                // BuildEventHeader and BuildSnapShotList also catch their own exceptions and
                // return partial objects.
                EventHeader eventHeader = BuildEventHeader(eventSource, _alert);
                SnapshotList snapshotList = BuildSnapShotList(_alert.Snapshots);
                analyticsEvent.EventHeader = eventHeader;
                analyticsEvent.SnapshotList = snapshotList;
                success = true;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
            return analyticsEvent;
        }

        /// <summary>
        /// BuildEventSource
        /// </summary>
        /// <param name="trv"></param>
        /// <param name="success"></param>
        /// <returns></returns>
        public EventSource BuildEventSource(TreeViewModel trv, out bool success)
        {
            success = false;
            EventSource eventSource = new EventSource();
            try
            {
                #region Check for Local, Federated or Interconnect live object
                // Interconnect cameras resolve and cache InterConnectFQID from
                // InterConnectObjectId. Federated and local cameras both resolve FQID from
                // ObjectId, and their branches differ only in the log text.
                if (trv.MilestoneItemType == MilestoneItemType.InterConnectCamera)
                {
                    if (trv.InterConnectFQID == null)
                    {
                        Item cam = Configuration.Instance.GetItem(trv.InterConnectObjectId, Kind.Camera);
                        if (cam == null)
                        {
                            Logger.LogError("Interconnect Camera not found in Milestone Configuration for " + trv.Name, trv.ObjectId, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
                            return eventSource;
                        }
                        // The FQID is stored on the node passed in, so later calls for the same
                        // node skip the configuration lookup.
                        trv.InterConnectFQID = cam.FQID;
                    }
                }
                else if (trv.MilestoneItemType == MilestoneItemType.FederatedCamera)
                {
                    if (trv.FQID == null)
                    {
                        Item cam = Configuration.Instance.GetItem(trv.ObjectId, Kind.Camera);
                        if (cam == null)
                        {
                            Logger.LogError("Federated Camera not found in Milestone Configuration for " + trv.Name, trv.ObjectId, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
                            return eventSource;
                        }
                        trv.FQID = cam.FQID;
                    }
                }
                else if (trv.FQID == null)
                {
                    Item cam = Configuration.Instance.GetItem(trv.ObjectId, Kind.Camera);
                    if (cam == null)
                    {
                        Logger.LogError("Local Camera not found in Milestone Configuration for " + trv.Name, trv.ObjectId, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
                        return eventSource;
                    }
                    trv.FQID = cam.FQID;
                }
                #endregion
                // Description is the enum member name, for example "FederatedCamera".
                eventSource.FQID = trv.MilestoneItemType == MilestoneItemType.InterConnectCamera ? trv.InterConnectFQID : trv.FQID;
                eventSource.Name = trv.Name;
                eventSource.Description = trv.MilestoneItemType.ToString();

                // success needs both a FQID and a non-empty name; a node with an empty Name
                // returns a filled FQID but success false.
                if (eventSource.FQID != null && !string.IsNullOrEmpty(eventSource.Name))
                    success = true;

            }
            catch (Exception ex)
            {
                Logger.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
            return eventSource;
        }

        private EventHeader BuildEventHeader(EventSource _eventSource, welnoTiaAlert_Lite _alert)
        {
            EventHeader eh = new EventHeader();
            try
            {
                eh.Class = "welnoTia Rule Trigger";
                eh.ExpireTimestamp = DateTime.MinValue;
                eh.ID = Guid.NewGuid();
                // Message and Name both come from the trimmed AppliedRule, and both are null when
                // AppliedRule is null.
                eh.Message = _alert.AppliedRule?.Trim();
                eh.Name = _alert.AppliedRule?.Trim();
                eh.Source = _eventSource;
                // The alert carries its time in UTC, and the header gets it converted to this
                // machine's local time.
                eh.Timestamp = _alert.AlertTimeUTC.ToLocalTime();
                eh.Type = _alert.EventTypeName;
                // CustomTag is multi-line text: an event id line, then one "label = value" line
                // each for the Milestone server, the processing server, the detection and the
                // action.
                eh.CustomTag = "welnoTia Alert Received " + _alert.FinalEventID.ToString() + Environment.NewLine + "MilestoneServer = " + _alert.MilestoneServerName + Environment.NewLine + "ProcessingServer = " + _alert.ProcessingServerName + Environment.NewLine + "Detect = " + _alert.Detected + Environment.NewLine + "Action = " + _alert.ActionApplied;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
            return eh;
        }

        /// <summary>
        /// BuildSnapShotList
        /// </summary>
        /// <param name="_alertImages"></param>
        /// <returns></returns>
        public SnapshotList BuildSnapShotList(AlertImages _alertImages)
        {
            SnapshotList snapShotList = new SnapshotList();
            try
            {
                // A null image set or a null byte list gives an empty list. Otherwise each byte
                // array becomes one snapshot, in list order.
                if (_alertImages != null)
                {
                    if (_alertImages.ImageByteList != null)
                    {
                        foreach (var image in _alertImages.ImageByteList)
                        {
                            snapShotList.Add(new Snapshot { Image = image });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
            return snapShotList;
        }
    }
}
