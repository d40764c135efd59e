using NetSerializer;
using System;
using System.Collections.Generic;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;
using System.IO;
using System.Reflection;
using System.Threading;

using SolvaVex.Core.Constructs;
using SolvaVex.Core.Logger;
using SolvaVex.Core.Utilities;

namespace SolvaVex.Core.Milestone.PluginComponents
{
    /// <summary>Internal Messaging in SolvaVex is used for communicating between the Service and Main Processes - This class Simplifes that comminuction using a common object between processes</summary>
    public class InternalMIPMessenger<T>
    {
        #region Private Data
        private MessageCommunication MessageReceiverObject ;
        private object MessageCommunicationObject ;
        #endregion
        #region Public Data
        /// <summary>The Server this messenger is running on</summary>
        public ServerId ThisServerID = null;
        /// <summary>The Source FQID for this instance of the messenger</summary>
        public FQID SourceID = null ;
        private string ThisMessageFilter = "";
        #endregion
        private MIPMessagingType MessageType = MIPMessagingType.MIP_Messaging_Internal;
        private MIPMessagingDirection MessageDirection = MIPMessagingDirection.Bi_Directional;
        private bool Closing = false ;
        /// <summary>An event to signal that a message has been received on this messenger</summary>
        public event EventHandler <MIPMessageEventArgs<T>> MessageReceived;
        private Serializer NTSerializer = null;
        /// <summary>
        /// Create the messenger using the specified server object
        /// </summary>
        /// <param name="ServerFQID">This is the SolvaVex Core Device ServerFQID = Set to FQID(ev.ObjectId, FolderType.Server)</param>
        /// <param name="MessageFilter">Message Filter is used to separate types of Communication</param>
        /// <param name="VersionNo">A Version number will assist in releasing new version of the software without loosing control of communications</param>
        /// <param name="CommunicationType">Is the communication between Processes or Machines</param>
        /// <param name="Direction">Is the communication Recieved, Sent, or Both?</param>
        /// <param name="Use_NetSerializer">Use the NetSerialiser to serialize the message - default is to use JSON Serializer</param>
        public InternalMIPMessenger(FQID ServerFQID, string MessageFilter, string VersionNo, MIPMessagingType CommunicationType, MIPMessagingDirection Direction, bool Use_NetSerializer = false)
        {
            try
            {
                // Each NetSerializer instance is built for T alone. Both ends must use the same T
                // and this option, otherwise the binary payload will not read back.
                if (Use_NetSerializer)
                {
                    var t = new List<Type>();
                    t.Add(typeof(T));
                    NTSerializer = new Serializer(t);
                }

                //Fix for sending the agrument as a SolvaVex FQID
                ThisServerID = ServerFQID.ServerId ;
                // An FQID can carry a ServerId without a user context. In that case the server
                // item is looked up again through Configuration to get a ServerId that has one.
                if (ThisServerID.UserContext == null)
                {
                    Item Server = Configuration.Instance.GetItem(ServerFQID.ObjectId,Kind.Server);
                    ThisServerID = Server.FQID.ServerId;
                }
                // A missing context is only logged and construction goes on, so the instance may
                // exist but never deliver messages.
                if (ThisServerID.UserContext == null)
                {
                    Log.LogError("ServerFQID Does not contain a User Context - Messaging will not work", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name,false);
                }

                // The version is appended to the filter so that only peers with the same filter
                // and version exchange messages. For example, "Status" with "2" gives "Status_2",
                // and a peer on "Status_1" never sees these messages.
                var msgFilter = MessageFilter + "_" + VersionNo;
                StartMIPMessenger(msgFilter, CommunicationType, Direction);
            }
            catch (Exception err)
            {
                Log.LogError(err, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name,false);
            }
        }

