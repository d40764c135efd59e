/*
 * Holds login details for a server: address preset from Defaults.MilestoneServerAddress, AD
 * authentication off, and user name and password null until set.
 */
namespace welnoTia.Milestone.Federated.Shared.Models
{
    public class MilestoneLoginObject
    {   
        public MilestoneLoginObject() 
        {
            ServerAddress = Defaults.MilestoneServerAddress;
            ADUserAuth = false;  
        }

        public string ServerAddress { get; set; }

        public bool ADUserAuth { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; } 
    }
}
