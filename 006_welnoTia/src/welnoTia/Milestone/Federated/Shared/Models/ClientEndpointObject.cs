/*
 * Client hub address, which defaults to Defaults.ClientHubUrl when an instance is created.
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
