// Stand-in for the video-management host's SDK: a message carried by the host's message broker.
using System;

namespace VideoOS.Platform.Messaging
{
    public class Message
    {
        public Message(string messageId)
        {
            MessageId = messageId;
        }

        public Message(string messageId, object data)
        {
            MessageId = messageId;
            Data = data;
        }

        public string MessageId { get; set; }
        public object Data { get; set; }
    }

    /// <summary>Handles a message; the answer (or null) goes back to the sender.</summary>
    public delegate object MessageReceiver(Message message, FQID destination, FQID sender);

    /// <summary>Accepts the messages with this id (all messages when the id is null or empty).</summary>
    public class MessageIdFilter
    {
        public MessageIdFilter(string messageId)
        {
            MessageId = messageId;
        }

        public string MessageId { get; private set; }

        internal bool Accepts(Message message)
        {
            return string.IsNullOrEmpty(MessageId) || string.Equals(MessageId, message.MessageId, StringComparison.Ordinal);
        }
    }

    public class CommunicationIdFilter
    {
        public CommunicationIdFilter(string messageId)
        {
            MessageId = messageId;
        }

        public string MessageId { get; private set; }
    }

    /// <summary>The ids of the host's own messages.</summary>
    public static class MessageId
    {
        public static class Server
        {
            public const string NewEventCommand = "Server.NewEventCommand";
        }

        public static class System
        {
            public const string LicenseChangedIndication = "System.LicenseChangedIndication";
        }
    }
}
