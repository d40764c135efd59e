// Stand-in for the video-management host's SDK: the configuration of the logged-in sites and the plug-in stores.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace VideoOS.Platform
{
    /// <summary>
    /// Items of the sites logged in through SDK.Environment (with, in the client program, its screen
    /// and main window), plus plug-in item configurations and options kept in memory for the life of the process.
    /// </summary>
    public class Configuration
    {
        private static readonly Configuration _instance = new Configuration();
        private readonly List<KeyValuePair<Guid, Item>> pluginItems = new List<KeyValuePair<Guid, Item>>();
        private readonly Dictionary<string, XmlNode> options = new Dictionary<string, XmlNode>();

        public static Configuration Instance
        {
            get { return _instance; }
        }

        private List<Item> SiteItemsNow()
        {
            List<Item> items = new List<Item>();
            SiteDefinition site = SiteHost.Current;
            if (SDK.Environment.LoggedInSites().Any(s => site.Serves(s.FQID.ServerId.Uri)))
            {
                items.AddRange(SiteItems.All(site));
                if (EnvironmentManager.Instance.EnvironmentType == EnvironmentType.SmartClient)
                {
                    // A client program has its screen and, on it, its main window.
                    Item screen = new Item(new FQID(SiteItems.ServerIdOf(site), Guid.Empty, SiteHost.IdFor("screen"), FolderType.No, Kind.Screen), "Screen");
                    items.Add(screen);
                    items.Add(new Item(new FQID(screen.FQID.ServerId, screen.FQID.ObjectId, SiteHost.IdFor("window"), FolderType.No, Kind.Window), "Main window"));
                }
            }
            lock (pluginItems)
            {
                items.AddRange(pluginItems.Select(p => p.Value));
            }
            return items;
        }

        public Item GetItem(Guid objectId, Guid kind)
        {
            return SiteItemsNow().FirstOrDefault(i => i.FQID.ObjectId == objectId && i.FQID.Kind == kind);
        }

        public Item GetItem(FQID fqid)
        {
            return fqid == null ? null : GetItem(fqid.ObjectId, fqid.Kind);
        }

        public List<Item> GetItemsByKind(Guid kind)
        {
            return SiteItemsNow().Where(i => i.FQID.Kind == kind).ToList();
        }

        public Item GetItemConfiguration(Guid pluginId, Guid kind, Guid objectId)
        {
            lock (pluginItems)
            {
                return pluginItems.Where(p => p.Key == pluginId && p.Value.FQID.Kind == kind && p.Value.FQID.ObjectId == objectId)
                    .Select(p => p.Value).FirstOrDefault();
            }
        }

        public List<Item> GetItemConfigurations(Guid pluginId, Item parentItem, Guid kind)
        {
            lock (pluginItems)
            {
                return pluginItems.Where(p => p.Key == pluginId && p.Value.FQID.Kind == kind
                        && (parentItem == null || p.Value.FQID.ParentId == parentItem.FQID.ObjectId))
                    .Select(p => p.Value).ToList();
            }
        }

        public void SaveItemConfiguration(Guid pluginId, Item item)
        {
            lock (pluginItems)
            {
                pluginItems.RemoveAll(p => p.Key == pluginId && p.Value.FQID.ObjectId == item.FQID.ObjectId);
                pluginItems.Add(new KeyValuePair<Guid, Item>(pluginId, item));
            }
        }

        public void DeleteItemConfiguration(Guid pluginId, Item item)
        {
            lock (pluginItems)
            {
                pluginItems.RemoveAll(p => p.Key == pluginId && p.Value.FQID.ObjectId == item.FQID.ObjectId);
            }
        }

        public XmlNode GetOptionsConfiguration(Guid pluginId, bool userPrivate)
        {
            lock (options)
            {
                XmlNode node;
                return options.TryGetValue(pluginId + "/" + userPrivate, out node) ? node : null;
            }
        }

        public void SaveOptionsConfiguration(Guid pluginId, bool userPrivate, XmlNode node)
        {
            lock (options)
            {
                options[pluginId + "/" + userPrivate] = node;
            }
        }
    }
}
