/*
 * Holds the server hub address, copied from Defaults.ServerHubAddress at construction.
 */
namespace welnoTia.Milestone.Federated.Shared.Models
{
    public class ServiceEndpointObject
    {
        public ServiceEndpointObject()
        {
            ServerAddress = Defaults.ServerHubAddress;
        }

        public string ServerAddress { get; set; }
    }
}
