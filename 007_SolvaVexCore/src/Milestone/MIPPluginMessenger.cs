/*
 * Wraps Milestone MIP messaging for one server and one message filter. Each constructor records
 * the server ID and registers this object with MIPMessengerManager, which starts that server's
 * MessageCommunicationManager once per server ID. For Bi_Directional messengers it then hooks a
 * receiver: on the server's MessageCommunication for external messaging, or on the local
 * environment for internal messaging. Incoming messages are queued to the thread pool and raised
 * through MessageReceived. Outgoing payloads are wrapped in a Message whose id is the filter
 * string. Close undoes the receiver hook, and MIPMessengerManager.Close calls it for every
 * registered messenger.
 */
using SolvaVex.Core.Constructs;
using System;
using System.Reflection;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;
namespace SolvaVex.Core.Milestone
{
    public class MIPPluginMessenger
    {
        public event EventHandler<MessageEventArgs> MessageReceived;
        /// <summary>
        /// This is set before Register_MIPMessenger runs because that call reads it to start the
        /// server's communication manager.
        /// </summary>
        public ServerId ThisServerID = null;

        /// <summary>
        /// This one string is both the id that incoming messages are filtered on and the id given
        /// to every message this object sends.
        /// </summary>
        private string ThisMessageFilter = "";
        private MIPMessagingType MessageType = MIPMessagingType.MIP_Messaging_Internal;
        private MIPMessagingDirection MessageDirection = MIPMessagingDirection.Bi_Directional;
        /// <summary>
        /// This is only set on the external path, so unregistering reaches the same
        /// MessageCommunication instance that the filter was registered on.
        /// </summary>
        private MessageCommunication MessageReceiverObject;
        /// <summary>
        /// Holds the token returned by either registration call; Un_RegisterEventHandlers hands it
        /// back to undo that registration.
        /// </summary>
        private Object MessageCommunicationObject;

