// Stand-in for the video-management host's SDK: the configuration items of a management server, built from the site file.
using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.SDK.Platform;

namespace VideoOS.Platform.ConfigurationItems
{
    public interface IConfigurationChildItem
    {
        string Name { get; }
        ICollection<string> GetPropertyKeys();
        string GetProperty(string key);
    }

    /// <summary>Common part of the configuration items: a name and named properties.</summary>
    public abstract class ConfigurationItemNode : IConfigurationChildItem
    {
        protected readonly Dictionary<string, string> Properties = new Dictionary<string, string>();

        public string Name { get; set; }

        public ICollection<string> GetPropertyKeys()
        {
            return Properties.Keys.ToList();
        }

        public string GetProperty(string key)
        {
            string value;
            return Properties.TryGetValue(key, out value) ? value : null;
        }
    }

    /// <summary>The management server of a logged-in site, with its groups, cameras, recording servers and analytics events.</summary>
    public class ManagementServer : ConfigurationItemNode
    {
        public ManagementServer(FQID fqid)
        {
            SiteDefinition site = SiteHost.Current;
            if (fqid == null || fqid.ServerId == null || !site.Serves(fqid.ServerId.Uri) || !SDK.Environment.IsLoggedIn(fqid.ServerId.Uri))
            {
                throw new NotAuthorizedMIPException("Not logged in to " + (fqid == null || fqid.ServerId == null ? "" : fqid.ServerId.Uri.ToString()));
            }
            ServerId = SiteItems.ServerIdOf(site);
            Name = site.Name;
            Properties["Id"] = site.Id.ToString();
            Properties["Name"] = Name;
            CameraGroupFolder = new CameraGroupFolder();
            RecordingServer recorder = new RecordingServer { Name = site.Name + " Recording Server" };
            foreach (SiteGroup siteGroup in site.Groups)
            {
                CameraGroup group = new CameraGroup { Id = siteGroup.Id.ToString(), Name = siteGroup.Name, ServerId = ServerId };
                foreach (SiteCamera siteCamera in siteGroup.Cameras)
                {
                    Camera camera = new Camera(siteCamera, ServerId);
                    group.CameraFolder.Cameras.Add(camera);
                    Hardware hardware = new Hardware { Name = siteCamera.Name + " hardware" };
                    hardware.CameraFolder.Cameras.Add(camera);
                    recorder.HardwareFolder.Hardwares.Add(hardware);
                }
                CameraGroupFolder.CameraGroups.Add(group);
            }
            if (site.Cameras.Any(c => !string.IsNullOrEmpty(c.DeviceId)))
            {
                recorder.HardwareDriverFolder.HardwareDrivers.Add(new HardwareDriver { Number = 30002, Name = "Interconnect", Path = "HardwareDriver[30002]" });
            }
            RecordingServerFolder = new RecordingServerFolder();
            RecordingServerFolder.RecordingServers.Add(recorder);
            AnalyticsEventFolder = new AnalyticsEventFolder(site.AnalyticsEvents);
        }

        public ServerId ServerId { get; private set; }
        public CameraGroupFolder CameraGroupFolder { get; private set; }
        public RecordingServerFolder RecordingServerFolder { get; private set; }
        public AnalyticsEventFolder AnalyticsEventFolder { get; private set; }
    }

    public class CameraGroupFolder
    {
        public List<CameraGroup> CameraGroups { get; } = new List<CameraGroup>();
    }

    public class CameraGroup : ConfigurationItemNode
    {
        public string Id { get; set; }
        public ServerId ServerId { get; set; }
        public CameraFolder CameraFolder { get; } = new CameraFolder();
        /// <summary>
        /// Always empty in this stub, which builds no nested groups. In the SDK this folder holds
        /// the group's subgroups.
        /// </summary>
        public CameraGroupFolder CameraGroupFolder { get; } = new CameraGroupFolder();
    }

    public class CameraFolder
    {
        public List<Camera> Cameras { get; } = new List<Camera>();
    }

    public class Camera : ConfigurationItemNode
    {
        internal Camera(SiteCamera siteCamera, ServerId serverId)
        {
            Id = siteCamera.Id.ToString();
            Name = siteCamera.Name;
            ServerId = serverId;
            // Always true in this stub, whatever the site file holds. The SDK reads the camera's
            // enabled state from the server's configuration.
            Enabled = true;
            Properties["Id"] = Id;
            Properties["Name"] = Name;
            Properties["Enabled"] = "True";
            DeviceDriverSettings settings = new DeviceDriverSettings();
            if (!string.IsNullOrEmpty(siteCamera.DeviceId))
            {
                settings.DeviceDriverSettingsChildItem = new DeviceDriverSettingsChildItem();
                settings.DeviceDriverSettingsChildItem.Set("DeviceID", siteCamera.DeviceId);
            }
            DeviceDriverSettingsFolder.DeviceDriverSettings.Add(settings);
        }

        public string Id { get; private set; }
        public ServerId ServerId { get; private set; }
        public bool Enabled { get; set; }
        public DeviceDriverSettingsFolder DeviceDriverSettingsFolder { get; } = new DeviceDriverSettingsFolder();
    }

    public class DeviceDriverSettingsFolder : ConfigurationItemNode
    {
        public List<DeviceDriverSettings> DeviceDriverSettings { get; } = new List<DeviceDriverSettings>();
    }

    public class DeviceDriverSettings : ConfigurationItemNode
    {
        public DeviceDriverSettingsChildItem DeviceDriverSettingsChildItem { get; set; }
    }

    public class DeviceDriverSettingsChildItem : ConfigurationItemNode
    {
        internal void Set(string key, string value)
        {
            Properties[key] = value;
        }
    }

    public class RecordingServerFolder
    {
        public List<RecordingServer> RecordingServers { get; } = new List<RecordingServer>();
    }

    public class RecordingServer : ConfigurationItemNode
    {
        public HardwareFolder HardwareFolder { get; } = new HardwareFolder();
        public HardwareDriverFolder HardwareDriverFolder { get; } = new HardwareDriverFolder();
    }

    public class HardwareFolder
    {
        public List<Hardware> Hardwares { get; } = new List<Hardware>();
    }

    public class Hardware : ConfigurationItemNode
    {
        public CameraFolder CameraFolder { get; } = new CameraFolder();
    }

    public class HardwareDriverFolder
    {
        public List<HardwareDriver> HardwareDrivers { get; } = new List<HardwareDriver>();
    }

    public class HardwareDriver : ConfigurationItemNode
    {
        public int Number { get; set; }
        public string Path { get; set; }
    }

    /// <summary>The analytics event definitions of the site; added names reach the site (and its file) on Save.</summary>
    public class AnalyticsEventFolder
    {
        private readonly List<string> pending = new List<string>();

        internal AnalyticsEventFolder(IEnumerable<string> names)
        {
            AnalyticsEvents = names.Select(n => new AnalyticsEventDefinition { Name = n }).ToList();
        }

        public List<AnalyticsEventDefinition> AnalyticsEvents { get; private set; }

        public void AddAnalyticsEvent(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("An analytics event needs a name");
            }
            pending.Add(name);
        }

        public void Save()
        {
            SiteHost.SaveAnalyticsEvents(pending);
            AnalyticsEvents.AddRange(pending.Where(n => !AnalyticsEvents.Any(a => a.Name == n)).Select(n => new AnalyticsEventDefinition { Name = n }));
            pending.Clear();
        }
    }

    /// <summary>One analytics event definition of the site.</summary>
    public class AnalyticsEventDefinition : ConfigurationItemNode
    {
    }
}
