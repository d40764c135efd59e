// Stand-in for the video-management host's SDK: an item (camera, server, plug-in item) of a site.
using System.Collections.Generic;

namespace VideoOS.Platform
{
    public class Item
    {
        public Item()
        {
            FQID = new FQID();
            Properties = new Dictionary<string, string>();
        }

        public Item(FQID fqid, string name)
        {
            FQID = fqid;
            Name = name;
            Properties = new Dictionary<string, string>();
        }

        public FQID FQID { get; set; }
        public string Name { get; set; }
        public Dictionary<string, string> Properties { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
