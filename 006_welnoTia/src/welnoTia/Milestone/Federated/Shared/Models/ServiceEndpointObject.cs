/*
 * Server hub address, which defaults to Defaults.ServerHubAddress when an instance is created.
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