        /// <summary>
        /// Create the messenger using the specified server object
        /// </summary>
        /// <param name="ServerID">This is the SolvaVex Core Device ServerID</param>
        /// <param name="MessageFilter">Message Filter is used to separate types of Communication</param>
        /// <param name="VersionNo">A Version number will assist in releasing new version of the software without loosing control of communications</param>
        /// <param name="CommunicationType">Is the communication between Processes or Machines</param>
        /// <param name="Direction">Is the communication Recieved, Sent, or Both?</param>
        /// <param name="Use_NetSerializer">Use the NetSerialiser to serialize the message - default is to use JSON Serializer</param>
        public InternalMIPMessenger(ServerId ServerID, string MessageFilter, string VersionNo, MIPMessagingType CommunicationType, MIPMessagingDirection Direction, bool Use_NetSerializer=false)
        {
            try
            {
                if (Use_NetSerializer)
                {
                    var t = new List<Type>();
                    t.Add(typeof(T));
                    NTSerializer = new Serializer(t);
                }
                ThisServerID = ServerID;
                if (ThisServerID.UserContext == null)
                {
                    Log.LogError("ServerFQID Does not contain a User Context - Messaging will not work", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name,false);
                }

                var msgFilter = MessageFilter + "_" + VersionNo;
                StartMIPMessenger(msgFilter, CommunicationType, Direction);
            }
            catch (Exception err)
            {
                Log.LogError(err, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name,false);
            }
        }   

        /// <summary>
        /// Create the messenger using the current Master Server object
        /// </summary>
        /// <param name="MessageFilter">Message Filter is used to separate types of Communication</param>
        /// <param name="VersionNo">A Version number will assist in releasing new version of the software without loosing control of communications</param>
        /// <param name="CommunicationType">Is the communication between Processes or Machines</param>
        /// <param name="Direction">Is the communication Recieved, Sent, or Both?</param>
        /// <param name="Use_NetSerializer">Use the NetSerialiser to serialize the message - default is to use JSON Serializer</param>
        public InternalMIPMessenger(string MessageFilter, string VersionNo, MIPMessagingType CommunicationType, MIPMessagingDirection Direction, bool Use_NetSerializer = false)
        {
            try
            {
                if (Use_NetSerializer)
                {
                    var t = new List<Type>();
                    t.Add(typeof(T));
                    NTSerializer = new Serializer(t);
                }

                // Messages are bound to the master site's server, with no user-context check.
                ThisServerID = EnvironmentManager.Instance.MasterSite.ServerId;
                var msgFilter = MessageFilter + "_" + VersionNo;
                StartMIPMessenger(msgFilter, CommunicationType, Direction);
            }
            catch (Exception err)
            {
                Log.LogError(err, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name,false);
            }
        }   

        /// <summary>
        /// Create the messenger using the specified server object
        /// </summary>
        /// <param name="ServerFQID">This is the SolvaVex Core Device ServerFQID = Set to FQID(ev.ObjectId, FolderType.Server)</param>
        /// <param name="MessageFilter">Message Filter is used to separate types of Communication</param>
        /// <param name="CommunicationType">Is the communication between Processes or Machines</param>
        /// <param name="Direction">Is the communication Recieved, Sent, or Both?</param>
        /// <param name="Use_NetSerializer">Use the NetSerialiser to serialize the message - default is to use JSON Serializer</param>
        public InternalMIPMessenger(FQID ServerFQID, string MessageFilter, MIPMessagingType CommunicationType, MIPMessagingDirection Direction, bool Use_NetSerializer = false)
        {
            try
            {
                if (Use_NetSerializer)
                {
                    var t = new List<Type>();
                    t.Add(typeof(T));
                    NTSerializer = new Serializer(t);
                }

                //Fix for sending the agrument as a SolvaVex FQID
                ThisServerID = ServerFQID.ServerId;
                if (ThisServerID.UserContext == null)
                {
                    Item Server = Configuration.Instance.GetItem(ServerFQID.ObjectId, Kind.Server);
                    ThisServerID = Server.FQID.ServerId;
                }
                if (ThisServerID.UserContext == null)
                {
                    Log.LogError("ServerFQID Does not contain a User Context - Messaging will not work", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name,false);
                }

                // This overload has no version, so the filter is used exactly as given and will
                // not match peers that add a version suffix.
                StartMIPMessenger(MessageFilter, CommunicationType, Direction);
            }
            catch (Exception err)
            {
                Log.LogError(err, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name,false);
            }
        }

