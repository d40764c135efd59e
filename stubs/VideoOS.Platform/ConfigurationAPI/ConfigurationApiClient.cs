// Stand-in for the video-management host's SDK: its configuration API client, reading the configuration of the site logged in now.
using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform;
using VideoOS.Platform.SDK.Platform;

namespace VideoOS.ConfigurationAPI
{
    public class Property
    {
        public string Key { get; set; }
        public string DisplayName { get; set; }
        public string Value { get; set; }
    }

    public interface IConfigurationService
    {
        ConfigurationItem GetItem(string path);
        ConfigurationItem[] GetChildItems(string path);
    }

    public static class ConfigurationApiClient
    {
        /// <summary>A client of the site logged in now; fails when no site is logged in.</summary>
        public static IConfigurationService CreateClient()
        {
            SiteDefinition site = SiteHost.Current;
            if (!VideoOS.Platform.SDK.Environment.IsLoggedIn(site.ServerUri))
            {
                throw new NotAuthorizedMIPException("Not logged in to the site");
            }
            return new SiteConfigurationService(site);
        }

        /// <summary>
        /// Paths: /CameraGroupFolder holds CameraGroup[id] items, each holding Camera[id] items
        /// (properties Id, Name, GisPoint: POINT (x y), or POINT EMPTY for a camera with no position);
        /// /RoleFolder holds Role[id] items (property RoleType), each holding a folder of its users
        /// (property Sid).
        /// </summary>
        private class SiteConfigurationService : IConfigurationService
        {
            private readonly Dictionary<string, ConfigurationItem> _items = new Dictionary<string, ConfigurationItem>();
            private readonly Dictionary<string, List<ConfigurationItem>> _children = new Dictionary<string, List<ConfigurationItem>>();

            public SiteConfigurationService(SiteDefinition site)
            {
                Add("", "/", site.Name, "System");
                Add("/", "/CameraGroupFolder", "Camera groups", "CameraGroupFolder");
                Add("/", "/RoleFolder", "Roles", "RoleFolder");
                foreach (SiteGroup group in site.Groups)
                {
                    string groupPath = "CameraGroup[" + group.Id + "]";
                    Add("/CameraGroupFolder", groupPath, group.Name, "CameraGroup", Prop("Id", group.Id.ToString()));
                    foreach (SiteCamera camera in group.Cameras)
                    {
                        Add(groupPath, "Camera[" + camera.Id + "]", camera.Name, "Camera",
                            Prop("Id", camera.Id.ToString()), Prop("Name", camera.Name), Prop("GisPoint", camera.Position == null ? "POINT EMPTY" : "POINT (" + camera.Position + ")"));
                    }
                }
                foreach (SiteRole role in site.Roles)
                {
                    string rolePath = "Role[" + role.Id + "]";
                    Add("/RoleFolder", rolePath, role.Name, "Role", Prop("RoleType", role.Type));
                    Add(rolePath, rolePath + "/UserFolder", "Members", "UserFolder");
                    foreach (KeyValuePair<string, string> member in role.Members)
                    {
                        Add(rolePath + "/UserFolder", "User[" + member.Value + "]", member.Key, "User", Prop("Sid", member.Value));
                    }
                }
            }

            public ConfigurationItem GetItem(string path)
            {
                ConfigurationItem item;
                if (!_items.TryGetValue(path ?? "", out item))
                {
                    throw new MIPException("No configuration item at " + path);
                }
                return item;
            }

            public ConfigurationItem[] GetChildItems(string path)
            {
                GetItem(path);
                List<ConfigurationItem> children;
                return _children.TryGetValue(path, out children) ? children.ToArray() : new ConfigurationItem[0];
            }

            private static Property Prop(string key, string value)
            {
                return new Property { Key = key, DisplayName = key, Value = value };
            }

            private void Add(string parent, string path, string name, string type, params Property[] properties)
            {
                ConfigurationItem item = new ConfigurationItem { Path = path, DisplayName = name, ItemType = type, Properties = properties };
                _items[path] = item;
                if (!_children.ContainsKey(parent))
                {
                    _children[parent] = new List<ConfigurationItem>();
                }
                _children[parent].Add(item);
            }
        }
    }
}