        public MIPPluginMessenger(FQID ServerFQID, string MessageFilter, MIPMessagingType CommunicationType, MIPMessagingDirection Direction)
        {
            try
            {
                // A null ServerFQID throws here before registration; the exception is caught and
                // logged, leaving the messenger unregistered with no receiver.
                ThisServerID = ServerFQID.ServerId;
                MIPMessengerManager.Register_MIPMessenger(this);
                MessageDirection = Direction;
                MessageType = CommunicationType;
                ThisMessageFilter = MessageFilter;

                // Only Bi_Directional messengers listen; with any other direction the object can
                // only send.
                if (MessageDirection == MIPMessagingDirection.Bi_Directional)
                {
                    RegisterEventHandlers();
                }
            }
            catch (Exception exp)
            {
                Logger.Log.LogError(exp, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
        }
        public MIPPluginMessenger(string MessageFilter, MIPMessagingType CommunicationType, MIPMessagingDirection Direction)
        {
            try
            {
                // Uses the master site's server, so messages go through the top-level site's
                // communication manager.
                ThisServerID = EnvironmentManager.Instance.MasterSite.ServerId;
                MIPMessengerManager.Register_MIPMessenger(this);
                MessageDirection = Direction;
                MessageType = CommunicationType;
                ThisMessageFilter = MessageFilter;

                if (MessageDirection == MIPMessagingDirection.Bi_Directional)
                {
                    RegisterEventHandlers();
                }
            }
            catch (Exception exp)
            {
                Logger.Log.LogError(exp, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
        }
        public void Close()
        {
            // The same check as the constructor, so only a hooked receiver is unhooked. This
            // object stays in the manager's list until Remove_MIPMessenger is called.
            if (MessageDirection == MIPMessagingDirection.Bi_Directional)
            {
                Un_RegisterEventHandlers();
            }
        }
        private void RegisterEventHandlers()
        {
            try
            {
                if (MessageType == MIPMessagingType.MIP_Message_Communication_External)
                {
                    // Get returns the manager that the constructor's registration started for
                    // ThisServerID.
                    MessageReceiverObject = MessageCommunicationManager.Get(ThisServerID);
                    MessageCommunicationObject = MessageReceiverObject.RegisterCommunicationFilter(MIP_MessageReceived, new CommunicationIdFilter(ThisMessageFilter));
                }
                else
                {
                    MessageCommunicationObject = EnvironmentManager.Instance.RegisterReceiver(new MessageReceiver(MIP_MessageReceived), new MessageIdFilter(ThisMessageFilter));
                }
            }
            catch (Exception exp)
            {
                Logger.Log.LogError(exp, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
        }
        private void Un_RegisterEventHandlers()
        {
            try
            {
                if (MessageType == MIPMessagingType.MIP_Message_Communication_External)
                {
                    // If RegisterEventHandlers threw earlier, the fields are still null; the
                    // resulting exception is caught and logged here.
                    MessageReceiverObject.UnRegisterCommunicationFilter(MessageCommunicationObject);
                }
                else
                {
                    EnvironmentManager.Instance.UnRegisterReceiver(MessageCommunicationObject);
                }
            }
            catch (Exception exp)
            {
                Logger.Log.LogError(exp, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
        }
        /// <summary>
        /// Queues the work so the SDK callback returns at once. Handlers then run on pool threads,
        /// so two messages may be handled in any order or at the same time. Returns null because no
        /// reply is given.
        /// </summary>
        private object MIP_MessageReceived(Message message, FQID Destination_FQID, FQID Source_FQID)
        {
            try
            {
                if (message != null)
                {
                    System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(MIP_MessageReceived_Thread), message);
                }
            }
            catch (Exception exp)
            {
                Logger.Log.LogError(exp, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
            return null;
        }
        private void MIP_MessageReceived_Thread(Object message)
        {
            try
            {
                // The cast yields null for anything that is not a Message. Only Message objects
                // are queued, though.
                Message _message = message as Message;
                // With no subscriber the message is dropped.
                if (MessageReceived != null)
                    MessageReceived.Invoke(this, new MessageEventArgs(_message));
            }
            catch (Exception exp)
            {
                Logger.Log.LogError(exp, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
        }
        /// <summary>
        /// A null destination is passed straight to the SDK, which leaves the routing choice to
        /// it.
        /// </summary>
        public void SendMessage(string message, FQID Destination_Endpoint = null)
        {
            try
            {
                // Receivers registered with the same filter string match this message's id and get
                // it.
                Message messageRequest = new Message(ThisMessageFilter, message);
                SendMIPMessage(messageRequest, Destination_Endpoint);
            }
            catch (Exception exp)
            {
                Logger.Log.LogError(exp, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
        }
        /// <summary>
        /// Used for non-string payloads. A string argument binds to the string overload instead.
        /// </summary>
        public void SendMessage(Object message, FQID Destination_Endpoint = null)
        {
            try
            {
                Message messageRequest = new Message(ThisMessageFilter, message);
                SendMIPMessage(messageRequest, Destination_Endpoint);
            }
            catch (Exception exp)
            {
                Logger.Log.LogError(exp, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
        }
        /// <summary>
        /// Failures are logged and not rethrown, so neither SendMessage overload tells the caller
        /// whether the transmit worked.
        /// </summary>
        private void SendMIPMessage(Message messageRequest, FQID Destination_Endpoint = null)
        {
            try
            {
                // External messages go through the server's communication manager, internal ones
                // through the local environment, as the receivers register.
                if (MessageType == MIPMessagingType.MIP_Message_Communication_External)
                    MessageCommunicationManager.Get(ThisServerID).TransmitMessage(messageRequest, Destination_Endpoint, null, null);
                else
                    EnvironmentManager.Instance.SendMessage(messageRequest, Destination_Endpoint);
            }
            catch (Exception exp)
            {
                Logger.Log.LogError(exp, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
        }
    }
}