        /// <summary>
        /// Create the messenger using the specified server object
        /// </summary>
        /// <param name="ServerID">This is the SolvaVex Core Device ServerID</param>
        /// <param name="MessageFilter">Message Filter is used to separate types of Communication</param>
        /// <param name="CommunicationType">Is the communication between Processes or Machines</param>
        /// <param name="Direction">Is the communication Recieved, Sent, or Both?</param>
        /// <param name="Use_NetSerializer">Use the NetSerialiser to serialize the message - default is to use JSON Serializer</param>
        public InternalMIPMessenger(ServerId ServerID, string MessageFilter, MIPMessagingType CommunicationType, MIPMessagingDirection Direction, bool Use_NetSerializer = false)
        {
            try
            {
                if (Use_NetSerializer)
                {
                    var t = new List<Type>();
                    t.Add(typeof(T));
                    NTSerializer = new Serializer(t);
                }
                ThisServerID = ServerID;
                if (ThisServerID.UserContext == null)
                {
                    Log.LogError("ServerFQID Does not contain a User Context - Messaging will not work", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name,false);
                }

                 StartMIPMessenger(MessageFilter, CommunicationType, Direction);
            }
            catch (Exception err)
            {
                Log.LogError(err, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name,false);
            }
        }   

        /// <summary>
        /// Create the messenger using the current Master Server object
        /// </summary>
        /// <param name="MessageFilter">Message Filter is used to separate types of Communication</param>
        /// <param name="CommunicationType">Is the communication between Processes or Machines</param>
        /// <param name="Direction">Is the communication Recieved, Sent, or Both?</param>
        /// <param name="Use_NetSerializer">Use the NetSerialiser to serialize the message - default is to use JSON Serializer</param>
        public InternalMIPMessenger(string MessageFilter, MIPMessagingType CommunicationType, MIPMessagingDirection Direction, bool Use_NetSerializer = false)
        {
            try
            {
                if (Use_NetSerializer)
                {
                    var t = new List<Type>();
                    t.Add(typeof(T));
                    NTSerializer = new Serializer(t);
                }

                ThisServerID = EnvironmentManager.Instance.MasterSite.ServerId;
                StartMIPMessenger(MessageFilter, CommunicationType, Direction);
            }
            catch (Exception err)
            {
                Log.LogError(err, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name,false);
            }
        }   

