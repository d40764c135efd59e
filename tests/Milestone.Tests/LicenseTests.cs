/*
 * Tests the licence code in two parts. The first checks that custom licence data survives a round
 * trip through its string form. The second logs in as a service and starts the plug-in licence
 * manager for two devices with a ten-day expiry. It then checks the resulting trial, which device
 * subset is licensed, and what external licence managers read from the reserved licence store for
 * the same plug-in id, an unknown id and an expired entry. The licence manager and environment
 * type are static state shared with other tests, so the finally block closes the manager and
 * restores Standalone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolvaVex.Core.Constructs;
using SolvaVex.Core.Milestone;
using SolvaVex.Core.Milestone.ExternalLicensing;
using SolvaVex.Core.Milestone.PluginComponents;
using VideoOS.Platform;
using VideoOS.Platform.License;
using Xunit;

namespace Milestone.Tests
{
    public class LicenseTests
    {
        /// <summary>
        /// Builds a device-count-with-expiry record for two devices, carrying one "Site" name/value
        /// pair. Issued and LastUpdated are cut to whole seconds, because Ticks % TicksPerSecond is
        /// the sub-second remainder and subtracting it turns 12:00:00.4567 into 12:00:00.
        /// </summary>
        private static SPLICCustomData CustomData(DateTime expiry)
        {
            DateTime now = DateTime.UtcNow;
            now = now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond));
            ExtraInfo extra = new ExtraInfo();
            extra.NameValuePairs.Add(new NameValuePair("Site", "North"));
            return new SPLICCustomData { LicType = SPLicenseType.DeviceCountWithExpiry, NODevs = 2, Issued = now, LastUpdated = now, Expiry = expiry, DevDaysIssued = 5, DevTicksUsed = 42, CustInfo = extra };
        }

        private static List<LicenseItem> Devices(int count)
        {
            // Each call makes fresh ids, with names running "Camera 1" to "Camera n". The order
            // matters because the licensed-subset assertions expect the first two.
            return Enumerable.Range(1, count).Select(i => new LicenseItem { Id = Guid.NewGuid(), Name = "Camera " + i }).ToList();
        }

        [Fact]
        public void CustomDataRoundTrips()
        {
            SPLICCustomData data = CustomData(new DateTime(2031, 5, 6, 7, 8, 9));
            // Serializes with the record's own CustInfo and parses the string back. Each field
            // asserted below must survive that trip.
            SPLICCustomData back = LicenseHelpers.GetCustomDataFromString(LicenseHelpers.GetStringFromCustomData(data, data.CustInfo));
            Assert.Equal(data.LicType, back.LicType);
            Assert.Equal(data.NODevs, back.NODevs);
            Assert.Equal(data.Expiry, back.Expiry);
            Assert.Equal(data.Issued, back.Issued);
            Assert.Equal(data.DevDaysIssued, back.DevDaysIssued);
            Assert.Equal(data.DevTicksUsed, back.DevTicksUsed);
            // Single fails if the "Site" pair is missing or appears twice, so this also catches
            // duplication.
            Assert.Equal("North", back.CustInfo.NameValuePairs.Single(p => p.Name == "Site").Value);
        }

        [Fact]
        public void RefusingServerGivesTrialThatGrantsItsDeviceCount()
        {
            FQID site = Site.Login();
            // The service environment is set before Start_LicenseManager and restored in the
            // finally block.
            EnvironmentManager.Instance.EnvironmentType = EnvironmentType.Service;
            Guid pluginId = Guid.NewGuid();
            DateTime expiry = DateTime.UtcNow.AddDays(10);
            SPLicenseManager.Start_LicenseManager(pluginId, "SP_Test", SPLicenseType.DeviceCountWithExpiry, CustomData(expiry), "Test system", Guid.NewGuid());
            try
            {
                // Single requires exactly one licence entry after start-up.
                LicenseInformation trial = SPLicenseManager.GetLicenseInformation().Single();
                Assert.True(trial.TrialMode);
                Assert.Equal("Test system", trial.Name);
                // The counter carries NODevs from the custom data, which is 2.
                Assert.Equal(2, trial.Counter);
                Assert.StartsWith("Site License information: Trial - Expires", SPLicenseManager.LicenseInfo());

                List<LicenseItem> devices = Devices(3);
                // With three devices and a count of two, exactly the first two ids, in order, come
                // back licensed and the third is dropped.
                Assert.Equal(devices.Take(2).Select(d => d.Id), SPLicenseManager.GetAndMaintainLicensedItems(devices).Select(d => d.Id));

                // The external manager reads the trial the plug-in reserved; another plug-in has no licence.
                Item master = Configuration.Instance.GetItem(site);
                // Same plug-in id and licence type as the started manager; the next line uses an
                // unknown id against the same master item.
                MilestoneExternalLicenseManager external = new MilestoneExternalLicenseManager(pluginId, "SP_Test", master);
                MilestoneExternalLicenseManager none = new MilestoneExternalLicenseManager(Guid.NewGuid(), "SP_Test", master);
                Assert.Equal(devices.Take(2).Select(d => d.Id), external.GetLicensedItems(devices).Select(d => d.Id));
                // The flags may only become true after a later check, so this polls for up to five
                // seconds instead of asserting at once.
                Assert.True(Site.WaitFor(() => external.SuccessfullCheck && external.ValidLicense));
                // An unknown plug-in id gets no licensed items, and its check does not count as
                // successful.
                Assert.Empty(none.GetLicensedItems(devices));
                Assert.False(none.SuccessfullCheck);

                // A trial reserved for another plug-in that expired yesterday reads invalid.
                Guid expiredId = Guid.NewGuid();
                SPLICCustomData old = CustomData(DateTime.UtcNow.AddDays(-1));
                // Writes a trial record straight into the reserved store, using the same
                // custom-data string format but with yesterday's expiry.
                EnvironmentManager.Instance.LicenseManager.ReservedLicenseManager.SaveLicenseInformation(new LicenseInformation { PluginId = expiredId, LicenseType = "SP_Test", Name = "Test system", Counter = 2, TrialMode = true, Expire = old.Expiry, CustomData = LicenseHelpers.GetStringFromCustomData(old, old.CustInfo) });
                MilestoneExternalLicenseManager expired = new MilestoneExternalLicenseManager(expiredId, "SP_Test", master);
                // The check succeeds but the licence is invalid, which separates a
                // found-but-expired licence from the unknown-id case above.
                Assert.True(Site.WaitFor(() => expired.SuccessfullCheck));
                Assert.False(expired.ValidLicense);
                external.Close();
                none.Close();
                expired.Close();
            }
            finally
            {
                // Runs even when an assertion fails, so later tests do not inherit the service
                // environment or a running licence manager.
                SPLicenseManager.Close();
                EnvironmentManager.Instance.EnvironmentType = EnvironmentType.Standalone;
            }
        }
    }
}
