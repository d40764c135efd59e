// Stand-in for the video-management host itself: the site it serves, read from a site file, and the record of messages sent to it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace VideoOS.Platform
{
    /// <summary>
    /// The site file (path in VIDEOHOST_SITE_FILE, else the appSetting VideoHostSiteFile of the program's
    /// .config, else videohost-site.txt in the working folder) holds lines of key=value:
    /// server, name, user, password, group (starts a camera group), camera (id;name[;interconnect device id[;x y]],
    /// x y being the camera's position), event (an analytics event definition), role (name;type, starts a role)
    /// and member (name;SID, a user of the role above). Lines starting with # are comments.
    /// Every message sent is appended to videohost-sent.txt beside the site file, one line each.
    /// </summary>
    internal static class SiteHost
    {
        internal static readonly object Sync = new object();
        internal static SiteDefinition Site;

        internal static string SiteFilePath
        {
            get
            {
                string path = System.Environment.GetEnvironmentVariable("VIDEOHOST_SITE_FILE");
                if (string.IsNullOrEmpty(path))
                {
                    try
                    {
                        path = System.Configuration.ConfigurationManager.AppSettings["VideoHostSiteFile"];
                    }
                    catch (Exception)
                    {
                        path = null;
                    }
                }
                return Path.GetFullPath(string.IsNullOrEmpty(path) ? "videohost-site.txt" : path);
            }
        }

        internal static string SentFilePath
        {
            get { return Path.Combine(Path.GetDirectoryName(SiteFilePath), "videohost-sent.txt"); }
        }

        /// <summary>Reads the site file again; a missing file gives an empty site that accepts no login.</summary>
        internal static SiteDefinition Load()
        {
            lock (Sync)
            {
                Site = SiteDefinition.Read(SiteFilePath);
                return Site;
            }
        }

        internal static SiteDefinition Current
        {
            get
            {
                lock (Sync)
                {
                    return Site ?? Load();
                }
            }
        }

        /// <summary>Adds an analytics event definition to the site and to its file.</summary>
        internal static void SaveAnalyticsEvents(IEnumerable<string> names)
        {
            lock (Sync)
            {
                SiteDefinition site = Current;
                foreach (string name in names)
                {
                    if (!site.AnalyticsEvents.Contains(name))
                    {
                        site.AnalyticsEvents.Add(name);
                        string text = File.Exists(SiteFilePath) ? File.ReadAllText(SiteFilePath) : "";
                        if (text.Length > 0 && !text.EndsWith("\n"))
                        {
                            File.AppendAllText(SiteFilePath, System.Environment.NewLine);
                        }
                        File.AppendAllText(SiteFilePath, "event=" + name + System.Environment.NewLine);
                    }
                }
            }
        }

        internal static void Record(string line)
        {
            lock (Sync)
            {
                line = line.Replace("\r", "\\r").Replace("\n", "\\n");
                File.AppendAllText(SentFilePath, DateTime.UtcNow.ToString("o") + "\t" + line + System.Environment.NewLine);
            }
        }

        /// <summary>A stable id for a name, so a site keeps its ids from one run to the next.</summary>
        internal static Guid IdFor(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? "")));
            }
        }
    }

    internal class SiteCamera
    {
        public Guid Id;
        public string Name;
        public string DeviceId;
        public string Position;
    }

    internal class SiteRole
    {
        public Guid Id;
        public string Name;
        public string Type;
        public List<KeyValuePair<string, string>> Members = new List<KeyValuePair<string, string>>();
    }

    internal class SiteGroup
    {
        public Guid Id;
        public string Name;
        public List<SiteCamera> Cameras = new List<SiteCamera>();
    }

    internal class SiteDefinition
    {
        public Uri ServerUri;
        public string Name;
        public string User;
        public string Password;
        public Guid Id;
        public List<SiteGroup> Groups = new List<SiteGroup>();
        public List<string> AnalyticsEvents = new List<string>();
        public List<SiteRole> Roles = new List<SiteRole>();

        public IEnumerable<SiteCamera> Cameras
        {
            get { return Groups.SelectMany(g => g.Cameras); }
        }

        public bool Serves(Uri uri)
        {
            return ServerUri != null && uri != null
                && Uri.Compare(ServerUri, uri, UriComponents.SchemeAndServer | UriComponents.Path, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0;
        }

        public static SiteDefinition Read(string path)
        {
            SiteDefinition site = new SiteDefinition();
            if (File.Exists(path))
            {
                SiteGroup group = null;
                SiteRole role = null;
                foreach (string raw in File.ReadAllLines(path))
                {
                    string line = raw.Trim();
                    int eq = line.IndexOf('=');
                    if (line.Length == 0 || line.StartsWith("#") || eq < 0)
                    {
                        continue;
                    }
                    string key = line.Substring(0, eq).Trim().ToLowerInvariant();
                    string value = line.Substring(eq + 1).Trim();
                    switch (key)
                    {
                        case "server": site.ServerUri = new Uri(value); break;
                        case "name": site.Name = value; break;
                        case "user": site.User = value; break;
                        case "password": site.Password = value; break;
                        case "event": if (!site.AnalyticsEvents.Contains(value)) site.AnalyticsEvents.Add(value); break;
                        case "group":
                            group = new SiteGroup { Name = value, Id = SiteHost.IdFor("group:" + value) };
                            site.Groups.Add(group);
                            break;
                        case "camera":
                            if (group == null)
                            {
                                group = new SiteGroup { Name = "Cameras", Id = SiteHost.IdFor("group:Cameras") };
                                site.Groups.Add(group);
                            }
                            string[] parts = value.Split(';');
                            group.Cameras.Add(new SiteCamera
                            {
                                Id = new Guid(parts[0].Trim()),
                                Name = parts.Length > 1 ? parts[1].Trim() : parts[0].Trim(),
                                DeviceId = parts.Length > 2 ? parts[2].Trim() : null,
                                Position = parts.Length > 3 && parts[3].Trim().Length > 0 ? parts[3].Trim() : null
                            });
                            break;
                        case "role":
                            string[] roleParts = value.Split(';');
                            role = new SiteRole { Name = roleParts[0].Trim(), Type = roleParts.Length > 1 ? roleParts[1].Trim() : "", Id = SiteHost.IdFor("role:" + roleParts[0].Trim()) };
                            site.Roles.Add(role);
                            break;
                        case "member":
                            string[] memberParts = value.Split(';');
                            if (role != null && memberParts.Length > 1)
                            {
                                role.Members.Add(new KeyValuePair<string, string>(memberParts[0].Trim(), memberParts[1].Trim()));
                            }
                            break;
                    }
                }
            }
            site.Id = SiteHost.IdFor("site:" + site.ServerUri);
            if (string.IsNullOrEmpty(site.Name))
            {
                site.Name = site.ServerUri == null ? "" : site.ServerUri.Host;
            }
            return site;
        }
    }
}

