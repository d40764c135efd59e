// Stand-in for the third-party image collection and built-in image cache (icons drawn in code).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;

namespace DevExpress.Utils
{
    /// <summary>The images an image collection stores in a form's resources: a count, then each PNG with its length.</summary>
    [TypeConverter(typeof(ImageCollectionStreamerConverter))]
    public class ImageCollectionStreamer
    {
        public ImageCollectionStreamer(byte[] data)
        {
            using (var reader = new BinaryReader(new MemoryStream(data ?? new byte[0])))
            {
                int count = data != null && data.Length >= 4 ? reader.ReadInt32() : 0;
                for (int i = 0; i < count; i++)
                {
                    int len = reader.ReadInt32();
                    Images.Add(Image.FromStream(new MemoryStream(reader.ReadBytes(len))));
                }
            }
        }

        public List<Image> Images { get; } = new List<Image>();
    }

    public class ImageCollectionStreamerConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(byte[]) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return value is byte[] data ? new ImageCollectionStreamer(data) : base.ConvertFrom(context, culture, value);
        }
    }

    public class ImageCollectionImages : List<Image>
    {
        /// <summary>Names an image for look-ups by key, which the launcher never makes.</summary>
        public void SetKeyName(int index, string name)
        {
        }
    }

    public class ImageCollection : Component, ISupportInitialize
    {
        ImageCollectionStreamer imageStream;

        public ImageCollection(IContainer container)
        {
            container?.Add(this);
        }

        public ImageCollectionImages Images { get; } = new ImageCollectionImages();

        public ImageCollectionStreamer ImageStream
        {
            get { return imageStream; }
            set
            {
                imageStream = value;
                if (value != null)
                    Images.AddRange(value.Images);
            }
        }

        public void InsertGalleryImage(string name, string id, Image image, int index)
        {
            Images.Insert(Math.Max(0, Math.Min(index, Images.Count)), image);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}

namespace DevExpress.Images
{
    /// <summary>Built-in 16x16 icons by path: "apply", "cancel" and "refresh2" under images/actions/.</summary>
    public class ImageResourceCache
    {
        readonly Dictionary<string, Image> cache = new Dictionary<string, Image>();

        public static ImageResourceCache Default { get; } = new ImageResourceCache();

        public Image GetImage(string path)
        {
            lock (cache)
            {
                if (!cache.TryGetValue(path, out var img))
                {
                    // Only the file name matters, and every image is 16x16. A path that asks for a
                    // larger icon still gets the small drawn one, where the library keeps separate
                    // images for each size.
                    img = Draw(Path.GetFileNameWithoutExtension(path));
                    cache[path] = img;
                }
                return img;
            }
        }

        static Image Draw(string name)
        {
            // Names outside these three families give null, while the library's cache serves
            // stored images for a large set of paths.
            if (!name.StartsWith("apply") && !name.StartsWith("cancel") && !name.StartsWith("refresh"))
                return null;
            var bmp = new Bitmap(16, 16);
            using (var g = Graphics.FromImage(bmp))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                if (name.StartsWith("apply"))
                {
                    using (var pen = new Pen(Color.ForestGreen, 2.5f))
                        g.DrawLines(pen, new[] { new Point(2, 8), new Point(6, 12), new Point(14, 3) });
                }
                else if (name.StartsWith("cancel"))
                {
                    using (var pen = new Pen(Color.Firebrick, 2.5f))
                    {
                        g.DrawLine(pen, 3, 3, 13, 13);
                        g.DrawLine(pen, 13, 3, 3, 13);
                    }
                }
                else
                {
                    using (var pen = new Pen(Color.SteelBlue, 2f))
                    {
                        g.DrawArc(pen, 2, 2, 12, 12, 30, 300);
                        g.FillPolygon(Brushes.SteelBlue, new[] { new Point(10, 1), new Point(15, 5), new Point(10, 8) });
                    }
                }
            }
            return bmp;
        }
    }
}
