using System.IO;
using System.IO.Compression;
using System.Text;

namespace welnoTia.Alerts.Shared.Helpers
{
    /// <summary>
    /// UTF-8 text is compressed to gzip bytes, and gzip bytes are decompressed back to raw bytes
    /// (the alerts side's copy of the federation library's helper).
    /// </summary>
    public static class Gzip_Helper
    {
        public static byte[] GZip_Decompress(byte[] gzip)
        {
            using (GZipStream gzip_stream = new GZipStream(new MemoryStream(gzip), CompressionMode.Decompress))
            {
                using (MemoryStream decompressed_buffer = new MemoryStream())
                {
                    Gzip_CopyTo(gzip_stream, decompressed_buffer);
                    return decompressed_buffer.ToArray();
                }
            }
        }

        public static byte[] GZip_Compress(string str)
        {
            using (MemoryStream source = new MemoryStream(Encoding.UTF8.GetBytes(str)))
            {
                using (MemoryStream memStream = new MemoryStream())
                {
                    using (GZipStream gzip_stream = new GZipStream(memStream, CompressionMode.Compress))
                    {
                        Gzip_CopyTo(source, gzip_stream);
                    }
                    return memStream.ToArray();
                }
            }
        }

        public static void Gzip_CopyTo(Stream src, Stream dest)
        {
            byte[] bytes = new byte[4096];
            int cnt;
            while ((cnt = src.Read(bytes, 0, bytes.Length)) != 0)
            {
                dest.Write(bytes, 0, cnt);
            }
        }
    }
}
