/*
 * Loads the licensing plug-in definition in a recorder environment and walks it through its
 * lifecycle. It checks that one background plug-in targets the recorder and that the plug-in
 * requests a single one-device trial named "SolvaVex Trial", expiring about 30 days out. It then
 * drives the single item node's manager in the admin order: add control, CreateItem, detail
 * control, FillUserControl, SetItemName, ValidateAndSaveUserControl and DeleteItem. Close runs in
 * finally whatever happens.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using SolvaVex.Core.Milestone.Licensing;
using SolvaVex.Core.Milestone.Licensing.Admin;
using VideoOS.Platform;
using Xunit;

namespace Milestone.Tests
{
    public class PluginTests
    {
        [Fact]
        public void PluginLoadsAsThirtyDayTrialAndManagesItems()
        {
            FQID site = Site.Login();
            // The Recorder environment is set before Init and is not restored at the end of this
            // test.
            EnvironmentManager.Instance.EnvironmentType = EnvironmentType.Recorder;
            SPLicensingDefinition plugin = new SPLicensingDefinition();
            plugin.Init();
            try
            {
                Assert.Single(plugin.BackgroundPlugins.Where(b => b.TargetEnvironments.Contains(EnvironmentType.Recorder)));
                var licence = plugin.PluginLicenseRequest.Single();
                Assert.Equal(plugin.Id, licence.PluginId);
                Assert.Equal("SolvaVex Trial", licence.Name);
                Assert.True(licence.TrialMode);
                Assert.Equal(1, licence.Counter);
                // The expiry is computed during Init, a moment before this line, so the remaining
                // span is just under 30 days; hence the 29.9 lower bound.
                Assert.InRange((licence.Expire - DateTime.UtcNow).TotalDays, 29.9, 30.0);

                ItemNode node = plugin.ItemNodes.Single();
                // The add control is cast to its concrete type so ItemName can be set; CreateItem
                // then reads the name from it.
                var add = (SPLicensingAddUserControl)node.ItemManager.GenerateAddUserControl(null, null);
                add.ItemName = "Site licence";
                // The new FQID has an empty parent id, a fresh object id and the node's kind.
                Item item = node.ItemManager.CreateItem(null, new FQID(site.ServerId, Guid.Empty, Guid.NewGuid(), FolderType.No, node.Kind), add);
                Assert.Equal("Site licence", node.ItemManager.GetItems().Single().Name);

                UserControl detail = node.ItemManager.GenerateDetailUserControl();
                node.ItemManager.FillUserControl(item);
                // The detail control must show the licence line built from the short date of the
                // requested trial's expiry.
                Assert.Contains(detail.Controls.Cast<Control>(), c => c.Text == "Site License information: Trial - Expires " + licence.Expire.ToShortDateString());
                // SetItemName only changes the pending name; it reaches the stored item after
                // ValidateAndSaveUserControl returns true.
                node.ItemManager.SetItemName("Renamed");
                Assert.True(node.ItemManager.ValidateAndSaveUserControl());
                Assert.Equal("Renamed", node.ItemManager.GetItem(item.FQID).Name);

                node.ItemManager.DeleteItem(item);
                Assert.Empty(node.ItemManager.GetItems());
            }
            finally
            {
                plugin.Close();
            }
        }
    }
}
