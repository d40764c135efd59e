/*
 * Wraps the XProtect MIP message communication channel in a typed messenger. Values of T are
 * serialized into Message objects under one communication filter and sent through a server's
 * MessageCommunication instance. Incoming messages on that filter are deserialized back to T and
 * raised as events. A constructor resolves the server's MessageCommunication and builds the filter
 * name; for bi-directional use it also registers the receive callback, which Close removes.
 * Receiving and sending both hand their work to the thread pool, so the caller and the SDK
 * callback return before deserialization, event handlers or transmission run.
 */
using NetSerializer;
using SolvaVex.Core.Constructs;
using SolvaVex.Core.Logger;
using SolvaVex.Core.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace SolvaVex.Core.Milestone.ExternalComponents
{
    /// <summary>
    /// T is the payload type, and each instance sends and receives only T under a single filter.
    /// Two instances talk only if they agree on the filter string, on T and on whether
    /// NetSerializer is used.
    /// </summary>
    public class ExternalMIPMessenger<T>
    {
        /// <summary>
        /// Server id taken from the constructor's FQID; it selects the MessageCommunication
        /// instance and is reused if that instance must be fetched again at send time.
        /// </summary>
        public ServerId ThisServerID = null;
        /// <summary>
        /// This endpoint's FQID. It is sent as the source of each outgoing message and compared
        /// with the source and destination of incoming ones, so that this instance's own broadcasts
        /// are dropped.
        /// </summary>
        public FQID SourceID = null;
        /// <summary>
        /// Communication filter that the receive callback is registered under; it is also used as
        /// the MessageId of every message sent.
        /// </summary>
        public string ThisMessageFilter = "";
        public MIPMessagingType MessageType = MIPMessagingType.MIP_Messaging_Internal;
        public MIPMessagingDirection MessageDirection = MIPMessagingDirection.Bi_Directional;
        /// <summary>
        /// Checked in the SDK callback before a message is queued, so messages already queued are
        /// still delivered after it is set.
        /// </summary>
        public bool BlockIncommingCommunications = false;
        /// <summary>
        /// Checked on the pool thread at transmit time, so setting it also stops sends that were
        /// queued earlier.
        /// </summary>
        public bool BlockOutgoingCommunications = false;

        /// <summary>
        /// Raised on a thread-pool thread with the deserialized T and the sender's FQID. Handlers
        /// for messages that arrive close together can run concurrently and out of order.
        /// </summary>
        public event EventHandler<MIPMessageEventArgs<T>> MessageReceived;
        /// <summary>
        /// Raised with true from a pool thread when a send finds no connected MessageCommunication.
        /// The message is dropped either way, and if nothing subscribes the failure is only logged.
        /// </summary>
        public event EventHandler<bool> PermanentError_ResetConnection;

        /// <summary>
        /// Per-server MessageCommunication instance from MessageCommunicationManager.Get. It holds
        /// the filter registration and transmits messages, and it is fetched again at send time if
        /// it is null.
        /// </summary>
        private MessageCommunication MessageReceiverObject;
        /// <summary>
        /// Handle returned by the filter registration; Un_RegisterEventHandlers passes it back to
        /// remove that registration.
        /// </summary>
        private object MessageCommunicationObject;

        /// <summary>
        /// Non-null only when NetSerializer was requested. Its presence decides the serialization
        /// path on both send and receive.
        /// </summary>
        private Serializer NTSerializer = null;
        /// <summary>
        /// Versioned constructor: the filter becomes MessageFilter, an underscore and VersionNo, so
        /// endpoints on different versions do not receive each other's messages. Failures are
        /// logged rather than thrown, which can leave the instance only partly set up.
        /// </summary>
        public ExternalMIPMessenger(FQID ServerFQID, string MessageFilter, string VersionNo, MIPMessagingDirection Direction, bool Use_NetSerializer = false)
        {
            try
            {
                if (Use_NetSerializer)
                {
                    NTSerializer = new Serializer(new List<Type>() { typeof(T) });
                }

                ThisServerID = ServerFQID.ServerId;
                MessageDirection = Direction;
                MessageType = MIPMessagingType.MIP_Message_Communication_External;
                // For example, filter "CameraEvents" with version "2" gives "CameraEvents_2".
                ThisMessageFilter = MessageFilter + '_' + VersionNo;

                if (MessageType == MIPMessagingType.MIP_Message_Communication_External)
                {
                    // If this returns null, the registration below fails and is logged, and
                    // sending retries the fetch later.
                    MessageReceiverObject = MessageCommunicationManager.Get(ThisServerID);
                }

                if (MessageDirection == MIPMessagingDirection.Bi_Directional)
                {
                    // Only bi-directional instances listen; any other direction only sends and has
                    // no registration for Close to remove.
                    RegisterEventHandlers();
                }
                // EndPointFQID may throw before the SDK is ready; SourceID then stays null until the
                // first message arrives, and the log line below throws on SourceID.ToString(), which
                // the outer catch logs.
                try
                {
                    SourceID = MessageCommunicationManager.EndPointFQID;
                }
                catch (Exception) { }
                Log.LogEvent(LogPriority.Full, "External MIPMessenger Constructed", "Properties: Server FQID: " + ServerFQID.ToString() + Environment.NewLine +
                    "Message Filter: " + MessageFilter + Environment.NewLine + "MIPMessagingType = " + MessageType.ToString() + Environment.NewLine +
                    "MIPMessagingDirection = " + Direction.ToString() + Environment.NewLine +
                    "EndPoint FQID = " + SourceID.ToString(), MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
            catch (Exception ex) { Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name); }
        }
        /// <summary>
        /// Same setup as the versioned constructor, but the filter is used exactly as given, so it
        /// pairs only with endpoints using the same plain string.
        /// </summary>
        public ExternalMIPMessenger(FQID ServerFQID, string MessageFilter, MIPMessagingDirection Direction, bool Use_NetSerializer = false)
        {
            try
            {
                if (Use_NetSerializer)
                {
                    NTSerializer = new Serializer(new List<Type>() { typeof(T) });
                }

                ThisServerID = ServerFQID.ServerId;
                MessageDirection = Direction;
                MessageType = MIPMessagingType.MIP_Message_Communication_External;
                ThisMessageFilter = MessageFilter;

                if (MessageType == MIPMessagingType.MIP_Message_Communication_External)
                {
                    MessageReceiverObject = MessageCommunicationManager.Get(ThisServerID);
                }

                if (MessageDirection == MIPMessagingDirection.Bi_Directional)
                {
                    RegisterEventHandlers();
                }
                try
                {
                    SourceID = MessageCommunicationManager.EndPointFQID;
                }
                catch (Exception) { }
                Log.LogEvent(LogPriority.Full, "External MIPMessenger Constructed", "Properties: Server FQID: " + ServerFQID.ToString() + Environment.NewLine +
                    "Message Filter: " + MessageFilter + Environment.NewLine + "MIPMessagingType = " + MessageType.ToString() + Environment.NewLine +
                    "MIPMessagingDirection = " + Direction.ToString() + Environment.NewLine +
                    "EndPoint FQID = " + SourceID.ToString(), MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
            catch (Exception ex) { Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name); }
        }
        /// <summary>
        /// Clears the serializer and, for bi-directional instances, removes the filter
        /// registration. A SendMessage call after Close takes the string serialization path because
        /// the serializer reference is gone.
        /// </summary>
        public void Close()
        {
            try
            {
                NTSerializer = null;
                if (MessageDirection == MIPMessagingDirection.Bi_Directional)
                {
                    Un_RegisterEventHandlers();
                }

                Log.LogEvent(LogPriority.Full, "External MIPMessenger Closed", "Properties: ServerID: " + ThisServerID.ToString() + Environment.NewLine +
                   "Message Filter: " + ThisMessageFilter, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
            catch (Exception ex) { Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name); }
        }
        private void RegisterEventHandlers()
        {
            try
            {
                if (MessageType == MIPMessagingType.MIP_Message_Communication_External)
                {
                    // Registration goes through the server's MessageCommunication instance, so
                    // MessageReceiverObject must already be set; if it is null, the exception is
                    // logged and nothing is registered.
                    MessageCommunicationObject = MessageReceiverObject.RegisterCommunicationFilter(new MessageReceiver(MIP_MessageReceived), new CommunicationIdFilter(ThisMessageFilter));
                }
                else
                {
                    MessageCommunicationObject = EnvironmentManager.Instance.RegisterReceiver(new MessageReceiver(MIP_MessageReceived), new MessageIdFilter(ThisMessageFilter));
                }
                Log.LogEvent(LogPriority.Full, "External MIPMessenger Event Handlers Registered", "Properties: ServerID: " + ThisServerID.ToString() + Environment.NewLine +
                "Message Filter: " + ThisMessageFilter + "Message Type = " + MessageType.ToString(), MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
            catch (Exception ex) { Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name); }
        }
        private void Un_RegisterEventHandlers()
        {
            try
            {
                if (MessageType == MIPMessagingType.MIP_Message_Communication_External)
                {
                    MessageReceiverObject.UnRegisterCommunicationFilter(MessageCommunicationObject);
                }
                else
                {
                    EnvironmentManager.Instance.UnRegisterReceiver(MessageCommunicationObject);
                }
                Log.LogEvent(LogPriority.Full, "External MIPMessenger Event Handlers UN-Registered", "Properties: ServerID: " + ThisServerID.ToString() + Environment.NewLine +
                "Message Filter: " + ThisMessageFilter + "Message Type = " + MessageType.ToString(), MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
            catch (Exception ex) { Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name); }
        }
        /// <summary>
        /// SDK callback for each message that matches the filter. It replaces null FQIDs, drops
        /// this endpoint's own broadcasts and queues the rest for deserialization on the thread
        /// pool, so the callback itself does little work. It returns null in every case.
        /// </summary>
        private object MIP_MessageReceived(Message message, FQID Destination_FQID, FQID Source_FQID)
        {
            try
            {
                if (!BlockIncommingCommunications)
                {
                    // Missing FQIDs become empty FQID objects so the ObjectId comparisons below
                    // have objects to read. A message with no destination is then treated as not
                    // addressed to this endpoint.
                    if (Source_FQID == null)
                    {
                        Source_FQID = new FQID();
                    }
                    if (Destination_FQID == null)
                    {
                        Destination_FQID = new FQID();
                    }
                // A message is dropped when it came from this endpoint and is not addressed to it,
                // which stops an instance hearing its own broadcasts; a MessageId containing
                // "LOOPBACK" is delivered anyway. SourceID is read here if the constructor could
                // not read it.
                if (SourceID == null)
                {
                    // If reading EndPointFQID throws here, the catch logs it, and the message is
                    // neither queued nor logged as received.
                    SourceID = MessageCommunicationManager.EndPointFQID;
                }
                // Trace with own endpoint id A: a message from B passes the first test, and one
                // from A addressed to A passes the second. One from A with no destination fails
                // both and is dropped unless its MessageId contains LOOPBACK. A null message is
                // never queued but is still logged.
                if ((message != null) && ((Source_FQID.ObjectId != SourceID.ObjectId) || (Destination_FQID.ObjectId == SourceID.ObjectId) || message.MessageId.ToString().Contains("LOOPBACK")))
                {
                    object[] _Parammeters = new object[] { message, Source_FQID };
                    // The message and its source travel as a two-element array that
                    // MIP_MessageReceived_Thread unpacks by position.
                    ThreadPool.QueueUserWorkItem(new WaitCallback(MIP_MessageReceived_Thread), _Parammeters);
                }

                Log.LogEvent(LogPriority.Trace, "External MIPMessenger Message Received", "Properties: ServerID: " + ThisServerID.ToString() + Environment.NewLine +
                "Message Filter: " + ThisMessageFilter + Environment.NewLine +
                "Source FQID = " + (Source_FQID == null ? "" : Source_FQID.ToString()) + Environment.NewLine +
                "Destination FQID = " + (Destination_FQID == null ? "" : Destination_FQID.ToString()), MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                }
                else
                {
                    Log.LogEvent(LogPriority.Trace, "External MIPMessenger Message receipt Blocked", "Properties: ServerID: " + ThisServerID.ToString() + Environment.NewLine +
                "Message Filter: " + ThisMessageFilter + Environment.NewLine +
                "Source FQID = " + (Source_FQID == null ? "" : Source_FQID.ToString()) + Environment.NewLine +
                "Destination FQID = " + (Destination_FQID == null ? "" : Destination_FQID.ToString()), MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                }
            }
            catch (Exception ex) { Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name); }
            return null;
        }
        /// <summary>
        /// Pool-thread half of receiving: it unpacks the array, decodes Data into T using this
        /// instance's serialization path, then raises MessageReceived.
        /// </summary>
        private void MIP_MessageReceived_Thread(Object Msg)
        {
            try
            {
                Object[] _Parammeters = Msg as object[];
                Message message = _Parammeters[0] as Message;
                FQID Source_FQID = _Parammeters[1] as FQID;

                T _message = default(T);

                if(NTSerializer != null)
                {
                    // With NetSerializer the payload must arrive as a MemoryStream. If Data is
                    // anything else, the cast gives null, the next line throws, and the outer
                    // catch logs the error and drops the message.
                    MemoryStream stream = message.Data as MemoryStream;

                    // Rewinds so deserialization starts at the first byte, whatever position the
                    // stream arrives at.
                    stream.Position = 0;
                    _message = (T)NTSerializer.Deserialize(stream);
                    
                }
                else
                {
                    // String path: the text form of Data is handed to the project's deserializer,
                    // matching Utils.Serialize on the sending side.
                    _message = Utils.Deserialize<T>(message.Data.ToString());
                }

                try
                {
                    // Handlers run synchronously on this pool thread. An exception from one stops
                    // later handlers for this message and is logged by one of the two catches,
                    // with the filter name prefixed.
                    if (MessageReceived != null)
                        MessageReceived(this, new MIPMessageEventArgs<T>(_message, Source_FQID));
                }
                catch (System.Reflection.TargetInvocationException ex)
                {
                    Log.LogError(ThisMessageFilter + " | " + ex.ToString(), MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ThisMessageFilter + " | " + ex.ToString(), MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Serializes on the caller's thread, then queues transmission, so the caller gets no
        /// result. Serialization errors are logged here and send failures in SendMIPMessage. A null
        /// destination is passed on to the SDK unchanged.
        /// </summary>
        public void SendMessage(T message, FQID Destination_Endpoint = null)
        {
            try
            {
                Message newMessage = null;
                if(NTSerializer != null)
                {
                    MemoryStream stream = new MemoryStream();

                    stream.Position = 0;

                    NTSerializer.Serialize(stream, message);

                    // The MemoryStream itself becomes the payload, with ThisMessageFilter as the
                    // MessageId so the receiving filter matches it.
                    newMessage = new Message(ThisMessageFilter, stream);
                }
                else
                {
                    string Serialized_Message = Utils.Serialize<T>(message);
                    newMessage = new Message(ThisMessageFilter, Serialized_Message);
                }

                Object[] _Parammeters = new object[] { newMessage, Destination_Endpoint };
                // Messages queued back to back may be transmitted in any order, since each one
                // runs as a separate pool work item.
                ThreadPool.QueueUserWorkItem(new WaitCallback(SendMIPMessage), _Parammeters);
            }
            catch (Exception ex) { Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name); }
        }
        /// <summary>
        /// Transmits one queued Message, given as a two-element array of the Message and the
        /// destination FQID. It is public, so a direct caller must use the same layout.
        /// </summary>
        public void SendMIPMessage(Object SendThis)
        {
            try
            {
                Object[] _Parammeters = SendThis as object[];

                Message _Message = _Parammeters[0] as Message;
                FQID _Destination_Endpoint = _Parammeters[1] as FQID;

                if (!BlockOutgoingCommunications)
                {
                    try
                    {
                        if (MessageType == MIPMessagingType.MIP_Message_Communication_External)
                        {
                            // The server instance is fetched again if none is held, so sending can
                            // recover without rebuilding the messenger.
                            if (MessageReceiverObject == null)
                            {
                                MessageReceiverObject = MessageCommunicationManager.Get(ThisServerID);
                            }
                            // Transmission needs both an instance and a live connection; otherwise
                            // the message is dropped, not retried.
                            if (MessageReceiverObject != null && MessageReceiverObject.IsConnected)
                            {
                                // SourceID goes out as the sender, which receiving instances
                                // compare with their own endpoint to filter loopback.
                                MessageReceiverObject.TransmitMessage(_Message, _Destination_Endpoint, null, SourceID);
                            }
                            else
                            {
                                // With a subscriber, the loss is logged as an error and the
                                // subscriber is asked to rebuild the connection; without one, only
                                // a lower-priority event is logged.
                                if (PermanentError_ResetConnection != null)
                                {
                                    Log.LogError("MessageReceiverObject == null > MIP Message cannot be Transmitted. Connection to Milestone must be Re-connected", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                                    PermanentError_ResetConnection(this, true);
                                }
                                else
                                {
                                    Log.LogEvent(LogPriority.Full, "MIP ERROR: MIP Connection Lost = ", _Message, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                                }
                                // Returns before the "Message Sent" trace, so lost messages are
                                // not logged as sent.
                                return;
                            }
                        }
                        else
                        {
                            EnvironmentManager.Instance.SendMessage(_Message, _Destination_Endpoint, SourceID);
                        }
                        Log.LogEvent(LogPriority.Trace, "External MIPMessenger Message Sent", "Properties: ServerID: " + ThisServerID.ToString() + Environment.NewLine +
                   "Message Filter: " + ThisMessageFilter + " Message Type = " + MessageType.ToString() + Environment.NewLine +
                   "Source FQID = " + (SourceID == null ? "" : SourceID.ToString()) + Environment.NewLine +
                   "Destination FQID = " + (_Destination_Endpoint == null ? "" : _Destination_Endpoint.ToString()), MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                    }
                    catch (Exception ex)
                    {
                        // Transmit errors are logged twice: first the exception, then the message
                        // that was lost.
                        Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                        Log.LogEvent(LogPriority.Full, "MIP ERROR: Message = ", _Message, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                    }
                }
                else
                {
                    Log.LogEvent(LogPriority.Trace, "External MIPMessenger Message Send request Blocked", "Properties: ServerID: " + ThisServerID.ToString() + Environment.NewLine +
                   "Message Filter: " + ThisMessageFilter + " Message Type = " + MessageType.ToString() + Environment.NewLine +
                   "Source FQID = " + (SourceID == null ? "" : SourceID.ToString()) + Environment.NewLine +
                   "Destination FQID = " + (_Destination_Endpoint == null ? "" : _Destination_Endpoint.ToString()), MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                }
            }
            catch (Exception ex) { Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name); }
        }
    }
}
