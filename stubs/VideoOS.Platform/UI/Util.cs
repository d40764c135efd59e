// Stand-in for the video-management host's SDK: the indexes of its standard tree icons.
namespace VideoOS.Platform.UI
{
    public static class Util
    {
        public static readonly int FolderIconIx = 1;
        public static readonly int CameraIconIx = 2;
        public static readonly int HardwareIx = 3;
    }
}
