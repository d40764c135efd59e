/*
 * WCF service contract exposing two operations: submitting a StatusMessage and asking whether a
 * connection can be made.
 */
using System.Net.Sockets;
using Newtonsoft.Json;
using System.ServiceModel;

namespace SolvaVex.Core.ServiceTray.WCF
{
    [ServiceContract()]
    public interface IServiceTrayIcon
    {
        [OperationContract]
        void SubmitStatusMessage(StatusMessage Message);

        [OperationContract]
        bool CanConnect();
    }
}
