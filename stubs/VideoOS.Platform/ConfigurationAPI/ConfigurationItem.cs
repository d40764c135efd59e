// Stand-in for the video-management host's SDK: an item of the host's configuration API.
namespace VideoOS.ConfigurationAPI
{
    public class ConfigurationItem
    {
        public string DisplayName { get; set; }
        public string Path { get; set; }
        public string ItemType { get; set; }
        public Property[] Properties { get; set; }
    }
}

namespace VideoOS.Platform.SDK.Proxy.Config._2018._09
{
    /// <summary>Stand-in for the host's configuration service proxy namespace.</summary>
    public class ConfigurationServiceProxy
    {
    }
}
