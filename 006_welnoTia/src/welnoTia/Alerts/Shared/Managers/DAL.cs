/*
 * Holds only a reference to the MasterManager passed in and has no other members.
 */
namespace welnoTia.Alerts.Shared.Managers
{


    
    public class DAL
    {
        private MasterManager master;
        

        public DAL(MasterManager _master)
        {
            this.master = _master;
        }
    }
}
