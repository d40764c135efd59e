/*
 * Holds the client hub address, copied from Defaults.ClientHubUrl at construction.
 */
namespace welnoTia.Milestone.Federated.Shared.Models
{
    public class ClientEndpointObject
    {
        public ClientEndpointObject()
        {
            ServerAddress = Defaults.ClientHubUrl;
        }

        public string ServerAddress { get; set; }
    }
}
