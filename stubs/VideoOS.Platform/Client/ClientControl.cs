// Stand-in for the video-management host's SDK: the client program's views and window commands. No client program runs here: view groups are kept in memory.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace VideoOS.Platform.Client
{
    public enum Mode
    {
        Playback
    }

    /// <summary>A plug-in's view item, which the client places in a view.</summary>
    public abstract class ViewItemPlugin
    {
        public abstract Guid Id { get; }
    }

    /// <summary>An item of the client's own configuration (view groups and views), with its children.</summary>
    public class ConfigItem : Item
    {
        private readonly List<Item> _children = new List<Item>();

        public ConfigItem(FQID fqid, string name) : base(fqid, name)
        {
        }

        public override List<Item> GetChildren()
        {
            return new List<Item>(_children);
        }

        public ConfigItem AddChild(string name, Guid kind, FolderType folderType)
        {
            FQID fqid = new FQID(FQID.ServerId, FQID.ObjectId, Guid.NewGuid(), folderType, kind);
            ConfigItem child = kind == Kind.View && folderType == FolderType.No ? new ViewAndLayoutItem(fqid, name) : new ConfigItem(fqid, name);
            _children.Add(child);
            return child;
        }

        public void RemoveChild(Item child)
        {
            if (!_children.Remove(child))
            {
                throw new ArgumentException("Not a child of " + Name);
            }
        }

        /// <summary>
        /// Does nothing in this stub, whereas in the SDK it reports the item's changed properties
        /// to the client.
        /// </summary>
        public void PropertiesModified()
        {
        }
    }

    /// <summary>A view: its layout and the view items placed in it.</summary>
    public class ViewAndLayoutItem : ConfigItem
    {
        public ViewAndLayoutItem(FQID fqid, string name) : base(fqid, name)
        {
            ViewItems = new Dictionary<int, KeyValuePair<string, Dictionary<string, string>>>();
        }

        public Rectangle[] Layout { get; set; }
        public Dictionary<int, KeyValuePair<string, Dictionary<string, string>>> ViewItems { get; private set; }

        public void InsertViewItemPlugin(int index, ViewItemPlugin viewItemPlugin, Dictionary<string, string> properties)
        {
            CheckIndex(index);
            ViewItems[index] = new KeyValuePair<string, Dictionary<string, string>>(viewItemPlugin.Id.ToString(), properties);
        }

        public void InsertBuiltinViewItem(int index, Guid viewItemType, Dictionary<string, string> properties)
        {
            CheckIndex(index);
            ViewItems[index] = new KeyValuePair<string, Dictionary<string, string>>(viewItemType.ToString(), properties);
        }

        /// <summary>
        /// Does nothing in this stub, whereas in the SDK it stores the view's layout and view
        /// items.
        /// </summary>
        public void Save()
        {
        }

        private void CheckIndex(int index)
        {
            if (Layout == null || index < 0 || index >= Layout.Length)
            {
                throw new ArgumentOutOfRangeException("index", "No such place in the view's layout");
            }
        }
    }

    public class ClientControl
    {
        private static readonly ClientControl _instance = new ClientControl();
        private readonly List<Item> _groups = new List<Item>();

        private ClientControl()
        {
            _groups.Add(new ConfigItem(new FQID(null, Guid.Empty, Guid.NewGuid(), FolderType.UserDefined, Kind.View), "Private"));
        }

        public static ClientControl Instance
        {
            get { return _instance; }
        }

        public List<Item> GetViewGroupItems()
        {
            return new List<Item>(_groups);
        }

        public Item CreateTemporaryGroupItem(string name)
        {
            ConfigItem group = new ConfigItem(new FQID(null, Guid.Empty, Guid.NewGuid(), FolderType.UserDefined, Kind.View), name);
            _groups.Add(group);
            return group;
        }
    }

    public class MultiWindowCommandData
    {
        public FQID Screen { get; set; }
        public FQID Window { get; set; }
        public FQID View { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public string MultiWindowCommand { get; set; }
    }

    public class ShowCamerasInFloatingWindowData
    {
        public DateTime BrowseTime { get; set; }
        public IEnumerable<Item> Cameras { get; set; }
        public Mode Mode { get; set; }
    }
}
