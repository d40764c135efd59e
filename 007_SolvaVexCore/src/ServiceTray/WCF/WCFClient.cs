/*
 * Client side of the tray link: sends status messages to the tray's WCF host over net.tcp. The
 * constructor runs ConnectToWCFHost on a background thread, which builds the channel and sets
 * CurrentStatus. SendStatus queues a message only while that status is Connected, and Sendmes
 * delivers it on a pool thread. A failed send calls Disconnect, which drops the factory and
 * channel and leaves the status Disconnected.
 */
using SolvaVex.Core.Constructs;
using SolvaVex.Core.Logger;
using System;
using System.Reflection;
using System.ServiceModel;
using System.Threading;

namespace SolvaVex.Core.ServiceTray.WCF
{
    public class WCFClient
    {
        #region Public Implementation

        /// <summary>
        /// Returns at once. Until the connect thread sets Connected, SendStatus drops or logs
        /// messages instead of sending them.
        /// </summary>
        public WCFClient(string _ServiceURI)
        {
            try
            {
                ServiceURI = _ServiceURI;

                ConnectThread = new Thread(ConnectToWCFHost);
                ConnectThread.IsBackground = true;
                ConnectThread.Start();
            }
            catch (Exception e)
            {
                Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
        }

        private void ConnectToWCFHost()
        {
            try
            {
                // Stops a second attempt from starting while one is still building the channel.
                // The flag is cleared after the try/catch, on success and on failure alike.
                if (TryingToConnect)
                {
                    return;
                }

                TryingToConnect = true;

                CurrentStatus = ConnectionStatus.Connecting;

                // Old channel references are dropped before a new factory is built.
                client = null;
                channelFactory = null;

                var epa = new EndpointAddress(ServiceURI);
                var timeout = new TimeSpan(0, 1, 0);
                var BEs = new NetTcpBinding();

                // Transport security with Windows credentials matches the host's binding in
                // WCFHost.StartTCPService; both sides must use the same security mode to talk.
                BEs.Security.Mode = SecurityMode.Transport;
                BEs.Security.Transport.ClientCredentialType = TcpClientCredentialType.Windows;
                // Message size and reader quotas are all at int.MaxValue, their maximum, so large
                // icon byte arrays are not rejected.
                BEs.MaxReceivedMessageSize = int.MaxValue;
                BEs.ReaderQuotas.MaxArrayLength = int.MaxValue;
                BEs.ReaderQuotas.MaxBytesPerRead = int.MaxValue;
                BEs.ReaderQuotas.MaxStringContentLength = int.MaxValue;
                BEs.ReaderQuotas.MaxDepth = int.MaxValue;

                // Mono has no reliable session on net.tcp (ReliableSession is null there).
                if (BEs.ReliableSession != null)
                {
                    BEs.ReliableSession.Enabled = true;
                    BEs.ReliableSession.InactivityTimeout = timeout;
                    BEs.ReliableSession.Ordered = false;
                }

                channelFactory = new ChannelFactory<IServiceTrayIcon>(BEs);
                // CreateChannel only builds the proxy. The connection is opened by the first call
                // on it, which here is CanConnect.
                client = channelFactory.CreateChannel(epa);

                Log.LogEvent(LogPriority.Intermediate, "WCF Client Channel Created", "Channel state = " + channelFactory.State.ToString(), MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);

                // The result of this call alone decides between Connected and Disconnected. An
                // exception from it lands in the catch below.
                if (client.CanConnect())
                {
                    CurrentStatus = ConnectionStatus.Connected;
                    Log.LogEvent(LogPriority.Normal, "WCF Client Channel Created", "Client Connection Verified", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                }
                else
                {
                    CurrentStatus = ConnectionStatus.Disconnected;
                }
            }
            catch (Exception)
            {
                // Any failure while building or checking the channel ends here as Disconnected,
                // logged as an event rather than an error.
                CurrentStatus = ConnectionStatus.Disconnected;
                Log.LogEvent(LogPriority.Intermediate, "WCF Client Channel Error:", "Could not send Status Message", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }

            TryingToConnect = false;
        }

        public void Disconnect()
        {
            try
            {
                // While Disconnecting, SendStatus ignores new messages without logging, for as
                // long as teardown runs.
                CurrentStatus = ConnectionStatus.Disconnecting;

                if (ConnectThread != null)
                {
                    // Waits at most one second for a connect attempt still in progress, then drops
                    // the thread reference even if the thread is still running.
                    ConnectThread.Join(1000);
                    ConnectThread = null;
                }

                if (channelFactory != null)
                {
                    // Close, then Abort. If Close throws, the catch below aborts and clears the
                    // references instead.
                    channelFactory.Close();
                    channelFactory.Abort();
                }

                channelFactory = null;
                client = null;
            }
            catch (Exception e)
            {
                Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);

                try
                {
                    if (channelFactory != null)
                    {
                        channelFactory.Abort();
                    }
                    channelFactory = null;
                    client = null;
                }
                catch
                {
                    channelFactory = null;
                    client = null;
                }
            }

            // Reached after either path, so the client ends Disconnected.
            CurrentStatus = ConnectionStatus.Disconnected;
        }

        public void SendStatus(StatusMessage StatusMes)
        {
            try
            {
                // Only Connected sends. Connecting and Disconnecting drop the message with no log
                // entry; Disconnected logs an error.
                if (CurrentStatus == ConnectionStatus.Connected)
                {
                    // The lock covers only the queueing; the Sendmes calls run on pool threads and
                    // can overlap.
                    lock (SendLock)
                    {
                        ThreadPool.QueueUserWorkItem(Sendmes, StatusMes);
                    }
                }
                else if (CurrentStatus == ConnectionStatus.Disconnected)
                {
                    Log.LogError("Could not Send Status to Tray", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                }
            }
            catch (Exception e)
            {
                Log.LogError(e, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
        }

        private void Sendmes(object mes)
        {
            Sending = true;
            try
            {
                StatusMessage StatusMes = mes as StatusMessage;

                client.SubmitStatusMessage(StatusMes);
            }
            catch (Exception)
            {
                // A failed send marks the client Disconnecting, and Disconnect then releases the
                // channel and leaves the client Disconnected, so later SendStatus calls only log
                // errors.
                CurrentStatus = ConnectionStatus.Disconnecting;
                Log.LogEvent(LogPriority.Intermediate, "WCF Client Channel Fault:", "Could not send Status Message", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
                Disconnect();
            }
            Sending = false;
        }
        #endregion Public Implementation

        #region Private Vars

        private ChannelFactory<IServiceTrayIcon> channelFactory;
        private ConnectionStatus CurrentStatus = ConnectionStatus.Disconnected;
        private IServiceTrayIcon client;
        private string ServiceURI;
        private Thread ConnectThread;
        private bool TryingToConnect;
        private bool Sending;

        private object SendLock = new object();

        #endregion Private Vars
    }
}
