// Stand-in for the video-management host's SDK: licence information as the host's licence server describes it.
using System;
using System.Collections.ObjectModel;

namespace VideoOS.Platform.License
{
    public class LicenseInformation
    {
        public enum CounterMethodEnum
        {
            NoCounter,
            Counter
        }

        public Guid PluginId { get; set; }
        public string Name { get; set; }
        public int Counter { get; set; }
        public CounterMethodEnum CounterMethod { get; set; }
        public bool TrialMode { get; set; }
        public DateTime Expire { get; set; }
        public string CustomData { get; set; }
        public Collection<LicenseItem> ItemIdentifications { get; set; }
    }

    public class LicenseItem
    {
        public string Name { get; set; }
        public string ItemIdentification { get; set; }
    }
}
