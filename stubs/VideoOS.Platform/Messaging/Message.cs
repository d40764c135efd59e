// Stand-in for the video-management host's SDK: a message carried by the host's message broker.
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
}
