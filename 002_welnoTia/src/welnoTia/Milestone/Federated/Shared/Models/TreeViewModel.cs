/*
 * Describes one node for a tree view: its id and parent id, name, VideoOS.Platform object and
 * interconnect references, server id, image index and an enabled flag with status text. The
 * constructor marks it enabled with empty status and sets both type fields to None.
 */
using System;
using VideoOS.Platform;

namespace welnoTia.Milestone.Federated.Shared.Models
{
    [Serializable]
    public class TreeViewModel
    {
        public TreeViewModel()
        {
            TreeViewModelObjectType = TreeViewModelObjectType.None;
            Enabled = true;
            EnabledStatus = string.Empty;
            MilestoneItemType = MilestoneItemType.None;
        }
        public Guid Id { get; set; }

        /// <summary>
        /// A node names its parent only by this id; nothing here checks that such a node exists.
        /// </summary>
        public Guid ParentId { get; set; }

        public string Name { get; set; }

        public Guid ObjectId { get; set; }
        public FQID FQID { get; set; }

        public Guid InterConnectObjectId { get; set; }

        public FQID InterConnectFQID { get; set; }

        public Guid ServerId { get; set; }

        public MilestoneItemType MilestoneItemType { get; set; }

        /// <summary>
        /// Typed as object; binary serialization of this Serializable class needs whatever it holds
        /// to be serializable as well.
        /// </summary>
        public object ParentObj { get; set; }

        public int ImageIndex { get; set; }

        public TreeViewModelObjectType TreeViewModelObjectType { get; set; }

        public bool Enabled { get; set; }

        public string EnabledStatus { get; set; }
    }
}
