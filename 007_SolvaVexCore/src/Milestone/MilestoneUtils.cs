/*
 * Static helpers over the VideoOS platform SDK: they filter item trees by kind, turn item
 * properties into name/value pairs and serialize them, walk the Configuration API folder tree to
 * collect cameras and their GIS coordinates, read roles with their users, open views or cameras in
 * floating client windows, and run a blocking video export. Each Configuration API helper makes
 * its own client with ConfigurationApiClient.CreateClient and recurses through folder items,
 * filling a by-ref accumulator. The popup path runs Showpopup, then GetPrivateViewItem, then
 * GetFirstOfKind, then a multi-window message. SCExportVideo runs one export at a time under a
 * lock, reports through two static events and stops early when the shared CancelExportProcess flag
 * is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using VideoOS.ConfigurationAPI;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.SDK.Platform;
using VideoOS.Platform.Util;
using Item = VideoOS.Platform.Item;
using Utils = SolvaVex.Core.Utilities.Utils;

namespace SolvaVex.Core.Milestone
{
    /// <summary>
    /// Holds no instance state. Its only shared state is the export lock, the two export events and
    /// the public cancel flag, and these are seen by every caller in the process.
    /// </summary>
    public static class MilestoneUtils
    {
        #region FQID helpers

        public static String ConvertFQIDToJson(FQID fqid)
        {
            var result = "";

            try

            {
            }

            catch (Exception e)
            {
                // The catch raises a plain Exception carrying the message and the caught
                // exception's inner exception. Callers therefore never see the original exception
                // type or its stack.
                throw new Exception(e.Message, e.InnerException);
            }

            return result;
        }

        public static FQID ConvertJsonToFQID(String fqid)
        {
            FQID result = new FQID();

            try
            {
            }

            catch (Exception e)
            {
                throw new Exception(e.Message, e.InnerException);
            }

            return result;
        }

        #endregion FQID helpers

        #region Items

        /// <summary>
        /// This function returns the items of the specified kind in the specified list
        /// </summary>
        /// <param name="FullList"></param>
        /// <returns></returns>
        public static List<VideoOS.Platform.Item> GetItemsOfKind(List<VideoOS.Platform.Item> FullList, Guid ItemKind)
        {
            // Recursion only enters SystemDefined folders. A matching item counts only when its
            // own FolderType is No, so user-defined folders are neither searched nor returned. For
            // example, a system folder holding two cameras and one user-defined group yields the
            // two cameras. A null list throws inside the loop, and the catch rethrows it as a
            // plain Exception.
            var result = new List<VideoOS.Platform.Item>();
            try
            {
                foreach (var item in FullList)
                {
                    // Checking for a system folder first means a folder whose Kind happens to
                    // match is searched, not added.
                    if (item.FQID.FolderType == VideoOS.Platform.FolderType.SystemDefined)
                        result.AddRange(GetItemsOfKind(item.GetChildren(), ItemKind));
                    else
                    if (item.FQID.Kind == ItemKind
                        && item.FQID.FolderType == VideoOS.Platform.FolderType.No)
                        result.Add(item);
                }
            }

            catch (Exception e)
            {
                throw new Exception(e.Message, e.InnerException);
            }

            return result;
        }

        public static List<Constructs.NameValuePair> GetItemProperties(Item item)
        {
            // Gives one pair per key, in the order the Properties dictionary enumerates them. An
            // item with no properties gives an empty list.
            var result = new List<Constructs.NameValuePair>();
            try
            {
                foreach (string prop in item.Properties.Keys)
                {
                    Constructs.NameValuePair pair = new Constructs.NameValuePair();
                    pair.Name = prop;
                    pair.Value = item.Properties[prop];
                    result.Add(pair);
                }
            }
            catch (Exception e)
            {
                // Unlike the other wrappers, this one keeps only the message and drops both the
                // original exception and its inner exception.
                throw new Exception(e.Message);
            }

            return result;
        }

        public static String SerializeItemProperties(Item item, Encoding encoding)
        {
            var result = "";
            try
            {
                // Builds the pair list first and serializes that, so the result is exactly what
                // GetItemProperties returns for the item.
                var props = GetItemProperties(item);
                result = Utils.Internal_Serialize<List<Constructs.NameValuePair>>(props);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }

            return result;
        }

        public static List<Constructs.NameValuePair> DeSerializeItemProperties(String SerializedProperties, Encoding encoding)
        {
            var result = new List<Constructs.NameValuePair>();

            try
            {
                // Deserializes a string in the same form that SerializeItemProperties produces.
                // Malformed input fails here and is rethrown as a plain Exception.
                result = Utils.Internal_Deserialize<List<Constructs.NameValuePair>>(SerializedProperties);
            }

            catch (Exception e)
            {
                throw new Exception(e.Message, e.InnerException);
            }

            return result;
        }

        #region CAPI Cameras

        /// <summary>
        /// Returns a map from each camera's Id property, parsed as a Guid, to a "y,x" coordinate
        /// string. There is no try block, so failures from client creation, GetChildItems or Guid
        /// parsing reach the caller.
        /// </summary>
        public static Dictionary<Guid, String> Get_CamGps(String camFolderPath)
        {
            Dictionary<Guid, String> dict = new Dictionary<Guid, String>();
            IConfigurationService CAPICLient = ConfigurationApiClient.CreateClient();
            // The recursion shares one client and one dictionary across the whole folder tree.
            _GetCamGps(ref dict, camFolderPath, CAPICLient);
            return dict;
        }

        private static void _GetCamGps(ref Dictionary<Guid, String> dict, String camFolderPath, IConfigurationService CAPICLient)
        {
            // A null result means the path has no children, and that branch is simply ended.
            ConfigurationItem[] childItems = CAPICLient.GetChildItems(camFolderPath);
            if (childItems != null)
            {
                foreach (var childItem in childItems)
                {
                    // Hardware driver folders are skipped completely, so cameras under them are
                    // never visited.
                    if (childItem.ItemType != "HardwareDriverFolder")
                    {
                        // Any item type ending in "Folder", and camera groups, are treated as
                        // containers to descend into. Every other item is handled as a camera
                        // candidate.
                        if (childItem.ItemType.EndsWith("Folder") || childItem.ItemType == "CameraGroup")
                        {
                            _GetCamGps(ref dict, childItem.Path, CAPICLient);
                        }
                        else
                        {
                            // Only items with a non-empty Id property go on. The lookup by key
                            // gives null when Id is missing, and such items are ignored.
                            string camIdString = childItem.Properties.Where(x => x.Key == "Id").FirstOrDefault()?.Value?.ToString();
                            if (!string.IsNullOrEmpty(camIdString))
                            {
                                // This Guid parse sits outside the try below. A non-Guid Id throws
                                // a FormatException that ends the whole walk.
                                Guid camGuid = new Guid(camIdString);
                                try
                                {
                                    if (childItem != null)
                                    {
                                        if (childItem.Properties != null && childItem.Properties.Count() > 0)
                                        {
                                            // Every property is logged at Trace level. The nested
                                            // catches fall back to messages without the value when
                                            // building or logging the first message fails.
                                            foreach (var v in childItem.Properties)
                                            {
                                                try
                                                {
                                                    SolvaVex.Core.Logger.Log.LogEvent(SolvaVex.Core.Constructs.LogPriority.Trace, "Capi Get Children: Name = " + childItem.DisplayName + ": prop . " + v.DisplayName + " : ", v.Value, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
                                                }
                                                catch
                                                {
                                                    try
                                                    {
                                                        SolvaVex.Core.Logger.Log.LogEvent(SolvaVex.Core.Constructs.LogPriority.Trace, "Capi Get Children: Name = " + childItem.DisplayName + ": prop . " + v.DisplayName + " : ", "Can not Serialize", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
                                                    }
                                                    catch
                                                    {
                                                        SolvaVex.Core.Logger.Log.LogEvent(SolvaVex.Core.Constructs.LogPriority.Trace, "Capi Get Children: Error Getting Property. ", "Can not Serialize", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
                                                    }
                                                }
                                            }

                                            // A GisPoint property is read in WKT form. Values
                                            // containing "empt" in any letter case, such as an
                                            // empty point, are treated as having no location.
                                            string camGPS = childItem.Properties.Where(x => x.Key == "GisPoint").FirstOrDefault()?.Value;
                                            if (!string.IsNullOrEmpty(camGPS) && camGPS.ToLower().Contains("empt") == false)
                                            {
                                                // Worked example: "POINT (12.5 55.7)" becomes "12.5
                                                // 55.7" once the prefix and brackets are stripped.
                                                // Inserting a comma before the first space gives
                                                // "12.5, 55.7", and removing spaces gives
                                                // "12.5,55.7". Splitting on the comma then gives two
                                                // parts, which are swapped into "55.7,12.5". A value
                                                // with no space fails at Insert and is logged by the
                                                // catch below.
                                                camGPS = camGPS.Replace("POINT ", "");
                                                camGPS = camGPS.Replace("(", "");
                                                camGPS = camGPS.Replace(")", "");
                                                camGPS = camGPS.Insert(camGPS.IndexOf(' '), ",");
                                                camGPS = camGPS.Replace(" ", "");
                                                List<string> tempList = camGPS.Split(',').ToList();

                                                string finalGps = tempList[1] + "," + tempList[0];
                                                SolvaVex.Core.Logger.Log.LogEvent(SolvaVex.Core.Constructs.LogPriority.Trace, "Capi Get Children: finalGps = ", finalGps + ". Name = " + childItem.DisplayName, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);

                                                // For a duplicate Id, the stored value is replaced
                                                // only when it lacks a comma. Values added here
                                                // always contain one, so the first coordinate found
                                                // for a camera stays.
                                                if (dict.ContainsKey(camGuid))
                                                {
                                                    KeyValuePair<Guid, String> kvpCamGPS = dict.Where(x => x.Key == camGuid).FirstOrDefault();
                                                    if (!kvpCamGPS.Value.Contains(","))
                                                    {
                                                        dict.Remove(camGuid);
                                                        dict.Add(camGuid, finalGps);
                                                    }
                                                }
                                                else
                                                {
                                                    dict.Add(camGuid, finalGps);
                                                }
                                            }
                                            else
                                            {
                                                SolvaVex.Core.Logger.Log.LogEvent(SolvaVex.Core.Constructs.LogPriority.Trace, "Capi Get Children:", "Cam has no GisPoint Property " + childItem.DisplayName, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
                                            }
                                        }
                                        else
                                        {
                                            SolvaVex.Core.Logger.Log.LogEvent(SolvaVex.Core.Constructs.LogPriority.Trace, "Capi Get Children:", "Cam has no Properties. Name = " + childItem.DisplayName, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
                                        }
                                    }
                                    else
                                    {
                                        SolvaVex.Core.Logger.Log.LogEvent(SolvaVex.Core.Constructs.LogPriority.Trace, "Capi Get Children:", "childItem is null. Name = " + childItem.DisplayName, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
                                    }
                                }
                                catch (Exception e)
                                {
                                    // Errors on one camera are logged with the item and do not
                                    // stop the walk over its siblings.
                                    SolvaVex.Core.Logger.Log.LogError(e, childItem, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
                                }
                            }
                        }
                    } // hardwaredriverfolder
                }
            }
        }
        /// <summary>
        /// Collects the same camera candidates as Get_CamGps, but returns the configuration items
        /// themselves. Any failure, such as a non-Guid Id, is logged, and the list gathered up to
        /// that point is returned.
        /// </summary>
        public static List<ConfigurationItem> Get_Cams(String camFolderPath)
        {
            List<ConfigurationItem> cams = new List<ConfigurationItem>();
            try
            {
                IConfigurationService CAPICLient = ConfigurationApiClient.CreateClient();
                Get_Cams_Children(ref cams, camFolderPath, CAPICLient);
            }
            catch (Exception ex)
            {
                SolvaVex.Core.Logger.Log.LogError(ex, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
            return cams;
        }

        /// <summary>
        /// Uses the same folder rules as _GetCamGps: driver folders are skipped, folders and camera
        /// groups are recursed, and items with a non-empty Id are collected.
        /// </summary>
        private static void Get_Cams_Children(ref List<ConfigurationItem> cams, String camFolderPath, IConfigurationService CAPICLient)
        {
            ConfigurationItem[] childItems = CAPICLient.GetChildItems(camFolderPath);
            if (childItems != null)
            {
                foreach (var childItem in childItems)
                {
                    if (childItem.ItemType != "HardwareDriverFolder")
                    {
                        if (childItem.ItemType.EndsWith("Folder") || childItem.ItemType == "CameraGroup")
                        {
                            Get_Cams_Children(ref cams, childItem.Path, CAPICLient);
                        }
                        else
                        {
                            string camIdString = childItem.Properties.Where(x => x.Key == "Id").FirstOrDefault()?.Value?.ToString();
                            if (!string.IsNullOrEmpty(camIdString))
                            {
                                // Parsing the Id here rejects items whose Id is not a Guid. The
                                // exception leaves the recursion and ends the walk in Get_Cams.
                                Guid camGuid = new Guid(camIdString);
                                try
                                {
                                    if (childItem != null)
                                    {
                                        cams.Add(childItem);
                                    }
                                    else
                                    {
                                        SolvaVex.Core.Logger.Log.LogEvent(SolvaVex.Core.Constructs.LogPriority.Trace, "Capi Get Children:", "childItem is null. Name = " + childItem.DisplayName, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
                                    }
                                }
                                catch (Exception e)
                                {
                                    SolvaVex.Core.Logger.Log.LogError(e, childItem, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
                                }
                            }
                        }
                    } // hardwaredriverfolder
                }
            }
        }

        #endregion CAPI Cameras

        #region Milestone Roles

        /// <summary>
        /// Maps each role's display name to its configuration path, read from the children of
        /// "/RoleFolder". Two roles sharing a display name make Dictionary.Add throw. There is no
        /// catch, so errors reach the caller.
        /// </summary>
        public static Dictionary<string, String> GetMilestoneRoles()
        {
            IConfigurationService CAPICLient = ConfigurationApiClient.CreateClient();
            string roleFolderPath = string.Format("/{0}", "RoleFolder");
            ConfigurationItem[] childItems = CAPICLient.GetChildItems(roleFolderPath);

            Dictionary<string, String> dict = new Dictionary<string, String>();

            foreach (var childItem in childItems)
            {
                dict.Add(childItem.DisplayName, childItem.Path);
            }

            return dict;
        }

        /// <summary>
        /// Builds one object per role, with its Id, name, path, type, admin flag and users. A role
        /// whose handling throws, for example because its path yields no Guid, is left out
        /// silently, and the rest still load.
        /// </summary>
        public static List<Constructs.MilestoneRoleObject> GetMilestoneRoleList()
        {
            List<Constructs.MilestoneRoleObject> roles = new List<Constructs.MilestoneRoleObject>();
            IConfigurationService CAPICLient = ConfigurationApiClient.CreateClient();
            string roleFolderPath = string.Format("/{0}", "RoleFolder");
            ConfigurationItem[] childItems = CAPICLient.GetChildItems(roleFolderPath);

            foreach (var childItem in childItems)
            {
                try
                {
                    Constructs.MilestoneRoleObject newRole = new Constructs.MilestoneRoleObject();

                    // Derives the role Guid from the path by removing "Role" and the square
                    // brackets and then trimming. A path of the form Role[guid] therefore parses
                    // to that guid.
                    string roleGuidString = childItem.Path.Replace("Role", "");
                    roleGuidString = roleGuidString.Replace("[", "");
                    roleGuidString = roleGuidString.Replace("]", "");
                    roleGuidString = roleGuidString.Trim();
                    Guid roleGuid = new Guid(roleGuidString);

                    newRole.RoleId = roleGuid;
                    newRole.RoleName = childItem.DisplayName;
                    newRole.RolePath = childItem.Path;
                    try
                    {
                        // When no RoleType property exists, FirstOrDefault gives null, and reading
                        // Value throws. The catch turns that case into an empty type.
                        newRole.RoleType = childItem.Properties.Where(x => x.Key == "RoleType").FirstOrDefault().Value;
                    }
                    catch
                    {
                        newRole.RoleType = "";
                    }

                    if (!string.IsNullOrEmpty(newRole.RoleType))
                    {
                        // The admin flag is set only when the lower-cased type equals this exact
                        // literal. Any other type, or an empty one, gives false.
                        if (newRole.RoleType.ToLower() == "adminstrative")
                        {
                            newRole.IsAdminRole = true;
                        }
                        else
                        {
                            newRole.IsAdminRole = false;
                        }
                    }
                    else
                    {
                        newRole.IsAdminRole = false;
                    }

                    try
                    {
                        // Users are read two levels below the role: each child of the role is
                        // listed, and each of that child's children is taken as a user.
                        var childs = CAPICLient.GetChildItems(childItem.Path);

                        foreach (var child in childs)
                        {
                            var users = CAPICLient.GetChildItems(child.Path);
                            foreach (var user in users)
                            {
                                // The SID is read from the user item's first property by position,
                                // not by key.
                                string userSID = user.Properties[0].Value.ToString();
                                Constructs.MilestoneUserObject milestoneUser = new Constructs.MilestoneUserObject();
                                milestoneUser.UserSID = userSID;
                                milestoneUser.UserName = user.DisplayName;
                                newRole.MilestoneUsers.Add(milestoneUser);
                            }
                        }
                    }
                    catch
                    { };
                    // Any failure while reading users is swallowed, so the role is still added
                    // with the users gathered before the failure.
                    roles.Add(newRole);
                }
                catch (Exception)
                {
                }
            }

            return roles;
        }

        public static List<string> GetMilestoneRolesForUSer(String UserName)
        {
            IConfigurationService CAPICLient = ConfigurationApiClient.CreateClient();

            List<String> milestoneRolesForUser = new List<String>();
            var roles = GetMilestoneRoles();
            try
            {
                foreach (var role in roles)
                {
                    var roleGroupName = role.Key.ToString();
                    var roleGroupPath = role.Value.ToString();

                    ConfigurationItem gotTheRoleItem = CAPICLient.GetItem(roleGroupPath);
                    ConfigurationItem[] childItems = CAPICLient.GetChildItems(roleGroupPath);
                    Property roleGroupSid = gotTheRoleItem.Properties.Where(property => property.Key == "Sid").FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                SolvaVex.Core.Logger.Log.LogError(ex, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name, System.Reflection.MethodBase.GetCurrentMethod().Name);
            }

            return milestoneRolesForUser;
        }

        #endregion Milestone Roles

        #endregion Items

        #region Plugin API Helpers

        /// <summary>
        /// Returns the first item whose Name matches, ignoring case, or null when nothing matches.
        /// A null or empty name returns null without searching the list.
        /// </summary>
        public static VideoOS.Platform.Item FindItemByName(string name, List<VideoOS.Platform.Item> items)
        {
            VideoOS.Platform.Item item = null;
            if (!string.IsNullOrEmpty(name))
            {
                item = items.Find(ent => ent.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            }
            return item;
        }

        /// <summary>
        /// Returns the FQID of the first item with the given kind, in list order. Both a null list
        /// and no match give null.
        /// </summary>
        public static VideoOS.Platform.FQID GetFirstOfKind(List<VideoOS.Platform.Item> items, Guid kind)
        {
            if (items != null)
            {
                foreach (var item in items)
                {
                    if (item.FQID.Kind == kind)
                    {
                        return item.FQID;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Thin pass-through to the platform configuration lookup. What happens for an unknown Id
        /// is decided by the platform.
        /// </summary>
        public static VideoOS.Platform.Item Plugin_Get_MSItem_By_Guid(Guid ObjectId, Guid ItemKind)
        {
            return VideoOS.Platform.Configuration.Instance.GetItem(ObjectId, ItemKind);
        }

        public static VideoOS.Platform.Item Plugin_Get_MSItem_By_FQID(FQID ItemFQID)
        {
            return VideoOS.Platform.Configuration.Instance.GetItem(ItemFQID);
        }

        /// <summary>
        /// Shows a View Item in a floating window.
        /// </summary>
        /// <param name="_ViewItemPlugin">Must be a VIewItemPlugin. To show any Milestone Built-In plugin, set ViewAndLayoutItem_Type, keep _ViewItemPlugin=null .</param>
        /// <param name="_ViewGroupName">The name of the view group this camera or View is a member of</param>
        /// <param name="_ViewName">Name of the 'View' that would show up in the smart client 'setup' mode</param>
        /// <param name="_ViewItemProperties"></param>
        /// <param name="ViewAndLayoutItem_Type"></param>
        public static void Showpopup(ViewItemPlugin _ViewItemPlugin, string _ViewGroupName, string _ViewName, Dictionary<string, string> _ViewItemProperties = null, System.Guid ViewAndLayoutItem_Type = default(System.Guid))
        {
            //Construct the view and show it in a floating window.
            ViewAndLayoutItem viewItem = GetPrivateViewItem(_ViewGroupName, _ViewName, _ViewItemPlugin, _ViewItemProperties, ViewAndLayoutItem_Type);
            // GetPrivateViewItem throws instead of returning null when the user has no view
            // groups. This check covers the other case.
            if (viewItem != null)
            {
                //Show the view in a floating window
                MultiWindowCommandData mwcd = new MultiWindowCommandData();

                // Always uses the first screen and the first window the configuration lists. If
                // either is missing, nothing is shown and no error is reported.
                var screenItems = Configuration.Instance.GetItemsByKind(Kind.Screen);
                FQID screen = GetFirstOfKind(screenItems, Kind.Screen);
                if (screen != null)
                {
                    mwcd.Screen = screen;
                    var windows = Configuration.Instance.GetItemsByKind(Kind.Window);
                    var window = GetFirstOfKind(windows, Kind.Window);
                    if (window != null)
                    {
                        mwcd.Window = window;
                        mwcd.View = viewItem.FQID;
                        // The floating window opens at a fixed position and a fixed 800 by 600
                        // size, whatever the view holds.
                        mwcd.X = 200;
                        mwcd.Y = 200;
                        mwcd.Height = 600;
                        mwcd.Width = 800;
                        mwcd.MultiWindowCommand = "OpenFloatingWindow";

                        // The message goes out with no destination or sender FQID, and the
                        // client's multi-window command handler acts on it.
                        VideoOS.Platform.EnvironmentManager.Instance.SendMessage(new Message("SmartClient.MultiWindowCommand", mwcd), null, null);
                    }
                }
            }
        }

        /// <summary>
        /// Shows a list of cameras in a floating window
        /// </summary>
        /// <param name="Cameras"></param>
        /// <param name="CameraPlaybackTime"></param>
        /// <param name="WindowMode">Playback Mode is 3</param>
        public static void ShowFloatingcamerasInWindow(IEnumerable<VideoOS.Platform.Item> Cameras, DateTime CameraPlaybackTime, Mode WindowMode)
        {
            // Packs the cameras, browse time and mode into the platform's floating-window command
            // data, then sends it as a message with no destination.
            ShowCamerasInFloatingWindowData data = new ShowCamerasInFloatingWindowData();
            data.BrowseTime = CameraPlaybackTime;
            data.Cameras = Cameras;
            data.Mode = WindowMode;
            VideoOS.Platform.EnvironmentManager.Instance.SendMessage(new Message("SmartClient.ShowCamerasInFloatingWindowCommand", data), null, null);
        }

        private static ViewAndLayoutItem GetPrivateViewItem(string _ViewGroupName, string _ViewName, ViewItemPlugin _ViewItem, Dictionary<string, string> _ViewItemProperties = null, System.Guid ViewItemType = default(System.Guid))
        {
            // Throws MIPException when the user can see no view groups at all, because a temporary
            // group needs one to hang from.
            var groups = ClientControl.Instance.GetViewGroupItems();
            if (groups.Count < 1)
            {
                throw new MIPException("You do not have access to any groups?");
            }
            // Reuses a temporary group named after the group plus "_Temp", and creates it only on
            // the first call. Repeated popups therefore share one group.
            ConfigItem parent = groups.Find(e => e.Name == _ViewGroupName + "_Temp") as ConfigItem;
            if (parent == null)  //Creates the TempViewGroup
            {
                parent = (ConfigItem)ClientControl.Instance.CreateTemporaryGroupItem(_ViewGroupName + "_Temp");
            }

            string itemName = _ViewGroupName;
            // Inside the temporary group, a user-defined View folder named after the group holds
            // the generated views, and it is created when missing.
            ConfigItem newItem = FindItemByName(itemName, parent.GetChildren()) as ConfigItem; //Finds the "SM Video View Group"Temp Group View

            if (newItem == null)
            {
                newItem = parent.AddChild(itemName, Kind.View, FolderType.UserDefined); // Adds the SM Video View Group Temp Group View
            }

            //Remove old child
            var currentView = newItem.GetChildren();
            int counter = 0;

            // Removes any existing view with the requested name. When removal throws, the name
            // gets "_" and the counter appended, and the scan starts again. For example, "Cam"
            // becomes "Cam_1", and, if removing a "Cam_1" then fails, "Cam_1_2".
            while (true)
            {
                counter++;
                bool renamed = false;

                foreach (var child in currentView)
                {
                    if (child.Name == _ViewName)
                    {
                        try
                        {
                            newItem.RemoveChild(child);
                        }
                        catch
                        {
                            _ViewName = _ViewName + "_" + counter;
                            renamed = true;
                            break;
                        }
                    }
                }

                if (renamed)
                    continue;

                break;
            }

            //New child
            System.Drawing.Rectangle[] layout = new System.Drawing.Rectangle[1];
            // The new view uses a one-cell layout, so it shows a single view item.
            layout[0] = new System.Drawing.Rectangle(0, 0, 999, 999);

            ViewAndLayoutItem viewItem = (ViewAndLayoutItem)newItem.AddChild(_ViewName, Kind.View, FolderType.No);
            viewItem.Layout = layout;
            if (_ViewItemProperties == null)
            {
                // A null properties argument is replaced with an empty dictionary, so the insert
                // calls below always get a dictionary.
                _ViewItemProperties = new Dictionary<string, string>();
            }

            // With no built-in type Guid, the supplied plugin fills cell 0. Otherwise the built-in
            // view item of that type is inserted, and the plugin argument is ignored.
            if (ViewItemType == default(System.Guid))
            {
                viewItem.InsertViewItemPlugin(0, _ViewItem, _ViewItemProperties);
            }
            else
            {
                viewItem.InsertBuiltinViewItem(0, ViewItemType, _ViewItemProperties);
            }

            // The view is saved before the parent is marked modified, so the saved content is what
            // the platform is told about.
            viewItem.Save();

            // This is required to notify the Milestone component that the content of the newItem object was changed (by setting PropertiesModified to true).
            parent.PropertiesModified();

            return viewItem;
        }

        /// <summary>
        /// Raised with the exporter's current progress value while an export runs. Subscriber
        /// exceptions are caught and ignored by the exporter loop.
        /// </summary>
        public static event EventHandler<int> ExportProgressEvent;

        /// <summary>
        /// Raised with readable status text at each export stage. Every invocation is wrapped in
        /// its own try, so a failing subscriber cannot stop the export.
        /// </summary>
        public static event EventHandler<string> ExportStatusEvent;

        /// <summary>
        /// The lock object that makes concurrent SCExportVideo calls run one after another.
        /// </summary>
        private static object SCExportLock = new object();

        /// <summary>
        /// Runs a full export of one camera and blocks the calling thread until it ends. It returns
        /// true when no error string was captured, in which case _LastError is empty, and otherwise
        /// false with the exporter's error text.
        /// </summary>
        public static bool SCExportVideo(Constructs.SCExportJob _currentJob, out string _LastError)
        {
            lock (SCExportLock)
            {
                _LastError = "";
                IExporter exporter;
                // The format is chosen by precedence: AVI when its flag is set, then MKV, and a
                // database export when neither flag is set.
                if (_currentJob.AVIexport)
                {
                    try
                    {
                        ExportStatusEvent?.Invoke(null, "Starting AVI Export");
                    }
                    catch { };

                    // AVI output is always 320 by 240 pixels, written under the job path with the
                    // job's file name.
                    exporter = new VideoOS.Platform.Data.AVIExporter()
                    {
                        Width = 320,
                        Height = 240,
                        Filename = _currentJob.FileName
                    };
                    exporter.AudioList = new List<Item>();//~
                    exporter.Path = _currentJob.Path;

                    // Microphones related to the camera are added as audio sources. When the
                    // related state is Unknown, the export has no audio.
                    if (_currentJob.Item.HasRelated != HasRelated.Unknown)//Let's check for a microphone ~
                    {
                        List<Item> Related = _currentJob.Item.GetRelated();
                        foreach (Item ToBeMic in Related)
                        {
                            if (ToBeMic.FQID.Kind == Kind.Microphone)
                            {
                                exporter.AudioList.Add(ToBeMic);//ok add it ~
                            }
                        }
                    }
                }
                else if (_currentJob.MKVexport)
                {
                    try
                    {
                        ExportStatusEvent?.Invoke(null, "Starting MKV Export");
                    }
                    catch { };

                    exporter = new VideoOS.Platform.Data.MKVExporter()
                    {
                        Filename = _currentJob.FileName
                    };
                    exporter.AudioList = new List<Item>();//~
                    exporter.Path = _currentJob.Path;

                    if (_currentJob.Item.HasRelated != HasRelated.Unknown)//Let's check for a microphone ~
                    {
                        List<Item> Related = _currentJob.Item.GetRelated();
                        foreach (Item ToBeMic in Related)
                        {
                            if (ToBeMic.FQID.Kind == Kind.Microphone)
                            {
                                exporter.AudioList.Add(ToBeMic);//ok add it ~
                            }
                        }
                    }
                }
                else
                {
                    try
                    {
                        ExportStatusEvent?.Invoke(null, "Starting Database Export");
                    }
                    catch { };

                    // The database export has encryption turned off, and its path is the job path
                    // joined with the file name instead of a separate file name.
                    exporter = new VideoOS.Platform.Data.DBExporter()
                    {
                        Encryption = false
                    };
                    exporter.AudioList = new List<Item>();//~
                    exporter.Path = System.IO.Path.Combine(_currentJob.Path, _currentJob.FileName);
                }
                // The exporter is initialized before the camera list is set. The list always holds
                // just the job's single item.
                exporter.Init();
                exporter.CameraList = new List<Item>() { _currentJob.Item };
                // When StartExport returns false, both wait loops are skipped, and the error check
                // below records why.
                if (exporter.StartExport(_currentJob.StartTime, _currentJob.EndTime))
                {
                    try
                    {
                        ExportStatusEvent?.Invoke(null, "Export is running . . .");
                    }
                    catch { };
                    // Waits until progress becomes non-zero or the exporter reports an error, for
                    // example because it fails at once. Cancellation is not checked here.
                    while (exporter.Progress == 0 && exporter.LastError == VideoOS.Platform.Error.NoError)
                    {
                        // The event is never signalled, so WaitOne just sleeps for its timeout on
                        // each pass.
                        var mres1 = new ManualResetEvent(false);

                        // Wait 100 msec
                        mres1.WaitOne(100);
                    };
                    // Reports progress about every 300 ms while the value is strictly between 0
                    // and 100 and no cancel is set. A value of exactly 100 ends the loop and is
                    // never reported.
                    while (exporter.Progress < 100 && exporter.Progress > 0 && CancelExportProcess == false)
                    {
                        try
                        {
                            ExportProgressEvent?.Invoke(null, exporter.Progress);
                        }
                        catch { };

                        var mres2 = new ManualResetEvent(false);

                        // Wait 300 msec
                        mres2.WaitOne(300);
                    };
                }
                // The cancel flag is checked once after the loops. The method never clears it, so
                // it stays set for later exports until a caller resets it.
                if (CancelExportProcess == true)
                {
                    exporter.Cancel();
                    try
                    {
                        ExportStatusEvent?.Invoke(null, "Export has been Cancelled by User");
                    }
                    catch { };
                }
                // On an exporter error, the error text is copied out and the thread pauses for
                // five seconds before cleanup.
                if (exporter.LastError != VideoOS.Platform.Error.NoError)
                {
                    _LastError = exporter.LastErrorString;
                    try
                    {
                        ExportStatusEvent?.Invoke(null, "Export Error was encountered");
                    }
                    catch { };
                    var mres2 = new ManualResetEvent(false);

                    // Wait 5000 msec
                    mres2.WaitOne(5000);
                }
                // EndExport and Close run on every path that gets here, including cancelled and
                // failed exports.
                exporter.EndExport();
                exporter.Close();
                // The result depends only on whether an error string was captured. A cancelled
                // export without an exporter error returns true and reports success.
                if (_LastError == "")
                {
                    try
                    {
                        ExportStatusEvent?.Invoke(null, "Export Success");
                    }
                    catch { };
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        #endregion Plugin API Helpers

        static private Dictionary<string, FQID> CameraBinding = new Dictionary<string, FQID>();
        /// <summary>
        /// Public and shared by all callers. Setting it while SCExportVideo runs ends the progress
        /// loop and makes the method cancel the exporter.
        /// </summary>
        static public bool CancelExportProcess = false;
    }
}