        /// <summary>
        /// Shared by every constructor. It starts the communication manager for ThisServerID before
        /// any registration, because RegisterEventHandlers and SourceID both depend on it.
        /// </summary>
        private void StartMIPMessenger (string MessageFilter, MIPMessagingType CommunicationType, MIPMessagingDirection Direction)
        {
            try
            { 
                MessageCommunicationManager.Start(ThisServerID);
                MessageDirection = Direction;
                MessageType = CommunicationType;
                ThisMessageFilter = MessageFilter;

                // Only bi-directional messengers register for incoming messages, so send-only
                // instances never raise MessageReceived. Close uses the same test to decide
                // whether to unregister.
                if (MessageDirection == MIPMessagingDirection.Bi_Directional)
                {
                    RegisterEventHandlers();
                }
                // If EndPointFQID cannot be read, SourceID stays null until the first message
                // arrives, which reads it again.
                try
                { 
                    SourceID = MessageCommunicationManager.EndPointFQID;
                }
                catch (Exception){}

                Log.LogEvent(LogPriority.Full, "Internal MIPMessenger Constructed", "Properties: ServerID: " + ThisServerID.ToString() + Environment.NewLine +
                    "Message Filter: " + MessageFilter + Environment.NewLine +
                        "MIPMessagingType = " + CommunicationType.ToString() + Environment.NewLine +
                            "MIPMessagingDirection = " + Direction.ToString() + Environment.NewLine +
                                "EndPoint FQID = " + SourceID.ToString(), MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
            catch (Exception err)
            {
                Log.LogError(err, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name,false);
            }
        }

        /// <summary>
        /// Close the Internal MIPMessenger - Causes event handlers to be Un-Registered
        /// </summary>
        public void Close()
        {
            try {
                Closing = true;
                NTSerializer = null;

                if (MessageDirection == MIPMessagingDirection.Bi_Directional)
                {
                    Un_RegisterEventHandlers();
                }

                Log.LogEvent(LogPriority.Full, "Internal MIPMessenger Closed", "Properties: ServerID: " + ThisServerID.ToString() + Environment.NewLine +
                    "Message Filter: " + ThisMessageFilter, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);

            }
            catch (Exception err) 
            {
                Log.LogError(err, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name,false);
            }
        }
        #region Event Handlers

        private void RegisterEventHandlers() 
        {
            try
            {
                // External messaging registers through the MessageCommunication object, which can
                // cross machines. Otherwise the filter is registered with the local
                // EnvironmentManager. Un_RegisterEventHandlers must take the same branch, so
                // MessageType must not change after start.
                if (MessageType == MIPMessagingType.MIP_Message_Communication_External)
                {
                    // MessageReceiverObject is kept because unregistering on close needs the same
                    // instance.
                    MessageReceiverObject = MessageCommunicationManager.Get(ThisServerID);
                    MessageCommunicationObject = MessageReceiverObject.RegisterCommunicationFilter(
                                                MIP_MessageReceived,
                                                new CommunicationIdFilter(ThisMessageFilter));
                }
                else
                { 
                    MessageCommunicationObject = EnvironmentManager.Instance.RegisterReceiver(MIP_MessageReceived,
                                                                         new MessageIdFilter(ThisMessageFilter));
                }
                Log.LogEvent(LogPriority.Full, "Internal MIPMessenger Event Handlers Registered", "Properties: ServerID: " + ThisServerID.ToString() + Environment.NewLine +
                  "Message Filter: " + ThisMessageFilter + "Message Type = " + MessageType.ToString(), MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
            catch (Exception err) 
            {
                Log.LogError(err, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name,false);
            }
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
                Log.LogEvent(LogPriority.Full, "Internal MIPMessenger Event Handlers UN-Registered", "Properties: ServerID: " + ThisServerID.ToString() + Environment.NewLine +
                  "Message Filter: " + ThisMessageFilter + "Message Type = " + MessageType.ToString(), MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
            catch (Exception err) 
            {
                Log.LogError(err, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name,false);
            }
        }
   
        /// <summary>
        /// Callback for both the external communication filter and the internal receiver. It
        /// returns quickly and moves deserialisation to the thread pool, so the platform's delivery
        /// thread is not held up by handlers.
        /// </summary>
        private object MIP_MessageReceived(VideoOS.Platform.Messaging.Message message, VideoOS.Platform.FQID Destination_FQID, VideoOS.Platform.FQID Source_FQID)
        {
            try
            {
                // Missing FQIDs are replaced with empty ones so the ObjectId comparisons below can
                // be made without null checks.
                if (Source_FQID == null) Source_FQID = new FQID();        
                if (Destination_FQID == null) Destination_FQID = new FQID();
                if (SourceID == null) SourceID = MessageCommunicationManager.EndPointFQID;
                // A message is passed on when it came from another endpoint, or when it is
                // addressed to this endpoint. Messages this instance sent to others are dropped,
                // so a bi-directional messenger does not react to its own broadcasts.
                if (message != null && (Source_FQID.ObjectId != SourceID.ObjectId || Destination_FQID.ObjectId == SourceID.ObjectId)) 
                {
                    // Look for Messages to this Messenger Only  or to all
                    object[] Parameters = { message, Source_FQID };
                    // The message and its source go in one object array because the thread pool
                    // passes only a single state object. MIP_MessageReceived_Thread unpacks them
                    // by position, so the order here must match.
                    ThreadPool.QueueUserWorkItem(MIP_MessageReceived_Thread, Parameters); 
                }
                // This check keeps the string building below from running unless trace logging is
                // on.
                if (Log.LogLevel == LogPriority.Trace)
                {
                    Log.LogEvent(LogPriority.Trace, "Internal MIPMessenger Message Received", "Properties: ServerID: " + ThisServerID.ToString() + Environment.NewLine +
                        "Message Filter: " + ThisMessageFilter + Environment.NewLine + 
                            "Source FQID = "  + (Source_FQID == null ? "" : Source_FQID.ToString()) + Environment.NewLine +
                                "Destination FQID = "  + (Destination_FQID == null ? "" : Destination_FQID.ToString()),
                                    MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                }
            }
            catch (Exception err)
            {
                Log.LogError(err, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name,false);
            }
            return null;
        }

        /// <summary>
        /// Runs on a thread-pool worker. MessageReceived is therefore raised off the platform
        /// thread, possibly on several threads at once, and handlers must be thread safe.
        /// </summary>
        private void MIP_MessageReceived_Thread(Object Msg)
        {
            object[] Parameters = Msg as object[]; 
            // Index 0 is the message and index 1 is the source FQID, matching the array built in
            // MIP_MessageReceived.
            VideoOS.Platform.Messaging.Message message = Parameters[0] as VideoOS.Platform.Messaging.Message;
            VideoOS.Platform.FQID Source_FQID = Parameters[1] as VideoOS.Platform.FQID;
            try
            {
                long Start = 0;
                // Start is taken only when the log level is above 3. The same condition guards the
                // duration below, so the two checks must stay in step or the time is measured from
                // zero.
                if (Log.LogLevel > LogPriority.Full)
                {
                    Start = DateTime.Now.Ticks;
                }
                // A null payload is only logged and processing continues. The deserialise step
                // below then throws and is caught, so MessageReceived is not raised for it.
                if (message.Data == null)
                {
                    Log.LogError("Received Message == NULL > " + ThisMessageFilter, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name,false); 
                }
                T m = default(T);

                // The receiving instance must use the same serializer choice as the sender. A
                // NetSerializer payload arrives as a MemoryStream, and a JSON payload as a string.
                if (NTSerializer != null)
                {
                    MemoryStream Stream = message.Data as MemoryStream;
                    // The stream is rewound because the sender leaves its position at the end
                    // after serialising.
                    Stream.Position = 0;
                    m = (T)NTSerializer.Deserialize(Stream);
                }
                else
                {
                    m = Utils.Deserialize<T>(message.Data.ToString());
                }

                // MessageReceived is null when there are no subscribers. The message is then
                // deserialised and discarded.
                if (MessageReceived != null)
                {
                    MessageReceived(this, new MIPMessageEventArgs<T>(m, Source_FQID));
                }
                if (Log.LogLevel > LogPriority.Full)
                {
                    var Dur = DateTime.Now.Ticks - Start;
                    Log.LogEvent(LogPriority.Full, "MIP Message Deserialisation:", "Processing Took " + new TimeSpan(Dur).TotalMilliseconds.ToString(), MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                }
            }
            catch (Exception err)
            {
                // A nested try is used because the payload may itself be null. In that case the
                // fallback logs only the original exception.
                try
                {
                    Log.LogError(ThisMessageFilter + ": " + err.ToString(), MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name,false);
                    Log.LogError((message.Data).ToString(), MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name,false);
                }
                catch (Exception )
                {
                    Log.LogError(err, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name,false);
                }
            }
        } 
        #endregion
        #region Send Messages

        /// <summary>
        /// Sends an Internal Message - optional endpoint fqid parameter to send to a specific endpoint
        /// </summary>
        /// <param name="message">The message object to serialize and send</param>
        /// <param name="Destination_Endpoint">Specific Endpoint to share the message with - this is an optimisation technique are is not required</param>
        public void SendMessage(T message, FQID Destination_Endpoint = null)
        {
            try
            {
                long Start = 0;
                if (Log.LogLevel > LogPriority.Full)
                {
                    Start = DateTime.Now.Ticks;
                }

                Message msg = null;
                if (NTSerializer != null)
                {
                    // The stream is left positioned at its end. The receiver rewinds it before
                    // reading.
                    MemoryStream Stream = new MemoryStream();
                    Stream.Position = 0;
                    NTSerializer.Serialize(Stream, message);
                    msg = new VideoOS.Platform.Messaging.Message(ThisMessageFilter, Stream);
                }
                else
                {
                    var m = Utils.Serialize(message);
                    msg = new VideoOS.Platform.Messaging.Message(ThisMessageFilter, m);
                }
                // The message and destination are packed into one object array for the thread-pool
                // state. SendMIPMessage reads them back by index, so the order must match.
                object[] Parameters = { msg, Destination_Endpoint };
                ThreadPool.QueueUserWorkItem(SendMIPMessage, Parameters);

                // The time measured here covers serialisation and queuing only, not the actual
                // transmission.
                if (Log.LogLevel > LogPriority.Full)
                {
                    var Dur = DateTime.Now.Ticks - Start;
                    Log.LogEvent(LogPriority.Full, "MIP Message Serialisation:", "Processing Took " + new TimeSpan(Dur).TotalMilliseconds.ToString(), MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                }

            }
            catch (Exception err)
            {
                Log.LogError(err, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name,false);
            }
        }

        /// <summary>
        /// Runs on a thread-pool worker. Failures here are only logged, so the caller of
        /// SendMessage never learns that a send failed.
        /// </summary>
        private void SendMIPMessage(Object SendThis)
        {
            try
            {
                object[] Parameters = SendThis as object[];
                Message message = Parameters[0] as Message;
                FQID Destination = Parameters[1] as FQID;


                if (MessageType == MIPMessagingType.MIP_Message_Communication_External)
                {
                    // If no communication object exists for the server, the manager is started
                    // once and the lookup is retried before the send is abandoned.
                    MessageCommunication MessageSenderObject = MessageCommunicationManager.Get(ThisServerID);
                    if (MessageSenderObject != null)
                    {
                        MessageSenderObject.TransmitMessage(message, Destination, null, SourceID);
                    }
                    else
                    {
                        MessageCommunicationManager.Start(ThisServerID);
                        MessageSenderObject = MessageCommunicationManager.Get(ThisServerID);
                        if (MessageSenderObject != null)
                        {
                            MessageSenderObject.TransmitMessage(message, Destination, null, SourceID);
                        }
                        else
                        {
                            Log.LogError("MessageCommunicationManager is null, Send Message Aborted", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name,false);
                        }
                    }
                }
                else
                { 
                    // Internal messages go through EnvironmentManager with SourceID as the sender.
                    // Receivers compare that value to filter out their own messages.
                    EnvironmentManager.Instance.SendMessage(message, Destination, SourceID);
                }
                if (Log.LogLevel == LogPriority.Trace)
                {
                    Log.LogEvent(LogPriority.Trace, "Internal MIPMessenger Message Sent", "Properties: ServerID: " + ThisServerID.ToString() + Environment.NewLine +
                            "Message Filter: " + ThisMessageFilter + " Message Type = " + MessageType.ToString() + Environment.NewLine + 
                                "Source FQID = "  + (SourceID == null ? "" : SourceID.ToString()) + Environment.NewLine +
                                    "Destination FQID = "  + (Destination == null ? "" : Destination.ToString()),
                                        MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                }
            }
            catch (Exception err)
            {
                Log.LogError(err, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name,false);
            }
        }
        #endregion 
    }
}
