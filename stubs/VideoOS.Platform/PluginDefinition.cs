// Stand-in for the video-management host's SDK: what a plug-in hands the host (its definition, item nodes and environment types).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using VideoOS.Platform.Admin;
using VideoOS.Platform.Background;
using VideoOS.Platform.License;

namespace VideoOS.Platform
{
    /// <summary>The kinds of host process a plug-in can run in.</summary>
    public enum EnvironmentType
    {
        Standalone,
        Service,
        Recorder,
        SmartClient
    }

    /// <summary>The host creates a plug-in's definition, calls Init, reads what it offers and calls Close.</summary>
    public abstract class PluginDefinition
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public abstract void Init();
        public abstract void Close();

        public virtual Guid SharedNodeId
        {
            get { return Guid.Empty; }
        }

        public virtual string Manufacturer
        {
            get { return ""; }
        }

        public virtual string VersionString
        {
            get { return ""; }
        }

        public virtual Image Icon
        {
            get { return null; }
        }

        public virtual List<string> PluginDefinedMessageIds
        {
            get { return new List<string>(); }
        }

        public virtual List<SecurityAction> SecurityActions
        {
            get { return new List<SecurityAction>(); }
            set { }
        }

        public virtual Collection<LicenseInformation> PluginLicenseRequest
        {
            get { return new Collection<LicenseInformation>(); }
        }

        public virtual List<ItemNode> ItemNodes
        {
            get { return new List<ItemNode>(); }
        }

        public virtual UserControl GenerateUserControl()
        {
            return null;
        }

        public virtual bool UserControlFillEntirePanel
        {
            get { return false; }
        }

        public virtual List<BackgroundPlugin> BackgroundPlugins
        {
            get { return new List<BackgroundPlugin>(); }
        }
    }

    /// <summary>Where the host places a plug-in's item node in its administration tree.</summary>
    public enum Category
    {
        Properties
    }

    public enum ItemsAllowed
    {
        One
    }

    /// <summary>A kind of item a plug-in adds to the host's tree, with the manager that creates and lists them.</summary>
    public class ItemNode
    {
        public ItemNode(Guid kind, Guid parentKind, string name, Image image, string namePlural, Image imagePlural,
            Category category, bool placeInSystemTree, ItemsAllowed itemsAllowed, ItemManager itemManager)
        {
            Kind = kind;
            ItemManager = itemManager;
        }

        public Guid Kind { get; private set; }
        public ItemManager ItemManager { get; private set; }
    }
}

namespace VideoOS.Platform.UserControls
{
    /// <summary>Namespace of the host's user-control helpers; none is called here.</summary>
    internal static class NamespaceMarker
    {
    }
}
