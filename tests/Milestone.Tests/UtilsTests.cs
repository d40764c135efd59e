/*
 * Checks the site helper utilities against the logged-in test site. It covers the event, analytics
 * and alarm builders (which take source and timestamp from the camera), snapshots as JPEG bytes of
 * a requested size, item lookups by guid, kind and name, the camera GPS and role lists, the
 * floating-window command, and per-guid plug-in settings.
 */
using System;
using System.Linq;
using SolvaVex.Core.Constructs;
using SolvaVex.Core.Milestone;
using SolvaVex.Core.Milestone.PluginComponents;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using Xunit;

namespace Milestone.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void BuildersFillTheEventHeaderFromTheCamera()
        {
            Site.Login();
            Item camera = MilestonePluginUtils.Get_MSItem_By_Guid(Site.CameraId, Kind.Camera);
            DateTime time = new DateTime(2026, 1, 2, 3, 4, 5);
            Guid known = Guid.NewGuid();
            // Assert.Same below requires the builder to keep this exact list instance.
            var objects = new AnalyticsObjectList { new AnalyticsObject { Name = "Plate", Value = "AB12CDE" } };

            // MSEventPriority.Low is expected to become header priority 3, and the header type to
            // be "LPR Event".
            AnalyticsEvent analytics = MilestonePluginUtils.BuildAnalyticEventToSendToEventServer(camera, time, "Plate read", objects, MSEventPriority.Low, known);
            // No message id is given here, so the header's MessageId stays Guid.Empty.
            EventData data = MilestonePluginUtils.BuildEventToSendToEventServer(camera, time, "Door open", _EventCustomTag: "Door 1");
            Alarm alarm = MilestonePluginUtils.BuildAlarmEventToSendToEventServer(camera, time, "Intrusion");

            Assert.Same(objects, analytics.ObjectList);
            Assert.Equal(known, analytics.EventHeader.MessageId);
            Assert.Equal((ushort)3, analytics.EventHeader.Priority);
            Assert.Equal("LPR Event", analytics.EventHeader.Type);
            Assert.Equal("Door 1", data.EventHeader.CustomTag);
            Assert.Equal(Guid.Empty, data.EventHeader.MessageId);
            Assert.Equal("Intrusion", alarm.Description);
            Assert.Equal(time, alarm.StartTime);
            // Every builder must take the camera's FQID and name as the source and use the given
            // time as the timestamp.
            Assert.All(new[] { analytics.EventHeader, data.EventHeader, alarm.EventHeader }, h =>
            {
                Assert.Equal(camera.FQID, h.Source.FQID);
                Assert.Equal("Entrance", h.Source.Name);
                Assert.Equal(time, h.Timestamp);
            });
        }

        [Fact]
        public void SnapshotIsAJpegOfTheRequestedSize()
        {
            Site.Login();
            // Takes the first camera from the configuration and fetches it again by its FQID.
            Item camera = MilestoneUtils.Plugin_Get_MSItem_By_FQID(MilestoneUtils.GetFirstOfKind(Configuration.Instance.GetItemsByKind(Kind.Camera), Kind.Camera));
            byte[] jpeg = MilestonePluginUtils.GetSnapshotFromCamera(camera, DateTime.UtcNow, 320, 240);
            using (var image = System.Drawing.Image.FromStream(new System.IO.MemoryStream(jpeg)))
            {
                Assert.Equal(320, image.Width);
                Assert.Equal(240, image.Height);
            }
            // An id the site does not know throws MIPException instead of returning bytes.
            Assert.Throws<VideoOS.Platform.SDK.Platform.MIPException>(() => MilestonePluginUtils.GetSnapshotFromCamera(new Item(new FQID(Guid.NewGuid(), Kind.Camera), "Unknown"), DateTime.UtcNow));
        }

        [Fact]
        public void ItemLookupsFindTheSiteCameras()
        {
            FQID site = Site.Login();
            Item server = MilestoneUtils.Plugin_Get_MSItem_By_Guid(site.ObjectId, Kind.Server);
            Item camera = MilestoneUtils.GetItemsOfKind(server.GetChildren(), Kind.Camera).Single();
            Assert.Equal(Site.CameraId, camera.FQID.ObjectId);
            // "ENTRANCE" finds the camera named "Entrance", so the name match ignores case.
            Assert.Equal(camera.FQID.ObjectId, MilestoneUtils.FindItemByName("ENTRANCE", server.GetChildren()).FQID.ObjectId);
            // GetFirstOfKind returns null when no child has the kind.
            Assert.Null(MilestoneUtils.GetFirstOfKind(server.GetChildren(), Kind.Microphone));

            // The site file's camera position, roles with their users, and the client's window for a floating view.
            Assert.Equal("55.7,12.5", MilestoneUtils.Get_CamGps("/CameraGroupFolder")[Site.CameraId]);
            Assert.Equal(new[] { "Operators: bob S-1-5-21-1002, carol S-1-5-21-1003", "Administrators: alice S-1-5-21-1001" },
                MilestoneUtils.GetMilestoneRoleList().Select(r => r.RoleName + ": " + string.Join(", ", r.MilestoneUsers.Select(u => u.UserName + " " + u.UserSID))));
            // SmartClient is set only for the popup call and put back in finally.
            EnvironmentManager.Instance.EnvironmentType = EnvironmentType.SmartClient;
            try
            {
                MilestoneUtils.Showpopup(null, "Lobby", "Entrance", null, Guid.NewGuid());
            }
            finally
            {
                EnvironmentManager.Instance.EnvironmentType = EnvironmentType.Standalone;
            }
            // The popup is checked through the sent-commands file in Site.Folder, which must hold
            // a tab-delimited line naming the multi-window command.
            Assert.Contains(System.IO.File.ReadAllLines(System.IO.Path.Combine(Site.Folder, "videohost-sent.txt")), l => l.Contains("\tSmartClient.MultiWindowCommand\t"));
        }

        [Fact]
        public void PluginSettingIsStoredPerGuid()
        {
            Guid plugin = Guid.NewGuid();
            // An unknown guid yields an empty string, not null.
            Assert.Equal("", Setting.GetMilestoneSetting(plugin));
            Setting.SaveMilestoneSetting(plugin, "Mode", "fast");
            // The read returns the saved value for that guid; the "Mode" name is not part of the
            // lookup.
            Assert.Equal("fast", Setting.GetMilestoneSetting(plugin));
            Assert.Equal("", Setting.GetMilestoneSetting(Guid.NewGuid()));
        }
    }
}
