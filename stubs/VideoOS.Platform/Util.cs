// Stand-in for the video-management host's SDK: its utility namespace (none of its members is called here).
namespace VideoOS.Platform.Util
{
    internal static class NamespaceMarker
    {
    }
}
