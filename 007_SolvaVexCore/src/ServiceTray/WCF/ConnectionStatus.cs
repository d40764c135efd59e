/*
 * Defines four connection states, two in progress and two settled.
 */
using System.ServiceProcess;
using System.Runtime.Remoting;
using System.ServiceModel;



namespace SolvaVex.Core.ServiceTray.WCF
{
    public enum ConnectionStatus
    {
        Connecting,
        Disconnecting,
        Connected,
        Disconnected
    }
}
