/*
 * Keeps the license state of one plugin on the Milestone VideoOS platform in static fields, and
 * decides which devices that license covers. Start_LicenseManager records the identifiers and
 * trial data once. Init runs lazily from the public entry points: it reads the activated and
 * reserved licenses, builds a trial license when neither exists, and starts a background thread
 * that listens for license-changed messages. Each refresh passes the license and its decoded
 * custom data through LicenseHelpers.CustomData. Device lists are reconciled against the license's
 * registered items in a way chosen by the license type, and Close ends the thread loops and
 * removes the messenger.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using System.ServiceModel;
using System.Threading;
using System.Xml.Linq;
using System.Reflection;
using System.ComponentModel;
using System.Drawing.Design;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Principal;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using SolvaVex.Core.Constructs;
using SolvaVex.Core.Logger;
using SolvaVex.Core.Utilities;
using SolvaVex.Core.Milestone.PluginComponents;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Admin;
using VideoOS.Platform.License;

namespace SolvaVex.Core.Milestone.PluginComponents
{
    /// <summary>
    /// All members are static, so a process holds a single license state. Start_LicenseManager must
    /// run first, because Init returns without doing anything while _Started is false.
    /// </summary>
    public class SPLicenseManager
    {
        #region Public Variables

        /// <summary>
        /// Platform license manager captured by Init. GetMilestoneLicenseInformation returns
        /// immediately while it is still null.
        /// </summary>
        private static VideoOS.Platform.License.LicenseManager MilestoneLicenseManager = null;
        #endregion
        #region Private Variables
        /// <summary>
        /// Set only as the last step of Init. The entry points call Init whenever this is false, so
        /// an Init that throws before that step is attempted again on the next call.
        /// </summary>
        private static bool _initialized = false;
        /// <summary>
        /// Makes Start_LicenseManager take effect once; later calls are ignored until Close clears
        /// the flag.
        /// </summary>
        public static bool _Started = false;
        private static MIPPluginMessenger LicenseChangedMessenger = null;
        /// <summary>
        /// The license the plugin works with: the reserved copy, the activated license or a built
        /// trial. Its ItemIdentifications are the devices counted as licensed.
        /// </summary>
        private static LicenseInformation CurrentServerLicense;
        /// <summary>
        /// Result of GetLicense. While it is null, LicenseInfo reports the site as Trial.
        /// </summary>
        private static LicenseInformation ActivatedServerLicense;
        private static Guid SPLicensePluginID;
        private static string SystemName = "";
        private static string SPLicenseTypeName;
        private static string SPLicenseSettingName = "SPLicenseData";
        private static Guid SPLicenseSettingID;
        /// <summary>
        /// Decoded custom data, passed by reference to LicenseHelpers.CustomData together with
        /// CurrentServerLicense. Its LicType selects how device lists are handled, and it stays
        /// null until a license has been processed.
        /// </summary>
        private static SPLICCustomData Cusinfo = null;
        /// <summary>
        /// Trial settings given at start. They supply the device count, expiry and custom data when
        /// a trial license has to be built.
        /// </summary>
        private static SPLICCustomData Trial_Cusinfo = null;
        /// <summary>
        /// Set by Close so the wait loops in StartMessaging stop at their next check.
        /// </summary>
        private static bool Closing = false;
        public static SPLicenseType TypeOfLicense { get; set; }
        private static int NumberOfDevices { get; set; }
        private static bool ExpiryDate { get; set; }
        private static int DeviceDays { get; set; } // Specific for MCP DeviceDays type
        #endregion

        #region Private Methods
        /// <summary>
        /// Exposes the decoded custom data. It reads null before Init has processed a license.
        /// </summary>
        public static SPLICCustomData SPCustomData
        {
            get { return Cusinfo; }
        }
        #endregion

        #region External Methods
        /// <summary>
        /// Stores the plugin id, license type name, system name, trial data and setting id used by
        /// every later call. It does not contact the platform; that happens in Init.
        /// </summary>
        public static void Start_LicenseManager(Guid _SPLicensePluginID, string _SPLicenseTypeName, SPLicenseType _TypeOfLicense, SPLICCustomData _CustomInfo, string _SystemName, System.Guid _SPLicenseSettingID)
        {
            try
            {
                if (!_Started)
                {
                    SPLicensePluginID = _SPLicensePluginID;
                    SPLicenseTypeName = _SPLicenseTypeName;
                    SystemName = _SystemName;
                    Trial_Cusinfo = _CustomInfo;
                    TypeOfLicense = _TypeOfLicense;
                    SPLicenseSettingID = _SPLicenseSettingID;
                    
                    _Started = true;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Thread body started by Init. It waits for the master site, subscribes to license-changed
        /// indications and, for a DeviceDays license, periodically rewrites and saves the license
        /// until Close sets Closing.
        /// </summary>
        private static void StartMessaging(object state)
        {
            try
            {
                // Polls in 500 ms steps, so Init can return before the platform site exists.
                // Closing ends the wait early without subscribing.
                while ((EnvironmentManager.Instance.MasterSite == null) && !Closing) // Hack to wait for the MasterSite to be set!
                {
                    ManualResetEvent _mres = new ManualResetEvent(false);
                    _mres.WaitOne(500);
                }
                if (Closing)
                    return;
                // Start a Messenger to send license information
                LicenseChangedMessenger = new MIPPluginMessenger(EnvironmentManager.Instance.CurrentSite, VideoOS.Platform.Messaging.MessageId.System.LicenseChangedIndication, MIPMessagingType.MIP_Messaging_Internal, MIPMessagingDirection.Bi_Directional);
                // Every license-changed message re-runs the full license lookup in
                // GetMilestoneLicenseInformation.
                LicenseChangedMessenger.MessageReceived += new EventHandler<MessageEventArgs>(LicenseChangedMessenger_MessageReceived);

                // Evaluated once, after the subscription. For any other license type, or with no
                // license yet, the thread ends here while the subscription stays active.
                if (CurrentServerLicense != null && Cusinfo != null && Cusinfo.LicType == SPLicenseType.DeviceDays)
                    while (!Closing)
                    {
                        // Counts 60 * 60 * 10000 = 36,000,000 waits of up to one second each
                        // before the next save, and checks Closing after each wait so Close can
                        // end it within about a second.
                        for (int i = 0; (i < 60 * 60 * 10000); i++)
                        {
                            ManualResetEvent _mres = new ManualResetEvent(false);
                            _mres.WaitOne(1000);
                            if (Closing)
                                break;
                        }
                        if (!Closing)
                        {
                            // Re-encodes the custom data into the license and saves it as the
                            // reserved license.
                            LicenseHelpers.CustomData(ref CurrentServerLicense, ref Cusinfo);
                            MilestoneLicenseManager.ReservedLicenseManager.SaveLicenseInformation(CurrentServerLicense);
                        }
                    }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Captures the platform license manager, loads the licenses and starts the messaging
        /// thread. Both the lookup and the thread start run again if an earlier Init threw before
        /// finishing.
        /// </summary>
        internal static void Init()
        {
            if (!_Started)
                return;

            MilestoneLicenseManager = VideoOS.Platform.EnvironmentManager.Instance.LicenseManager;

            GetMilestoneLicenseInformation();

            // A background thread does not keep the process alive at shutdown.
            Thread _contThread = new Thread(new ParameterizedThreadStart(StartMessaging));
            _contThread.IsBackground = true;
            _contThread.Start();
            _initialized = true;
        }
        /// <summary>
        /// Resolves CurrentServerLicense from three sources in order: the reserved license, then
        /// the activated license, then a trial built from Trial_Cusinfo. In the service environment
        /// it then saves the result back as the reserved license.
        /// </summary>
        private static void GetMilestoneLicenseInformation()
        {
            if (MilestoneLicenseManager == null)
                return;

            ActivatedServerLicense = MilestoneLicenseManager.GetLicense(SPLicensePluginID, SPLicenseTypeName);
            CurrentServerLicense = MilestoneLicenseManager.ReservedLicenseManager.GetLicenseInformation(SPLicensePluginID, SPLicenseTypeName);

            // No reserved license yet, so the activated license is used if present, otherwise a
            // trial is built.
            if (CurrentServerLicense == null) // Setup the trial license included here
            {
                if (ActivatedServerLicense != null)
                {
                    CurrentServerLicense = ActivatedServerLicense;
                    LicenseHelpers.CustomData(ref CurrentServerLicense, ref Cusinfo);
                    if (VideoOS.Platform.EnvironmentManager.Instance.EnvironmentType == EnvironmentType.Service)
                        MilestoneLicenseManager.ReservedLicenseManager.SaveLicenseInformation(CurrentServerLicense);
                }
                else
                {
                    // Needs Trial_Cusinfo from Start_LicenseManager; the trial's counter, expiry
                    // and encoded custom data all come from it.
                    var CustomData = LicenseHelpers.GetStringFromCustomData(Trial_Cusinfo, Trial_Cusinfo.CustInfo);
                    CurrentServerLicense = new LicenseInformation
                    {
                        //--- REQUIRED FIELDS ---
                        PluginId = SPLicensePluginID,
                        Counter = Trial_Cusinfo.NODevs, // Trial devices
                        CounterMethod = LicenseInformation.CounterMethodEnum.NumberOfCameras, // How does the license work out how many the counter number represents - this doesnt have to be cameras
                        CustomData = CustomData,
                        LicenseType = SPLicenseTypeName, // This will never be the same for different implementations of this license manager
                        Name = SystemName,
                        //--- OPTIONAL FIELDS ---
                        Expire = Trial_Cusinfo.Expiry, // The expiry date set for the trial
                        TrialMode = true, // Is it actually a trial
                    };
                    // Need to initialize this
                    CurrentServerLicense.ItemIdentifications = new Collection<LicenseItem>();
                    // Decodes the new trial into Cusinfo, so the device-list methods see the trial
                    // type and limits.
                    LicenseHelpers.CustomData(ref CurrentServerLicense, ref Cusinfo);
                }
                // Only the service environment writes the reserved license; other environments
                // keep it in memory.
                if (VideoOS.Platform.EnvironmentManager.Instance.EnvironmentType == EnvironmentType.Service)
                    MilestoneLicenseManager.ReservedLicenseManager.SaveLicenseInformation(CurrentServerLicense);
            }
            else // We might have an updated active license, check it
            {
                // The setting holds the last activated license seen. It is used to detect a newly
                // activated or changed license.
                if (ActivatedServerLicense != null)
                {
                    MSLicenseInformation CurrentLicInfo = null;
                    try
                    {
                        // A missing or unreadable setting leaves CurrentLicInfo null, which is
                        // treated as the first sighting below.
                        CurrentLicInfo = Utils.Deserialize<MSLicenseInformation>(Setting.GetMilestoneSetting(SPLicenseSettingID));
                    }
                    catch (Exception ex)
                    {

                    }
                    MSLicenseInformation NewLicInfo = null;
                    // Snapshot of the activated license, serialized into the setting for the next
                    // comparison.
                    NewLicInfo = new MSLicenseInformation
                    {
                        //--- REQUIRED FIELDS ---
                        Counter = ActivatedServerLicense.Counter,
                        CounterMethod = ActivatedServerLicense.CounterMethod,
                        CustomData = ActivatedServerLicense.CustomData,
                        Expire = ActivatedServerLicense.Expire,
                        ItemIdentifications = ActivatedServerLicense.ItemIdentifications,
                        LicenseType = ActivatedServerLicense.LicenseType,
                        Name = ActivatedServerLicense.Name,
                        PluginId = ActivatedServerLicense.PluginId,
                        TrialMode = ActivatedServerLicense.TrialMode,
                    };

                    // First sighting: the snapshot is stored and the activated license replaces
                    // the reserved one.
                    if (CurrentLicInfo == null)
                    {
                        Setting.SaveMilestoneSetting(SPLicenseSettingID, SPLicenseSettingName, Utils.Serialize<MSLicenseInformation>(NewLicInfo));
                        CurrentServerLicense = ActivatedServerLicense;
                    }
                    else
                    {
                        // Only these four fields are compared. For example, an activated license
                        // that differs only in Expire or TrialMode keeps the current reserved
                        // license and its registered devices.
                        if (CurrentLicInfo.Counter != ActivatedServerLicense.Counter ||
                        CurrentLicInfo.CustomData != ActivatedServerLicense.CustomData ||
                        CurrentLicInfo.LicenseType != ActivatedServerLicense.LicenseType ||
                        CurrentLicInfo.Name != ActivatedServerLicense.Name)
                        {
                            Setting.SaveMilestoneSetting(SPLicenseSettingID, SPLicenseSettingName, Utils.Serialize<MSLicenseInformation>(NewLicInfo));
                            CurrentServerLicense = ActivatedServerLicense;
                        }
                    }
                }
                // Runs for every path in this branch, so Cusinfo is refreshed even when the
                // reserved license is kept.
                LicenseHelpers.CustomData(ref CurrentServerLicense, ref Cusinfo);
                if (VideoOS.Platform.EnvironmentManager.Instance.EnvironmentType == EnvironmentType.Service)
                    MilestoneLicenseManager.ReservedLicenseManager.SaveLicenseInformation(CurrentServerLicense);
            }
        }

        /// <summary>
        /// Raised from the platform's messaging; it re-reads all license sources rather than
        /// reading the message content.
        /// </summary>
        private static void LicenseChangedMessenger_MessageReceived(object sender, MessageEventArgs e)
        {
            GetMilestoneLicenseInformation();
        }

        /// <summary>
        /// Stops StartMessaging's loops and unsubscribes. _initialized is not cleared, so the entry
        /// points do not call Init again after Close.
        /// </summary>
        public static void Close()
        {
            try
            {
                Closing = true;
                if (LicenseChangedMessenger != null)
                {
                    // A new delegate for the same static method compares equal, so this removes
                    // the handler added in StartMessaging.
                    LicenseChangedMessenger.MessageReceived -= new EventHandler<MessageEventArgs>(LicenseChangedMessenger_MessageReceived);
                    MIPMessengerManager.Remove_MIPMessenger(LicenseChangedMessenger);
                    LicenseChangedMessenger = null;
                }
            }
            catch (Exception ex)
            {

            }
            // Runs even if removing the messenger throws, so Start_LicenseManager accepts new
            // arguments afterwards.
            _Started = false;
        }

        #endregion

        #region IML Manager Methods

        /// <summary>
        /// Ensures Init has run and returns a collection with exactly one entry,
        /// CurrentServerLicense, which may be null if no license could be resolved.
        /// </summary>
        public static Collection<LicenseInformation> GetLicenseInformation()
        {
            try
            {
                if (!_initialized)
                {
                    Init();
                    Log.LogEvent(LogPriority.Intermediate, "License Data:", CurrentServerLicense, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
            Collection<LicenseInformation> _ret = new Collection<LicenseInformation>
            {
                        CurrentServerLicense,            
            };
            return _ret;
        }
        /// <summary>
        /// Builds a one-line status text of the form "Site License information: {Trial|Licensed} -
        /// {expiry text}".
        /// </summary>
        public static string LicenseInfo()
        {
            if (!_initialized)
            {
                Init();
            }
            String LicType = (ActivatedServerLicense == null) ? "Trial" : "Licensed";
            String Expiry = "No Expiration date";

            if (CurrentServerLicense == null)
            {
                Expiry = "No License found";
            }
            else
            {
                // A year of 9999 is treated as no expiry. For example, 9999-12-31 keeps "No
                // Expiration date", while a past date gives "Expired " plus the short date.
                if (CurrentServerLicense.Expire.Year != 9999)
                {
                    if (CurrentServerLicense.Expire < DateTime.UtcNow)
                    {
                        Expiry = "Expired " + CurrentServerLicense.Expire.ToShortDateString();
                    }
                    else
                    {
                        Expiry = "Expires " + CurrentServerLicense.Expire.ToShortDateString();
                    }
                }
            }

            string resp = string.Format("Site License information: {0} - {1}", LicType, Expiry);
            return resp;
        }

        /// <summary>
        /// Handler for a new-license message. It reads the activated license again and makes it
        /// both the activated and the current license, then saves a reserved copy. It always
        /// returns null.
        /// </summary>
        public static Object NewLicense(VideoOS.Platform.Messaging.Message message, FQID s, FQID r)
        {
            var CurrentServerLicense = MilestoneLicenseManager.GetLicense(SPLicensePluginID, SPLicenseTypeName);
            if (CurrentServerLicense != null)
            {
                // Caps the counter at one, so an activated license with Counter 5 is stored with
                // Counter 1.
                if (CurrentServerLicense.Counter > 1)
                    CurrentServerLicense.Counter = 1;
                // Separate clones keep ActivatedServerLicense unaffected by later item
                // registration on CurrentServerLicense.
                ActivatedServerLicense = CurrentServerLicense.Clone();
                SPLicenseManager.CurrentServerLicense = CurrentServerLicense.Clone();
                LicenseHelpers.CustomData(ref SPLicenseManager.CurrentServerLicense, ref Cusinfo);
                MilestoneLicenseManager.ReservedLicenseManager.SaveLicenseInformation(SPLicenseManager.CurrentServerLicense);
            }
            return null;
        }
        private static void UpdateDeviceListFromSettings()
        {
        }
        /// <summary>
        /// Wrapper that logs both the submitted device list and the returned licensed list at Full
        /// priority. Logging errors are swallowed after the result has been computed.
        /// </summary>
        public static List<LicenseItem> GetAndMaintainLicensedItems(List<LicenseItem> _DeviceList)
        {
            var LicItems = _GetAndMaintainLicensedItems(_DeviceList);
            try
            {
                Log.LogEvent(LogPriority.Full, "Registered Device List Requested, Device List Submitted:", _DeviceList, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                Log.LogEvent(LogPriority.Full, "Registered Device List Returned:", LicItems, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
            return LicItems;
        }

        /// <summary>
        /// Chooses the device-list handling from Cusinfo.LicType. It returns an empty list when no
        /// license exists.
        /// </summary>
        private static List<LicenseItem> _GetAndMaintainLicensedItems(List<LicenseItem> _DeviceList)
        {
            if (!_initialized)
            {
                Init();
            }
            List<LicenseItem> ret = new List<LicenseItem>();

            if (CurrentServerLicense == null)
            {
                return ret;
            }

            // A site license passes the caller's list through unchanged while the license has not
            // expired, and returns nothing once it has.
            if (Cusinfo.LicType == SPLicenseType.SiteLicense)
            {
                if (CurrentServerLicense.Expire >= DateTime.UtcNow)
                {
                    return _DeviceList;
                }
                else
                {
                    return ret;
                }
            }
            else if (Cusinfo.LicType == SPLicenseType.DeviceCountWithExpiry)
            {
                // Both the license expiry and the custom-data expiry must be in the future; if
                // either has passed, no devices are returned.
                if (CurrentServerLicense.Expire >= DateTime.UtcNow && Cusinfo.Expiry >= DateTime.UtcNow)
                {
                    return GetAndMaintainLicensedItems_DeviceCountWithExpiry(_DeviceList);
                }
                else
                {
                    return ret;
                }
            }
            // Every other license type, including DeviceDays, uses per-item trial ends.
            return GetAndMaintainLicensedItems_(_DeviceList);
        }
        /// <summary>
        /// Registers every new device and unregisters every vanished one without a count limit,
        /// then stores the resulting count in Cusinfo.NODevs. It returns only items whose
        /// ItemTrialEnd has not passed.
        /// </summary>
        private static List<LicenseItem> GetAndMaintainLicensedItems_(List<LicenseItem> _DeviceList)
        {
                List<LicenseItem> AddList = new List<LicenseItem>();
                List<LicenseItem> RemoveList = new List<LicenseItem>();
                bool Updated = false;
                if (BallanceDeviceLists(_DeviceList, out AddList, out RemoveList, out Updated))
                {
                    foreach (var DeviceLicItem in RemoveList)
                    {
                        CurrentServerLicense.UnRegisterConfiguredLicenseItem(DeviceLicItem);
                        Updated = true;
                    }

                    foreach (LicenseItem lItem in AddList)
                    {
                        CurrentServerLicense.RegisterConfiguredLicenseItem(lItem);
                        Updated = true;
                    }

                    // The device count in the custom data follows the registrations, so it grows
                    // as devices are added.
                    Cusinfo.NODevs = CurrentServerLicense.ItemIdentifications.Count();

                    LicenseHelpers.CustomData(ref CurrentServerLicense, ref Cusinfo);
                    MilestoneLicenseManager.ReservedLicenseManager.SaveLicenseInformation(CurrentServerLicense);
                }
            // Return the Licensed Items in the list which have not expired - this will allow a controlled expiry and removal from VMS by SP
            return (CurrentServerLicense.Clone()).ItemIdentifications.ToList().FindAll(X => X.ItemTrialEnd >= DateTime.UtcNow);
        }

        /// <summary>
        /// Registers new devices only up to the limit in Cusinfo.NODevs. Removals happen first, so
        /// freed slots can be reused in the same call.
        /// </summary>
        private static List<LicenseItem> GetAndMaintainLicensedItems_DeviceCountWithExpiry(List<LicenseItem> _DeviceList)
        {
            List<LicenseItem> AddList = new List<LicenseItem>();
            List<LicenseItem> RemoveList = new List<LicenseItem>();
            bool Updated = false;
            if (BallanceDeviceLists(_DeviceList, out AddList, out RemoveList, out Updated))
            {
                foreach (var DeviceLicItem in RemoveList)
                {
                    CurrentServerLicense.UnRegisterConfiguredLicenseItem(DeviceLicItem);
                    Updated = true;
                }
                // Free slots after removal. For example, NODevs 10 with 8 registered and 5 new
                // devices registers only the first 2 of the 5. If the count is already at or over
                // the limit, none are added.
                var ExtraDevices = Cusinfo.NODevs - CurrentServerLicense.ItemIdentifications.Count();
                var Counter = 0;
                foreach (LicenseItem lItem in AddList)
                {
                    Counter++;
                    if (Counter > ExtraDevices)
                        break;
                    CurrentServerLicense.RegisterConfiguredLicenseItem(lItem);
                    Updated = true;
                }

                MilestoneLicenseManager.ReservedLicenseManager.SaveLicenseInformation(CurrentServerLicense);
            }
            // Return the Licensed Items Regardless
            return (CurrentServerLicense.Clone()).ItemIdentifications.ToList();
        }

        /// <summary>
        /// Compares registered items with the current device list by Id, in both directions.
        /// Registered items missing from the device list go to RemoveList, and devices not yet
        /// registered go to AddList. It returns false only when there is no license, and true
        /// otherwise.
        /// </summary>
        private static bool BallanceDeviceLists(List<LicenseItem> _DeviceList, out List<LicenseItem> AddList, out List<LicenseItem> RemoveList, out bool Updated)
        {
            AddList = new List<LicenseItem>();
            RemoveList = new List<LicenseItem>();
            Updated = false;
            if (CurrentServerLicense == null)
                return false;

            bool Found = false;
            {
                // Need to search up
                foreach (var LicItem in CurrentServerLicense.ItemIdentifications)
                {
                    Found = false;

                    foreach (LicenseItem DevItem in _DeviceList)
                    {
                        if (LicItem.Id == DevItem.Id)
                        {
                            // Renames the registered item in place when the device name changed,
                            // so a renamed device is not treated as removed and added again.
                            if (LicItem.Name != DevItem.Name)
                            {
                                LicItem.Name = DevItem.Name;
                                Updated = true;
                            }
                            Found = true;
                            break;
                        }
                    }
                    // Each registered item without a matching Id in the device list is scheduled
                    // for unregistering.
                    if (!Found)
                        RemoveList.Add(LicItem);
                }
            }
            {
                // Need to search down
                foreach (var DevItem in _DeviceList)
                {
                    Found = false;
                    foreach (var LicItem in CurrentServerLicense.ItemIdentifications)
                    {
                        if (LicItem.Id == DevItem.Id)
                        {
                            if (LicItem.Name != DevItem.Name)
                            {
                                LicItem.Name = DevItem.Name;
                                Updated = true;
                            }
                            Found = true;
                            break;
                        }
                    }
                    // Each device without a registered item of the same Id is scheduled for
                    // registering; duplicates in the device list would be scheduled more than
                    // once.
                    if (!Found)
                        AddList.Add(DevItem);
                }
            }
            return true;
        }
        #endregion


    }
}
