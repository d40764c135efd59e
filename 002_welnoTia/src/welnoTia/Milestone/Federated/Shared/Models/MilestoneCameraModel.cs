/*
 * Marked Serializable, it ties a camera's object id and name to its VideoOS.Platform FQID and item
 * type, which the constructor presets to LocalCamera.
 */
using System;
using VideoOS.Platform;

namespace welnoTia.Milestone.Federated.Shared.Models
{
    [Serializable]
    public class MilestoneCameraModel
    {
        public MilestoneCameraModel()
        {
            MilestoneItemType = MilestoneItemType.LocalCamera;
        }
        public Guid ObjectId { get; set; }

        public string CameraName { get; set; }

        public FQID FQID { get; set; }

        public MilestoneItemType MilestoneItemType { get; set; }
    }
}
