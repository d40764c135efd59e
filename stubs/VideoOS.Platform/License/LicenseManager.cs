// Stand-in for the video-management host's SDK: its licence server (which holds no activated licence) and the reserved-licence store.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.License
{
    /// <summary>
    /// The host's licence server. This stand-in holds no activated licence for any plug-in, so
    /// GetLicense always refuses (returns null).
    /// </summary>
    public class LicenseManager
    {
        private static readonly ReservedLicenseManager _reserved = new ReservedLicenseManager();

        public LicenseManager()
        {
        }

        public LicenseManager(object userContext)
        {
        }

        public ReservedLicenseManager ReservedLicenseManager
        {
            get { return _reserved; }
        }

        public LicenseInformation GetLicense(Guid pluginId, string licenseType)
        {
            return null;
        }
    }

    /// <summary>
    /// The site's store of the licences plug-ins reserve: it returns only what a plug-in saved, as a copy.
    /// </summary>
    public class ReservedLicenseManager
    {
        private readonly Dictionary<string, LicenseInformation> _saved = new Dictionary<string, LicenseInformation>();

        public LicenseInformation GetLicenseInformation(Guid pluginId, string licenseType)
        {
            lock (_saved)
            {
                LicenseInformation info;
                return _saved.TryGetValue(pluginId + "/" + licenseType, out info) ? info.Clone() : null;
            }
        }

        public void SaveLicenseInformation(LicenseInformation licenseInformation)
        {
            lock (_saved)
            {
                _saved[licenseInformation.PluginId + "/" + licenseInformation.LicenseType] = licenseInformation.Clone();
            }
        }
    }
}
