/*
 * Converts between UTF-8 text and GZip-compressed bytes held in memory. Compression encodes the
 * string as UTF-8 and streams it through a GZipStream using the shared chunk-copy routine.
 * Decompression reads the stream back in 4096-byte chunks.
 */
using System.IO;
using System.IO.Compression;
using System.Text;

namespace welnoTia.Milestone.Federated.Shared.Helpers
{
    public static class Gzip_Helper
    {
        /// <summary>
        /// Loops until Read returns 0 because a single Read may return fewer bytes than asked for;
        /// malformed input throws out of this method uncaught.
        /// </summary>
        public static byte[] GZip_Decompress(byte[] gzip)
        {
            using (GZipStream gzip_stream = new GZipStream(new MemoryStream(gzip), CompressionMode.Decompress))
            {
                const int size = 4096;
                byte[] buffer = new byte[size];
                using (MemoryStream decompressed_buffer = new MemoryStream())
                {
                    int count = 0;
                    do 
                    {
                        count = gzip_stream.Read(buffer, 0, size);
                        if (count > 0)
                        {
                            decompressed_buffer.Write(buffer, 0, count);
                        }
                    }
                    while (count > 0);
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
                        // Copy bytes to the Gzip stream.
                        Gzip_CopyTo(source, gzip_stream);
                    }
                    // Runs only after the GZipStream is disposed, because disposing writes the
                    // final compressed block and footer; ToArray still works on a closed
                    // MemoryStream.
                    return memStream.ToArray();
                }
            }
        }
        /// <summary>
        /// Neither stream is flushed or closed here, so the caller owns both.
        /// </summary>
        public static void Gzip_CopyTo(Stream src, Stream dest)
        {
            byte[] bytes = new byte[4096];

            int cnt;

            while ((cnt = src.Read(bytes, 0, bytes.Length)) != 0)
            {
                dest.Write(bytes, 0, cnt);
            }
        }

        //end class
    }
    //end namespace
}
