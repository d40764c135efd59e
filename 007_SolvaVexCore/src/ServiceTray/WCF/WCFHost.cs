/*
 * Hosts the ServiceTrayIcon WCF service on a net.tcp address and passes its static StatusEvent on
 * as the instance event StatusMessageReceived. The constructor opens the host synchronously
 * through StartTCPService, which logs any failure and leaves SRVHost null instead of throwing.
 * Close detaches the relay and shuts the host down.
 */
using SolvaVex.Core.Constructs;
using SolvaVex.Core.Logger;
using System;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace SolvaVex.Core.ServiceTray.WCF
{
    public class WCFHost
    {
        #region Events

        public event EventHandler<StatusMessage> StatusMessageReceived;

        #endregion Events

        #region Constructor

        /// <summary>
        /// Construction does not fail when the service cannot start; SRVHost stays null, no
        /// messages arrive, and only the log shows the cause.
        /// </summary>
        public WCFHost(string _ServiceURI)
        {
            ServiceURI = _ServiceURI;

            Log.LogEvent(LogPriority.Intermediate, "Service Tray WCF Host", "Starting Service Tray Host", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);

            StartTCPService();
        }

        public void Close()
        {
            Log.LogEvent(LogPriority.Intermediate, "Service Tray WCF Host", "Disconnecting. Please wait ...", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            // Detached first so no message is relayed while the host is closing.
            ServiceTrayIcon.StatusEvent -= ServiceTrayIcon_StatusEvent;
            try
            {
                // Close ends the host gracefully and Abort then releases anything left. If opening
                // had failed, SRVHost is null, so both calls throw and the inner catch just clears
                // the field; the finally logs in every case.
                SRVHost.Close();

                SRVHost.Abort();
                SRVHost = null;
            }
            catch (Exception)
            {
                try
                {
                    SRVHost.Abort();
                    SRVHost = null;
                }
                catch
                {
                    SRVHost = null;
                }
            }
            finally
            {
                Log.LogEvent(LogPriority.Intermediate, "Service Tray WCF Host", "Service Stopped", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
        }

        #endregion Constructor

        #region Private Implementation

        private void StartTCPService()
        {
            SRVHost = null;

            try
            {
                // Ten minutes of inactivity before the reliable session is dropped, on platforms
                // where reliable sessions exist.
                var timeout = new TimeSpan(0, 10, 0);

                var baseAddress = new Uri(ServiceURI);
                // The service type is passed, not an instance, so WCF creates the ServiceTrayIcon
                // objects and this host reaches them only through the static StatusEvent.
                SRVHost = new ServiceHost(typeof(ServiceTrayIcon), baseAddress);

                var BEs = new NetTcpBinding();

                BEs.Security.Mode = SecurityMode.Transport;
                BEs.Security.Transport.ClientCredentialType = TcpClientCredentialType.Windows;
                // Quotas at int.MaxValue match the client, so large status messages carrying icon
                // bytes are accepted.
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

                // Enables metadata for the service. On Mono only the behavior is added, with no
                // mex endpoint.
                var mex = new ServiceMetadataBehavior();

                SRVHost.Description.Behaviors.Add(mex);
                // Metadata exchange endpoint at the relative address "mex" under the base address.
                // Mono cannot share the service's port with the mex endpoint.
                if (Type.GetType("Mono.Runtime") == null)
                {
                    SRVHost.AddServiceEndpoint(typeof(IMetadataExchange), MetadataExchangeBindings.CreateMexTcpBinding(), "mex");
                }
                // ServiceURI is both the base address and the endpoint address, so the endpoint
                // listens at the base URI itself.
                SRVHost.AddServiceEndpoint(typeof(IServiceTrayIcon), BEs, ServiceURI);

                // StatusEvent is static on ServiceTrayIcon, so the handler is attached before Open
                // to catch the first call, and removed again when the host closes or fails to open.
                ServiceTrayIcon.StatusEvent += ServiceTrayIcon_StatusEvent;

                SRVHost.Open();

                Log.LogEvent(LogPriority.Intermediate, "Service Tray WCF Host", "Service is Running as >> " + ServiceURI, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
            catch (Exception e)
            {
                // Undoes the subscription so a host that failed to open leaves no handler on the
                // static event.
                ServiceTrayIcon.StatusEvent -= ServiceTrayIcon_StatusEvent;
                SRVHost = null;
                Log.LogError("Service can not be started as >> [" + ServiceURI + "] " + Environment.NewLine + "Error Message [" + e.Message + "]", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
        }

        private void ServiceTrayIcon_StatusEvent(object sender, StatusMessage e)
        {
            try
            {
                // Invoked without a null check. With no subscriber the call throws and the catch
                // logs it, so that message is dropped.
                StatusMessageReceived(sender, e);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            }
        }
        #endregion Private Implementation

        #region Private Vars

        private string ServiceURI;
        private ServiceHost SRVHost;

        #endregion Private Vars
    }
}
