/*
 * Two classes support a licensing plugin for the video platform's admin client. LicenseManager
 * keeps static state that resolves one site license for a plugin id and license type, preferring
 * the platform's activated license over the reserved license information and falling back to a
 * synthesized trial. Start_LicenseManager must run first to set that id, type and the trial
 * defaults, and to subscribe to license-changed messages; Init then runs lazily from
 * GetLicenseInformation or LicenseInfo. Writes to the reserved license store happen only when the
 * process runs as the Service environment, except in NewLicense. SPLicensingItemManager stores its
 * items in the platform configuration under SPLicensingDefinition.SPLicensingPluginId and filters
 * lookups by its kind Guid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Admin;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.License;
using SolvaVex.Core.Constructs;
using VideoOS.Platform.Background;

namespace SolvaVex.Core.Milestone.Licensing.Admin
{
    /// <summary>
    /// SolvaVex Licensing Manager that manages the following:
    /// 
    /// Loading the LicenseInformation from the sites Milestone License catalog
    /// </summary>
    internal class LicenseManager
    {
        /// <summary>
        /// Set true only at the end of Init; both getters call Init while it is false, and the
        /// license-changed handler never sets it.
        /// </summary>
        private static bool _initialized = false;
        /// <summary>
        /// Created in Start_LicenseManager and detached and removed in Close.
        /// </summary>
        private static MIPPluginMessenger LicenseChangedMessenger = null;

        /// <summary>
        /// The license the getters report: reserved information, else the activated license, else a
        /// synthesized trial.
        /// </summary>
        private static LicenseInformation CurrentServerLicense;
        /// <summary>
        /// Null when the platform has no activated license; LicenseInfo reports "Trial" on null,
        /// whatever TrialMode says.
        /// </summary>
        private static LicenseInformation ActivatedServerLicense;
        private static Guid SPLicensePluginID;
        private static string SPLicenseTypeName;
        /// <summary>
        /// These defaults hold only until Start_LicenseManager overwrites them; TrialDays and
        /// TrialCounter shape the trial Init builds.
        /// </summary>
        private static int TrialDays = 30;
        private static string TrialName = "SolvaVex Trial";
        private static int TrialCounter = 1;

        /// <summary>
        /// Must be called before Init or either getter, since those read the plugin id and type
        /// stored here. Errors are logged and not rethrown, so fields assigned before a failure
        /// stay assigned while the messenger may be missing.
        /// </summary>
        public static void Start_LicenseManager(Guid _SPLicensePluginID, string _SPLicenseTypeName, int _TrialDays, string _TrialName, int _TrialCounter = 1)
        {
            try
            {
                SPLicensePluginID = _SPLicensePluginID;
                SPLicenseTypeName = _SPLicenseTypeName;
                TrialDays = _TrialDays;
                TrialName = _TrialName;
                TrialCounter = _TrialCounter;

                // Listens on internal messaging of the current site for LicenseChangedIndication,
                // so later license changes reach the handler below.
                LicenseChangedMessenger = new MIPPluginMessenger(EnvironmentManager.Instance.CurrentSite, MessageId.System.LicenseChangedIndication, MIPMessagingType.MIP_Messaging_Internal, MIPMessagingDirection.Bi_Directional);
                LicenseChangedMessenger.MessageReceived += LicenseChangedMessenger_MessageReceived;
            }
            catch (Exception e)
            {
                SolvaVex.Core.Logger.Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
        }

        /// <summary>
        /// Resolution order: reserved info wins unless an activated license exists and differs, in
        /// which case the activated one replaces it. With neither present a trial is built; with
        /// TrialDays 30 it expires 30 days after the current UTC time and carries TrialCounter and
        /// an empty item collection.
        /// </summary>
        internal static void Init()
        {
            ActivatedServerLicense = EnvironmentManager.Instance.LicenseManager.GetLicense(SPLicensePluginID, SPLicenseTypeName);
            CurrentServerLicense = EnvironmentManager.Instance.LicenseManager.ReservedLicenseManager.GetLicenseInformation(SPLicensePluginID, SPLicenseTypeName);

            if (CurrentServerLicense == null)
            {
                if (ActivatedServerLicense != null)
                {
                    CurrentServerLicense = ActivatedServerLicense;
                }
                else
                {
                    CurrentServerLicense = new LicenseInformation()
                    {
                        PluginId = SPLicensePluginID,
                        Counter = TrialCounter,
                        CustomData = "",
                        LicenseType = SPLicenseTypeName,
                        Name = TrialName,
                        Expire = DateTime.UtcNow + TimeSpan.FromDays(TrialDays),
                        TrialMode = true,
                        ItemIdentifications = new Collection<LicenseItem>()
                    };
                }
                // Only the Service environment persists the result; elsewhere it stays in memory,
                // so with no reserved info each Init there builds a trial with a fresh expiry.
                if (EnvironmentManager.Instance.EnvironmentType == EnvironmentType.Service)
                {
                    EnvironmentManager.Instance.LicenseManager.ReservedLicenseManager.SaveLicenseInformation(CurrentServerLicense);
                }
            }
            else
            {
                // An activated license takes precedence over differing reserved info, and the
                // reserved store is brought in line with it.
                if (ActivatedServerLicense != null && CurrentServerLicense != ActivatedServerLicense)
                {
                    CurrentServerLicense = ActivatedServerLicense;
                    if (EnvironmentManager.Instance.EnvironmentType == EnvironmentType.Service)
                    {
                        EnvironmentManager.Instance.LicenseManager.ReservedLicenseManager.SaveLicenseInformation(CurrentServerLicense);
                    }
                }
            }

            // Reached only if nothing above threw, so a failed Init leaves the flag false and the
            // next getter retries.
            _initialized = true;
        }

        /// <summary>
        /// Repeats Init's resolution on every license-changed message but never builds a trial: if
        /// neither license is found CurrentServerLicense stays null, and LicenseInfo then reports
        /// "No License found".
        /// </summary>
        private static void LicenseChangedMessenger_MessageReceived(object sender, MessageEventArgs e)
        {
            ActivatedServerLicense = EnvironmentManager.Instance.LicenseManager.GetLicense(SPLicensePluginID, SPLicenseTypeName);
            CurrentServerLicense = EnvironmentManager.Instance.LicenseManager.ReservedLicenseManager.GetLicenseInformation(SPLicensePluginID, SPLicenseTypeName);

            if (CurrentServerLicense == null)
            {
                if (ActivatedServerLicense != null)
                {
                    CurrentServerLicense = ActivatedServerLicense;
                }
                // The null check is needed here because, unlike Init, no trial fallback guarantees
                // a value.
                if (CurrentServerLicense != null && EnvironmentManager.Instance.EnvironmentType == EnvironmentType.Service)
                {
                    EnvironmentManager.Instance.LicenseManager.ReservedLicenseManager.SaveLicenseInformation(CurrentServerLicense);
                }
            }
            else
            {
                if (ActivatedServerLicense != null && CurrentServerLicense != ActivatedServerLicense)
                {
                    CurrentServerLicense = ActivatedServerLicense;
                    if (EnvironmentManager.Instance.EnvironmentType == EnvironmentType.Service)
                    {
                        EnvironmentManager.Instance.LicenseManager.ReservedLicenseManager.SaveLicenseInformation(CurrentServerLicense);
                    }
                }
            }
        }

        /// <summary>
        /// Exceptions are swallowed so shutdown continues; after this, license changes no longer
        /// update the cached fields.
        /// </summary>
        internal static void Close()
        {
            try
            {
                if (LicenseChangedMessenger != null)
                {
                    LicenseChangedMessenger.MessageReceived -= LicenseChangedMessenger_MessageReceived;
                    MIPMessengerManager.Remove_MIPMessenger(LicenseChangedMessenger);
                    LicenseChangedMessenger = null;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Always one element; it can be null after a license-changed message found neither license
        /// once Init had already run.
        /// </summary>
        internal static Collection<LicenseInformation> GetLicenseInformation()
        {
            if (!_initialized)
            {
                Init();
            }
            return new Collection<LicenseInformation>() { CurrentServerLicense };
        }

        /// <summary>
        /// Produces, for example, "Site License information: Trial - Expires &lt;short date&gt;".
        /// Expiry is compared against UTC now, and the date is formatted with the current culture.
        /// </summary>
        internal static string LicenseInfo()
        {
            if (!_initialized)
            {
                Init();
            }

            string statusString = (ActivatedServerLicense == null ? "Trial" : "Licensed");
            string expiringInfo = "No Expiration date";

            if (CurrentServerLicense == null)
            {
                expiringInfo = "No License found";
            }
            else if (CurrentServerLicense.Expire.Year != 9999)
            {
                if (CurrentServerLicense.Expire < DateTime.UtcNow)
                {
                    expiringInfo = "Expired " + CurrentServerLicense.Expire.ToShortDateString();
                }
                else
                {
                    expiringInfo = "Expires " + CurrentServerLicense.Expire.ToShortDateString();
                }
            }

            return string.Format("Site License information: {0} - {1}", statusString, expiringInfo);
        }

        /// <summary>
        /// Fetches the activated license, caps its Counter at 1 (a counter of 5 becomes 1) on the
        /// fetched object, then stores separate clones in both fields. It saves to the reserved
        /// store without the Service check used elsewhere; the signature fits a message handler and
        /// the result is always null.
        /// </summary>
        private static object NewLicense(VideoOS.Platform.Messaging.Message message, FQID s, FQID r)
        {
            LicenseInformation newLicense = EnvironmentManager.Instance.LicenseManager.GetLicense(SPLicensePluginID, SPLicenseTypeName);
            if (newLicense != null)
            {
                if (newLicense.Counter > 1)
                {
                    newLicense.Counter = 1;
                }
                ActivatedServerLicense = newLicense.Clone();
                CurrentServerLicense = newLicense.Clone();

                EnvironmentManager.Instance.LicenseManager.ReservedLicenseManager.SaveLicenseInformation(CurrentServerLicense);
            }
            return null;
        }
    }

    /// <summary>
    /// SolvaVex Licensing Item Manager that manages the following:
    /// 
    /// Inserts the Licensing item under the site item.
    /// </summary>
    public class SPLicensingItemManager : ItemManager
    {
        /// <summary>
        /// Set by GenerateDetailUserControl and cleared by ReleaseUserControl; the name, fill and
        /// save methods skip the control while it is null.
        /// </summary>
        private SPLicensingUserControl _userControl;
        /// <summary>
        /// Kind Guid that filters every configuration lookup in GetItems and GetItem.
        /// </summary>
        private Guid _kind;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="kind"></param>
        public SPLicensingItemManager(Guid kind)
            : base()
        {
            _kind = kind;
        }

        /// <summary>
        /// Init method
        /// </summary>
        public override void Init()
        {
            // Called once - can be used to load/initialize the Item Manager and associated Item's
        }

        /// <summary>
        /// Close
        /// </summary>
        public override void Close()
        {
            // Called once - can be used to closedown the Item Manager and associated Item's
        }

        /// <summary>
        /// Generate a new Detail UserControl
        /// </summary>
        /// <returns></returns>
        public override UserControl GenerateDetailUserControl()
        {
            _userControl = new SPLicensingUserControl();
            // Paired with the unsubscribe in ReleaseUserControl; generating a new control without
            // releasing the old one leaves the old subscription in place.
            _userControl.ConfigurationChangedByUser += ConfigurationChangedByUserHandler;

            return _userControl;
        }

        /// <summary>
        /// Release the detail UserControl
        /// </summary>
        public override void ReleaseUserControl()
        {
            if (_userControl != null)
            {
                _userControl.ConfigurationChangedByUser -= ConfigurationChangedByUserHandler;
                _userControl = null;
            }
        }

        /// <summary>
        /// Clear the detail UserControl
        /// </summary>
        public override void ClearUserControl()
        {
            // Clearing CurrentItem makes ValidateAndSaveUserControl save nothing until
            // FillUserControl sets an item again.
            CurrentItem = null;
            if (_userControl != null)
            {
                _userControl.ClearContent();
            }
        }

        /// <summary>
        /// Fill the detail UserControl
        /// </summary>
        /// <param name="item"></param>
        public override void FillUserControl(Item item)
        {
            CurrentItem = item;
            if (_userControl != null)
            {
                _userControl.FillContent(item);
            }
        }

        /// <summary>
        /// Generate a new Add UserControl
        /// </summary>
        /// <param name="parentItem"></param>
        /// <returns></returns>
        public override UserControl GenerateAddUserControl(Item parentItem, FQID suggestedFQID)
        {
            return new SPLicensingAddUserControl();
        }

        /// <summary>
        /// Validate the Add user control
        /// </summary>
        /// <param name="addUserControl"></param>
        /// <returns></returns>
        public override bool ValidateAddUserControl(UserControl addUserControl)
        {
            // No check is made, so whatever the add control's ItemName holds is passed on to
            // CreateItem.
            return true;
        }

        /// <summary>
        /// Get the Name of the Item
        /// </summary>
        /// <returns></returns>
        public override string GetItemName()
        {
            // The name lives in the detail control; with no control the empty string is returned
            // and SetItemName does nothing.
            if (_userControl != null)
                return _userControl.DisplayName;
            return "";
        }

        /// <summary>
        /// Set the name of the Item
        /// </summary>
        /// <param name="name"></param>
        public override void SetItemName(string name)
        {
            if (_userControl != null)
                _userControl.DisplayName = name;
        }

        /// <summary>
        /// Validate and save the detail user control
        /// </summary>
        /// <returns></returns>
        public override bool ValidateAndSaveUserControl()
        {
            // The control first copies its edits into the item, then the item is saved; with no
            // current item nothing is saved, yet true is still returned.
            if (CurrentItem != null)
            {
                if (_userControl != null)
                    _userControl.UpdateItem(CurrentItem);
                Configuration.Instance.SaveItemConfiguration(SPLicensingDefinition.SPLicensingPluginId, CurrentItem);
            }
            return true;
        }

        /// <summary>
        /// Create a new Item (forced scenario)
        /// </summary>
        /// <param name="parentItem"></param>
        /// <param name="suggestedFQID"></param>
        /// <returns></returns>
        public override Item CreateItem(Item parentItem, FQID suggestedFQID)
        {
            // Forced creation uses the placeholder name "Enter a name" and saves at once, before
            // the user edits anything.
            CurrentItem = new Item(suggestedFQID, "Enter a name");

            if (_userControl != null)
                _userControl.FillContent(CurrentItem);

            Configuration.Instance.SaveItemConfiguration(SPLicensingDefinition.SPLicensingPluginId, CurrentItem);
            return CurrentItem;
        }

        /// <summary>
        /// Create a new Item (normal scenario)
        /// </summary>
        /// <param name="parentItem"></param>
        /// <param name="suggestedFQID"></param>
        /// <returns></returns>
        public override Item CreateItem(Item parentItem, FQID suggestedFQID, UserControl addUserControl)
        {
            // The cast expects the SPLicensingAddUserControl made by GenerateAddUserControl; any
            // other control type throws InvalidCastException.
            CurrentItem = new Item(suggestedFQID, ((SPLicensingAddUserControl)addUserControl).ItemName);

            Configuration.Instance.SaveItemConfiguration(SPLicensingDefinition.SPLicensingPluginId, CurrentItem);
            return CurrentItem;
        }

        /// <summary>
        /// Delete an Item
        /// </summary>
        /// <param name="item"></param>
        public override void DeleteItem(Item item)
        {
            // A null item is ignored rather than passed to the configuration store.
            if (item != null)
            {
                Configuration.Instance.DeleteItemConfiguration(SPLicensingDefinition.SPLicensingPluginId, item);
            }
        }

        /// <summary>
        /// Get all Items
        /// </summary>
        /// <returns></returns>
        public override List<Item> GetItems()
        {
            // Passes null as the parent, while the overload below restricts the lookup to a given
            // parent item.
            return Configuration.Instance.GetItemConfigurations(SPLicensingDefinition.SPLicensingPluginId, null, _kind);
        }

        /// <summary>
        /// Get all Items under a specified Item
        /// </summary>
        /// <param name="parentItem"></param>
        /// <returns></returns>
        public override List<Item> GetItems(Item parentItem)
        {
            return Configuration.Instance.GetItemConfigurations(SPLicensingDefinition.SPLicensingPluginId, parentItem, _kind);
        }

        /// <summary>
        /// Get a specific Item
        /// </summary>
        /// <param name="fqid"></param>
        /// <returns></returns>
        public override Item GetItem(FQID fqid)
        {
            // Only the ObjectId of the FQID is used for the lookup, together with the plugin id
            // and kind.
            Item item = Configuration.Instance.GetItemConfiguration(SPLicensingDefinition.SPLicensingPluginId, _kind, fqid.ObjectId);
            return item;
        }

        /// <summary>
        /// Get Event groups - e.g. for rule processing
        /// </summary>
        /// <returns></returns>
        public override Collection<EventGroup> GetKnownEventGroups(CultureInfo culture)
        {
            // No event groups or types are offered for rule processing, so both methods return
            // empty collections.
            Collection<EventGroup> collection = new Collection<EventGroup>();
            return collection;
        }

        /// <summary>
        /// Get Event types - e.g. for rule processing
        /// </summary>
        /// <returns></returns>
        public override Collection<EventType> GetKnownEventTypes(CultureInfo culture)
        {
            Collection<EventType> collection = new Collection<EventType>();
            return collection;
        }

        /// <summary>
        /// Get the current operational state
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public override OperationalState GetOperationalState(Item item)
        {
            // Ok is returned for every item; no real state is checked.
            return OperationalState.Ok;
        }

        /// <summary>
        /// Check whether this Item Manager is as context menu handler for a specific command
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public override bool IsContextMenuValid(string command)
        {
            // Every command is accepted as a valid context menu handler.
            return true;
        }
    }
}
