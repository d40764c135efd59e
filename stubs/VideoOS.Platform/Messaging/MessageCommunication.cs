// Stand-in for the video-management host's SDK: message communication through the host's event server, over the same broker as EnvironmentManager.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.Messaging
{
    /// <summary>
    /// Starts and stops message communication per server. A server's communication is there
    /// (Get returns it) only between Start and Stop.
    /// </summary>
    public static class MessageCommunicationManager
    {
        private static readonly Dictionary<Guid, MessageCommunication> _started = new Dictionary<Guid, MessageCommunication>();

        public static event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChangedEvent;

        /// <summary>
        /// The endpoint of the reader. Each read gives a new endpoint, so two messengers in one
        /// process are two endpoints, as two processes would be.
        /// </summary>
        public static FQID EndPointFQID
        {
            get { return new FQID(null, Guid.Empty, Guid.NewGuid(), FolderType.No, Guid.Empty); }
        }

        public static void Start(ServerId serverId)
        {
            lock (_started)
            {
                if (_started.ContainsKey(serverId.Id))
                {
                    return;
                }
                _started[serverId.Id] = new MessageCommunication();
            }
            Raise();
        }

        public static void Stop(ServerId serverId)
        {
            MessageCommunication communication;
            lock (_started)
            {
                if (!_started.TryGetValue(serverId.Id, out communication))
                {
                    return;
                }
                _started.Remove(serverId.Id);
            }
            communication.Close();
            Raise();
        }

        /// <summary>The started communication of the server, or null.</summary>
        public static MessageCommunication Get(ServerId serverId)
        {
            lock (_started)
            {
                MessageCommunication communication;
                return _started.TryGetValue(serverId.Id, out communication) ? communication : null;
            }
        }

        private static void Raise()
        {
            EventHandler<ConnectionStateChangedEventArgs> handler = ConnectionStateChangedEvent;
            if (handler != null)
            {
                handler(null, new ConnectionStateChangedEventArgs());
            }
        }
    }

    public class MessageCommunication
    {
        private readonly List<object> _filters = new List<object>();

        internal MessageCommunication()
        {
            IsConnected = true;
        }

        public bool IsConnected { get; private set; }

        public object RegisterCommunicationFilter(MessageReceiver receiver, CommunicationIdFilter filter)
        {
            object handle = EnvironmentManager.Instance.RegisterReceiver(receiver, new MessageIdFilter(filter == null ? null : filter.MessageId));
            lock (_filters)
            {
                _filters.Add(handle);
            }
            return handle;
        }

        public void UnRegisterCommunicationFilter(object handle)
        {
            EnvironmentManager.Instance.UnRegisterReceiver(handle);
            lock (_filters)
            {
                _filters.Remove(handle);
            }
        }

        /// <summary>Sends the message to every receiver registered on the host's broker.</summary>
        public void TransmitMessage(Message message, FQID destination, FQID relatedFQID, FQID sender)
        {
            if (!IsConnected)
            {
                throw new InvalidOperationException("Message communication is stopped");
            }
            EnvironmentManager.Instance.SendMessage(message, destination, sender);
        }

        internal void Close()
        {
            IsConnected = false;
            lock (_filters)
            {
                foreach (object handle in _filters)
                {
                    EnvironmentManager.Instance.UnRegisterReceiver(handle);
                }
                _filters.Clear();
            }
        }
    }

    public class ConnectionStateChangedEventArgs : EventArgs
    {
    }
}
