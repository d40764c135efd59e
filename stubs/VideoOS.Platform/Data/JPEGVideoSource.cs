// Stand-in for the video-management host's SDK: JPEG frames of a camera. No recorder runs here: each frame is drawn (camera name and time on grey) and JPEG-encoded.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using VideoOS.Platform.SDK.Platform;

namespace VideoOS.Platform.Data
{
    public class JPEGData
    {
        public byte[] Bytes { get; set; }
    }

    public class JPEGVideoSource
    {
        private const int SourceWidth = 640;
        private const int SourceHeight = 480;
        private readonly Item _camera;
        private Size _size = new Size(SourceWidth, SourceHeight);
        private bool _keepAspectRatio;
        private bool _initialized;

        public JPEGVideoSource(Item camera)
        {
            _camera = camera;
        }

        public int Width { get; set; }
        public int Height { get; set; }

        public void SetWidthHeight()
        {
            _size = new Size(Width, Height);
        }

        public void SetKeepAspectRatio(bool keepAspectRatio, bool fillArea)
        {
            _keepAspectRatio = keepAspectRatio;
        }

        /// <summary>Fails unless the camera is a camera of a site logged in now.</summary>
        public void Init()
        {
            if (_camera == null || _camera.FQID == null || Configuration.Instance.GetItem(_camera.FQID.ObjectId, Kind.Camera) == null)
            {
                throw new MIPException("Camera not found on a logged-in site");
            }
            _initialized = true;
        }

        public object GetNearest(DateTime time)
        {
            return Frame(time);
        }

        /// <summary>
        /// Gives the same drawn frame as GetNearest, stamped with exactly the asked time, whereas
        /// the host's source returns the recorded frame at or before that time.
        /// </summary>
        public object GetAtOrBefore(DateTime time)
        {
            return Frame(time);
        }

        public void Close()
        {
            _initialized = false;
        }

        private JPEGData Frame(DateTime time)
        {
            if (!_initialized)
            {
                throw new MIPException("JPEGVideoSource is not initialized");
            }
            Size size = _size;
            if (_keepAspectRatio)
            {
                double scale = Math.Min((double)size.Width / SourceWidth, (double)size.Height / SourceHeight);
                size = new Size(Math.Max(1, (int)(SourceWidth * scale)), Math.Max(1, (int)(SourceHeight * scale)));
            }
            using (Bitmap bitmap = new Bitmap(size.Width, size.Height))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (Font font = new Font(FontFamily.GenericSansSerif, 10))
            using (MemoryStream stream = new MemoryStream())
            {
                graphics.Clear(Color.DimGray);
                graphics.DrawString(_camera.Name + " " + time.ToString("u"), font, Brushes.White, 4, 4);
                bitmap.Save(stream, ImageFormat.Jpeg);
                return new JPEGData { Bytes = stream.ToArray() };
            }
        }
    }
}
