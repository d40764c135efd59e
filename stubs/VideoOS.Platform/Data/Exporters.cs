// Stand-in for the video-management host's SDK: exporters of recorded video. No recorder runs here: an export writes, per camera, the frames of JPEGVideoSource for its start and end times into one file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace VideoOS.Platform.Data
{
    public interface IExporter
    {
        List<Item> CameraList { get; set; }
        List<Item> AudioList { get; set; }
        string Path { get; set; }
        int Progress { get; }
        Error LastError { get; }
        string LastErrorString { get; }
        void Init();
        bool StartExport(DateTime start, DateTime end);
        void Cancel();
        void EndExport();
        void Close();
    }

    public abstract class ExporterBase : IExporter
    {
        private Thread _thread;
        private volatile bool _cancel;

        public List<Item> CameraList { get; set; }
        /// <summary>
        /// AudioList is never read in this stub, so no audio is exported, unlike the host's
        /// exporters, which also export the listed microphones.
        /// </summary>
        public List<Item> AudioList { get; set; }
        public string Path { get; set; }
        public int Progress { get; private set; }
        public Error LastError { get; private set; }
        public string LastErrorString { get; private set; }

        protected abstract string FileName { get; }

        public void Init()
        {
            Progress = 0;
            LastError = Error.NoError;
            LastErrorString = "";
        }

        public bool StartExport(DateTime start, DateTime end)
        {
            if (CameraList == null || CameraList.Count == 0 || string.IsNullOrEmpty(Path) || end < start)
            {
                Fail(Error.InvalidArgument, "No cameras, no path or an end before the start");
                return false;
            }
            _cancel = false;
            _thread = new Thread(() => Run(start, end)) { IsBackground = true };
            _thread.Start();
            return true;
        }

        public void Cancel()
        {
            _cancel = true;
        }

        public void EndExport()
        {
            if (_thread != null)
            {
                _thread.Join();
                _thread = null;
            }
        }

        public void Close()
        {
            EndExport();
        }

        private void Run(DateTime start, DateTime end)
        {
            try
            {
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(FileName)));
                using (BinaryWriter writer = new BinaryWriter(File.Create(FileName)))
                {
                    for (int i = 0; i < CameraList.Count && !_cancel; i++)
                    {
                        JPEGVideoSource source = new JPEGVideoSource(CameraList[i]);
                        source.Init();
                        foreach (DateTime time in new[] { start, end })
                        {
                            byte[] bytes = ((JPEGData)source.GetNearest(time)).Bytes;
                            writer.Write(bytes.Length);
                            writer.Write(bytes);
                        }
                        source.Close();
                        Progress = Math.Max(1, (i + 1) * 100 / CameraList.Count);
                    }
                }
                if (_cancel)
                {
                    Fail(Error.Cancelled, "Export cancelled");
                }
            }
            catch (Exception ex)
            {
                Fail(Error.Unknown, ex.Message);
            }
        }

        private void Fail(Error error, string text)
        {
            LastError = error;
            LastErrorString = text;
            Progress = 100;
        }
    }

    public class AVIExporter : ExporterBase
    {
        /// <summary>
        /// Width and Height are ignored here, whereas the host's AVI exporter scales its output
        /// video to them.
        /// </summary>
        public int Width { get; set; }
        public int Height { get; set; }
        public string Filename { get; set; }

        protected override string FileName
        {
            get { return System.IO.Path.Combine(Path, Filename + ".avi"); }
        }
    }

    public class MKVExporter : ExporterBase
    {
        public string Filename { get; set; }

        protected override string FileName
        {
            get { return System.IO.Path.Combine(Path, Filename + ".mkv"); }
        }
    }

    public class DBExporter : ExporterBase
    {
        /// <summary>
        /// Encryption is ignored and the file is never encrypted, unlike the host's database
        /// export.
        /// </summary>
        public bool Encryption { get; set; }

        protected override string FileName
        {
            get { return System.IO.Path.Combine(Path, "export.db"); }
        }
    }
}

namespace VideoOS.Platform
{
    public enum Error
    {
        NoError,
        InvalidArgument,
        Cancelled,
        Unknown
    }
}
