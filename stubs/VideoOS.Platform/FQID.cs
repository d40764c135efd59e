// Stand-in for the video-management host's SDK: the fully qualified id of an item on a site.
using System;

namespace VideoOS.Platform
{
    public enum FolderType
    {
        No,
        SystemDefined,
        UserDefined
    }

    public class FQID
    {
        public FQID()
        {
        }

        public FQID(Guid objectId, Guid kind)
        {
            ObjectId = objectId;
            Kind = kind;
        }

        public FQID(ServerId serverId, Guid parentId, Guid objectId, FolderType folderType, Guid kind)
        {
            ServerId = serverId;
            ParentId = parentId;
            ObjectId = objectId;
            FolderType = folderType;
            Kind = kind;
        }

        public ServerId ServerId { get; set; }
        public Guid ParentId { get; set; }
        public Guid ObjectId { get; set; }
        public FolderType FolderType { get; set; }
        public Guid Kind { get; set; }

        public override string ToString()
        {
            return "FQID: Kind=" + Kind + ", ObjectId=" + ObjectId + (ServerId == null ? "" : ", Server=" + ServerId.Uri);
        }
    }

    /// <summary>The server an item lives on: its id, address and type.</summary>
    public class ServerId
    {
        public Guid Id { get; set; }
        public Uri Uri { get; set; }
        public object UserContext { get; set; }

        public override string ToString()
        {
            return "ServerId: " + Id + " " + Uri;
        }
    }

    /// <summary>Kinds of items, as the host's configuration names them.</summary>
    public static class Kind
    {
        public static readonly Guid Server = new Guid("2e1f3b61-4c1a-4a83-9d1c-0f4b9e7a1001");
        public static readonly Guid Camera = new Guid("2e1f3b61-4c1a-4a83-9d1c-0f4b9e7a1002");
        public static readonly Guid Microphone = new Guid("2e1f3b61-4c1a-4a83-9d1c-0f4b9e7a1003");
        public static readonly Guid Screen = new Guid("2e1f3b61-4c1a-4a83-9d1c-0f4b9e7a1006");
        public static readonly Guid Window = new Guid("2e1f3b61-4c1a-4a83-9d1c-0f4b9e7a1007");
        public static readonly Guid View = new Guid("2e1f3b61-4c1a-4a83-9d1c-0f4b9e7a1008");
    }
}
