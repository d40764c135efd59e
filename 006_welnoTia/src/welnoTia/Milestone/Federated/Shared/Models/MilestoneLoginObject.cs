/*
 * Login details for a Milestone server. Construction sets the default server address and turns AD
 * user authentication off, leaving UserName and Password null.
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
