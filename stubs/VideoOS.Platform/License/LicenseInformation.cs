// Stand-in for the video-management host's SDK: licence information as the host's licence server describes it.
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace VideoOS.Platform.License
{
    public class LicenseInformation
    {
        public enum CounterMethodEnum
        {
            NumberOfCameras
        }

        public Guid PluginId { get; set; }
        public string Name { get; set; }
        public string LicenseType { get; set; }
        public int Counter { get; set; }
        public CounterMethodEnum CounterMethod { get; set; }
        public bool TrialMode { get; set; }
        public DateTime Expire { get; set; }
        public string CustomData { get; set; }
        public Collection<LicenseItem> ItemIdentifications { get; set; }

        /// <summary>A copy with its own list of copied items.</summary>
        public LicenseInformation Clone()
        {
            LicenseInformation copy = (LicenseInformation)MemberwiseClone();
            if (ItemIdentifications != null)
            {
                copy.ItemIdentifications = new Collection<LicenseItem>(ItemIdentifications.Select(i => i.Clone()).ToList());
            }
            return copy;
        }

        /// <summary>Adds the item to this licence's items; its trial ends when the licence expires.</summary>
        public void RegisterConfiguredLicenseItem(LicenseItem item)
        {
            if (ItemIdentifications == null)
            {
                ItemIdentifications = new Collection<LicenseItem>();
            }
            if (!ItemIdentifications.Any(i => i.Id == item.Id))
            {
                LicenseItem added = item.Clone();
                added.ItemTrialEnd = Expire;
                ItemIdentifications.Add(added);
            }
        }

        public void UnRegisterConfiguredLicenseItem(LicenseItem item)
        {
            if (ItemIdentifications != null)
            {
                foreach (LicenseItem found in ItemIdentifications.Where(i => i.Id == item.Id).ToList())
                {
                    ItemIdentifications.Remove(found);
                }
            }
        }
    }

    public class LicenseItem
    {
        public string Name { get; set; }
        public Guid Id { get; set; }
        public DateTime ItemTrialEnd { get; set; }

        public LicenseItem Clone()
        {
            return (LicenseItem)MemberwiseClone();
        }
    }
}
