using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Admin;
using VideoOS.Platform.UserControls;
using VideoOS.Platform.License;
using VideoOS.Platform.Background;
using VideoOS.Platform.Client;
using SolvaVex.Core.Milestone.Licensing;
using SolvaVex.Core.Milestone.Licensing.Admin;
using SolvaVex.Core.Milestone.Licensing.Background;
using System.Drawing;

namespace SolvaVex.Core.Milestone.Licensing
{
    /// <summary>
    /// Plugin definition for the licensing plugin.
    /// </summary>
    public class SPLicensingDefinition : PluginDefinition
    {
        #region Private fields

        //Identify unique plugin for license purpose
        internal static string SPLicensingLicenseName = "SP_Core_Test_License";
        //Image used for plugin
        private static Image _treeNodeImage = Core.Milestone.Licensing.Properties.Resources.SolvaVex_Dark;
        /// <summary>
        /// Uses the same resource as the tree node image. Each property getter call creates a new
        /// bitmap, so these are two separate instances.
        /// </summary>
        private static Image _topTreeNodeImage = Core.Milestone.Licensing.Properties.Resources.SolvaVex_Dark;

        #endregion

        #region Plugin properties

        /// <summary>
        /// Specify Id of plugin
        /// </summary>
        internal static Guid SPLicensingPluginId = new Guid("94bc17aa-9d0f-4f5b-8d8d-45ff2d237443");

        /// <summary>
        /// Specify Id of kind that are used
        /// </summary>
        internal static Guid SPLicensingKind = new Guid("648fddbc-e9fa-4028-a052-a16e57a0f90d");

        /// <summary>
        /// Specify Id of plugin
        /// </summary>
        internal static Guid SPLicensingBackgroundPlugin = new Guid("a043eaba-13da-4fbc-ace3-656017cf23e7");

        #endregion

        #region Private internal properties

        /// <summary>
        /// Plugin symbol used for visualization in Management Client and Client in different size
        /// </summary>
        internal static Image TreeNodeImage
        {
            get
            {
                return _treeNodeImage;
            }
        }

        #endregion

        /// <summary>
        /// Method to initialize plugin - fill ItemNodes of this definition
        /// </summary>
        public override void Init()
        {
            // The licence manager needs the plug-in id and licence type name before the host reads the licence request.
            Admin.LicenseManager.Start_LicenseManager(SPLicensingPluginId, SPLicensingLicenseName, 30, "SolvaVex Trial");

            //Initialize TreeNode structure
            _itemNodes.Add(new ItemNode(SPLicensingKind, Guid.Empty, "SPLicensing", _treeNodeImage, "SPLicensings", _treeNodeImage, Category.Properties, true, ItemsAllowed.One, new SPLicensingItemManager(SPLicensingKind)));

            // Let us add this Plugins BackgroundPlugin to the list of BackgroundPlugins.
            _backgroundPlugins.Add(new Background.SPLicensingBackgroundPlugin());
        }

        public override void Close()
        {
            // Clears both lists so that a later Init does not add a second node or a second
            // background plugin.
            _itemNodes.Clear();
            _backgroundPlugins.Clear();
            Admin.LicenseManager.Close();
        }

        #region Properties



        public override List<string> PluginDefinedMessageIds
        {
            get { return _messageIdStrings; }
        }

        public override List<VideoOS.Platform.Admin.SecurityAction> SecurityActions
        {
            get
            {
                return _securityActions;
            }
            // The setter ignores values, so the list stays as this plugin defines it, which is
            // empty.
            set
            {
                // nothing
            }
        }

        public override Guid Id => SPLicensingPluginId;

        public override Guid SharedNodeId => Guid.Empty;

        public override string Name => "SPLicensing";

        public override string Manufacturer => "SolvaVex";

        public override string VersionString => "0.0.0.1";

        public override Image Icon => _topTreeNodeImage;

        /// <summary>
        /// This is evaluated on every read, so the license information is fetched again each time
        /// the host asks for it.
        /// </summary>
        public override Collection<LicenseInformation> PluginLicenseRequest => Admin.LicenseManager.GetLicenseInformation();

        public override List<ItemNode> ItemNodes => _itemNodes;

        /// <summary>
        /// Method to handle creating user control to show information about plugin
        /// Return null when there is no information to show
        /// </summary>
        /// <returns></returns>
        public override UserControl GenerateUserControl()
        {
            // Returning null tells the host there is no information panel for this plugin.
            return null;
        }

        /// <summary>
        /// Only for user control
        /// </summary>
        public override bool UserControlFillEntirePanel
        {
            get { return false; }
        }

        /// <summary>
        /// List of BackgroundPlugins
        /// </summary>
        public override List<BackgroundPlugin> BackgroundPlugins
        {
            get
            {
                return _backgroundPlugins;
            }
        }

        #endregion

        #region Private fields

        /// <summary>
        /// BackgroundPlugins list
        /// </summary>
        private List<BackgroundPlugin> _backgroundPlugins = new List<BackgroundPlugin>();

        private List<ItemNode> _itemNodes = new List<ItemNode>();


        private List<string> _messageIdStrings = new List<string>();

        // List of security actions provided by this plugin

        private List<VideoOS.Platform.Admin.SecurityAction> _securityActions = new List<VideoOS.Platform.Admin.SecurityAction>();

        #endregion

    }

}
