// Stand-in for the video-management host's SDK: the tasks that fetch recordings from remote sites. No recorder runs here, so a server has no tasks.
using System;
using System.Collections.Generic;
using VideoOS.Platform.SDK.Platform;

namespace VideoOS.Platform.SDK.RemoteRetrievalTasks
{
    public class RetrievalTaskManager : IDisposable
    {
        private readonly FQID _server;
        private bool _connected;

        public RetrievalTaskManager(FQID serverFQID)
        {
            _server = serverFQID;
        }

        /// <summary>Fails unless the server is logged in.</summary>
        public void Connect()
        {
            if (_server == null || _server.ServerId == null || !SDK.Environment.IsLoggedIn(_server.ServerId.Uri))
            {
                throw new MIPException("Server is not logged in");
            }
            _connected = true;
        }

        public void Disconnect()
        {
            _connected = false;
        }

        public IList<RetrievalTask> GetTasks()
        {
            if (!_connected)
            {
                throw new MIPException("Not connected");
            }
            return new List<RetrievalTask>();
        }

        public void Dispose()
        {
            Disconnect();
        }
    }

    public class RetrievalTask
    {
        public string User { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public DateTime CreationTime { get; set; }

        public void Stop()
        {
        }
    }
}
