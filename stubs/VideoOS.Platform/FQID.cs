// Stand-in for the video-management host's SDK: the fully qualified id of an item on a site.
using System;

namespace VideoOS.Platform
{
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

        public Guid ObjectId { get; set; }
        public Guid Kind { get; set; }

        public override string ToString()
        {
            return "FQID: Kind=" + Kind + ", ObjectId=" + ObjectId;
        }
    }
}
