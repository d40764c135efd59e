// Stand-in for the video-management host's SDK: the start of its export and video-retrieval support.
namespace VideoOS.Platform.SDK.Export
{
    public static class Environment
    {
        public static void Initialize()
        {
        }
    }
}