namespace VideoOS.Platform
{
    /// <summary>The items a site shows once logged in: its server item and its cameras.</summary>
    internal static class SiteItems
    {
        internal static ServerId ServerIdOf(SiteDefinition site)
        {
            // A logged-in site's items carry the context of the user who logged in.
            return new ServerId { Id = site.Id, Uri = site.ServerUri, UserContext = SDK.Environment.IsLoggedIn(site.ServerUri) ? site.User : null };
        }

        internal static Item ServerItem(SiteDefinition site)
        {
            return new Item(new FQID(ServerIdOf(site), System.Guid.Empty, site.Id, FolderType.No, Kind.Server), site.Name);
        }

        internal static Item CameraItem(SiteDefinition site, SiteGroup group, SiteCamera camera)
        {
            Item item = new Item(new FQID(ServerIdOf(site), group.Id, camera.Id, FolderType.No, Kind.Camera), camera.Name);
            if (!string.IsNullOrEmpty(camera.DeviceId))
            {
                item.Properties["DeviceID"] = camera.DeviceId;
            }
            return item;
        }

        internal static System.Collections.Generic.List<Item> All(SiteDefinition site)
        {
            System.Collections.Generic.List<Item> items = new System.Collections.Generic.List<Item> { ServerItem(site) };
            foreach (SiteGroup group in site.Groups)
            {
                foreach (SiteCamera camera in group.Cameras)
                {
                    items.Add(CameraItem(site, group, camera));
                }
            }
            return items;
        }
    }
}
