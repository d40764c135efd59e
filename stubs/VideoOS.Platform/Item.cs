// Stand-in for the video-management host's SDK: an item (camera, server, plug-in item) of a site.
using System.Collections.Generic;

namespace VideoOS.Platform
{
    public enum HasRelated
    {
        Unknown,
        No
    }

    public class Item
    {
        public Item(FQID fqid, string name)
        {
            FQID = fqid;
            Name = name;
            Properties = new Dictionary<string, string>();
        }

        public FQID FQID { get; set; }
        public string Name { get; set; }
        public Dictionary<string, string> Properties { get; set; }

        /// <summary>The items under this one: a site's server item holds the site's cameras, other site items hold none.</summary>
        public virtual List<Item> GetChildren()
        {
            return FQID.Kind != Kind.Server || FQID.ServerId == null ? new List<Item>()
                : Configuration.Instance.GetItemsByKind(Kind.Camera).FindAll(c => c.FQID.ServerId != null && c.FQID.ServerId.Id == FQID.ServerId.Id);
        }

        /// <summary>The site file names no related devices (microphones, speakers), so an item has none.</summary>
        public HasRelated HasRelated
        {
            get { return HasRelated.No; }
        }

        public List<Item> GetRelated()
        {
            return new List<Item>();
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
