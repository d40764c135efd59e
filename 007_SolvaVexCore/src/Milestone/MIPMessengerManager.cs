using SolvaVex.Core.Constructs;
using System;
using System.Collections.Generic;
using System.Reflection;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace SolvaVex.Core.Milestone
{
    /// <summary>
    /// Keeps every live messenger and starts one MessageCommunicationManager per server, so several
    /// messengers for one server share one start.
    /// </summary>
    public static class MIPMessengerManager
    {
        /// <summary>
        /// These lists are not locked; calls from more than one thread at a time can corrupt them.
        /// </summary>
        static List<MIPPluginMessenger> MIPMessengerList = new List<MIPPluginMessenger>();
        static List<ServerId> ServerIdList = new List<ServerId>();

        static MIPMessengerManager()
        {
            // Hooked by the static constructor; after Close unhooks it, the next registration
            // hooks it again.
            MessageCommunicationManager.ConnectionStateChangedEvent += MessageCommunicationManager_ConnectionStateChangedEvent;
        }

        public static event EventHandler<ConnectionStateChangedEventArgs> ConnectionChangedEvent;

        //--------------------------------------------------------------------------------
        //
        // Name        : Register_MIPMessenger()
        // Description : This function is registering MessageCommunicationManager for specific Server ID
        // Parameters
        //      _ThisMessenger : Object of "MIPPluginMessenger"
        // Returns     : N/A
        //--------------------------------------------------------------------------------
        public static void Register_MIPMessenger(MIPPluginMessenger _ThisMessenger)
        {
            try
            {
                // Removed first so that the handler is hooked once, also after Close unhooked it.
                MessageCommunicationManager.ConnectionStateChangedEvent -= MessageCommunicationManager_ConnectionStateChangedEvent;
                MessageCommunicationManager.ConnectionStateChangedEvent += MessageCommunicationManager_ConnectionStateChangedEvent;
                MIPMessengerList.Add(_ThisMessenger);
                // The messenger stays in the list even when starting communication for its server
                // fails, because that failure is logged inside and not rethrown.
                Register_MessageCommunicationManager(_ThisMessenger.ThisServerID);
            }
            catch (Exception exp)
            {
                Logger.Log.LogError(exp, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
        }
        //--------------------------------------------------------------------------------
        //
        // Name        : Remove_MIPMessenger()
        // Description : This function is removes the "MIPPluginMessenger" object
        // Parameters
        //      _ThisMessenger : Object of "MIPPluginMessenger"
        // Returns     : N/A
        //--------------------------------------------------------------------------------
        public static void Remove_MIPMessenger(MIPPluginMessenger _ThisMessenger)
        {
            try
            {
                if (MIPMessengerList.Contains(_ThisMessenger))
                {
                    MIPMessengerList.Remove(_ThisMessenger);
                }
            }
            catch (Exception exp)
            {
                Logger.Log.LogError(exp, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
        }
        //--------------------------------------------------------------------------------
        //
        // Name        : Close()
        // Description : This function is destroy all MIPPluginMessenger objects
        // Parameters  : N/A
        // Returns     : N/A
        //--------------------------------------------------------------------------------
        public static void Close()
        {
            try
            {
                // Unhooked first so that stopping the servers below does not raise connection
                // events to subscribers during shutdown.
                MessageCommunicationManager.ConnectionStateChangedEvent -= MessageCommunicationManager_ConnectionStateChangedEvent;

                for (int i = 0; i < MIPMessengerList.Count; i++)
                {
                    MIPMessengerList[i].Close();
                    // Nulling each slot before Clear is redundant but keeps the count stable while
                    // the loop runs.
                    MIPMessengerList[i] = null;
                }
                MIPMessengerList.Clear();
                for (int i = 0; i < ServerIdList.Count; i++)
                {
                    // Stop runs only for servers this class started; a server left out of the list
                    // stays running.
                    MessageCommunicationManager.Stop(ServerIdList[i]);
                }
                ServerIdList.Clear();
            }
            catch (Exception exp)
            {
                Logger.Log.LogError(exp, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
        }
        //--------------------------------------------------------------------------------
        //
        // Name        : ReStart_MessageCommunicationManager()
        // Description : This function is Stop & Start the MessageCommunicationManager for specific Server ID
        // Parameters
        //      ServerID : Server ID
        // Returns     : N/A
        //--------------------------------------------------------------------------------
        public static void ReStart_MessageCommunicationManager(ServerId ServerID)
        {
            try
            {
                // Stop errors are swallowed so the restart still goes ahead when the server was
                // never started or already stopped.
                try
                {
                    if (ServerIdList.Contains(ServerID))
                    {
                        // The ID must leave the list first, or Register would see it and skip
                        // Start.
                        ServerIdList.Remove(ServerID);
                    }
                    MessageCommunicationManager.Stop(ServerID);
                }
                catch (Exception) { }
                Register_MessageCommunicationManager(ServerID);
            }
            catch (Exception exp)
            {
                Logger.Log.LogError(exp, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
        }
        //--------------------------------------------------------------------------------
        //
        // Name        : Register_MessageCommunicationManager()
        // Description : This function is registering MessageCommunicationManager for specific Server ID
        // Parameters
        //      ServerID : Server ID
        // Returns     : N/A
        //--------------------------------------------------------------------------------
        private static void Register_MessageCommunicationManager(ServerId ServerID)
        {
            try
            {
                // The list acts as a guard, so Start runs at most once per server until Close or a
                // restart removes the ID.
                if (!ServerIdList.Contains(ServerID))
                {
                    // The ID is added after Start, so a Start that throws leaves it unlisted and
                    // the next registration tries again.
                    MessageCommunicationManager.Start(ServerID);
                    ServerIdList.Add(ServerID);
                }
            }
            catch (Exception exp)
            {
                Logger.Log.LogError(exp, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name, false);
            }
        }
        private static void MessageCommunicationManager_ConnectionStateChangedEvent(object sender, ConnectionStateChangedEventArgs connectionStateChangedEventArgs)
        {
            try
            {
                // Subscriber exceptions are swallowed below, so one failing handler cannot break
                // the SDK's event dispatch.
                if (ConnectionChangedEvent != null)
                {
                    ConnectionChangedEvent.Invoke(sender, connectionStateChangedEventArgs);
                }
            }
            catch (Exception) { }
        }
    }
}
