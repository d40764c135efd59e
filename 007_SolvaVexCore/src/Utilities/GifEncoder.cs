using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace SolvaVex.Core.Utilities
{
    /// <summary>
    /// Writes an animated GIF to a stream: each frame is encoded as a single GIF by System.Drawing and its image
    /// block is copied into the animation with its own colour table and delay. The trailer is written on Dispose.
    /// </summary>
    public class GifEncoder : IDisposable
    {
        private readonly Stream OutStream;
        private bool HeaderWritten = false;

        public GifEncoder(Stream Stream)
        {
            OutStream = Stream;
        }

        public void AddFrame(Image Img, int X, int Y, TimeSpan FrameDelay)
        {
            byte[] gif;
            using (MemoryStream frameStream = new MemoryStream())
            {
                Img.Save(frameStream, ImageFormat.Gif);
                gif = frameStream.ToArray();
            }
            if (!HeaderWritten)
            {
                WriteHeader(Img.Width, Img.Height);
                HeaderWritten = true;
            }

            int colourTableSize = (gif[10] & 0x80) != 0 ? 3 * (2 << (gif[10] & 0x07)) : 0;
            int position = 13 + colourTableSize;
            while (gif[position] == 0x21)
            {
                position = SkipSubBlocks(gif, position + 2);
            }
            if (gif[position] != 0x2C)
            {
                throw new InvalidDataException("No image block in the encoded frame");
            }

            int delay = (int)Math.Round(FrameDelay.TotalMilliseconds / 10);
            OutStream.Write(new byte[] { 0x21, 0xF9, 0x04, 0x08, (byte)(delay & 0xFF), (byte)(delay >> 8), 0x00, 0x00 }, 0, 8);

            byte flags = gif[position + 9];
            WriteShort(0x2C, X, Y, BitConverter.ToUInt16(gif, position + 5), BitConverter.ToUInt16(gif, position + 7));
            if ((flags & 0x80) != 0 || colourTableSize == 0)
            {
                // The frame carries its own local colour table: copy it as it is.
                OutStream.WriteByte(flags);
                int start = position + 10;
                int end = SkipSubBlocks(gif, start + ((flags & 0x80) != 0 ? 3 * (2 << (flags & 0x07)) : 0) + 1);
                OutStream.Write(gif, start, end - start);
            }
            else
            {
                // The frame's global colour table becomes the local table of this frame.
                OutStream.WriteByte((byte)(0x80 | (flags & 0x40) | (gif[10] & 0x07)));
                OutStream.Write(gif, 13, colourTableSize);
                int start = position + 10;
                int end = SkipSubBlocks(gif, start + 1);
                OutStream.Write(gif, start, end - start);
            }
        }

        public void Dispose()
        {
            OutStream.WriteByte(0x3B);
            OutStream.Flush();
        }

        private void WriteHeader(int Width, int Height)
        {
            byte[] signature = Encoding.ASCII.GetBytes("GIF89a");
            OutStream.Write(signature, 0, signature.Length);
            WriteShort(-1, Width, Height);
            OutStream.Write(new byte[] { 0x00, 0x00, 0x00 }, 0, 3);
            // Application extension that makes viewers loop the animation for ever.
            OutStream.Write(new byte[] { 0x21, 0xFF, 0x0B }, 0, 3);
            byte[] application = Encoding.ASCII.GetBytes("NETSCAPE2.0");
            OutStream.Write(application, 0, application.Length);
            OutStream.Write(new byte[] { 0x03, 0x01, 0x00, 0x00, 0x00 }, 0, 5);
        }

        private void WriteShort(int Lead, params int[] Values)
        {
            if (Lead >= 0)
            {
                OutStream.WriteByte((byte)Lead);
            }
            foreach (int value in Values)
            {
                OutStream.WriteByte((byte)(value & 0xFF));
                OutStream.WriteByte((byte)((value >> 8) & 0xFF));
            }
        }

        /// <summary>
        /// Returns the position after the run of data sub-blocks that starts at Position, its terminator included.
        /// </summary>
        private static int SkipSubBlocks(byte[] Gif, int Position)
        {
            while (Gif[Position] != 0)
            {
                Position += Gif[Position] + 1;
            }
            return Position + 1;
        }
    }
}
