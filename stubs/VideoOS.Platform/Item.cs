// Stand-in for the video-management host's SDK: an item (camera, server, plug-in item) of a site.
namespace VideoOS.Platform
{
    public class Item
    {
        public Item()
        {
            FQID = new FQID();
        }

        public Item(FQID fqid, string name)
        {
            FQID = fqid;
            Name = name;
        }

        public FQID FQID { get; set; }
        public string Name { get; set; }
    }
}
