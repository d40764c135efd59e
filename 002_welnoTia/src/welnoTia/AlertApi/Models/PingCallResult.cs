/*
 * Ping reply carrying a result message beside the inherited ErrorModel fields.
 */
namespace welnoTia.AlertApi.Models
{
    public class PingCallResult : ErrorModel
    {
        public PingCallResult()
        {
        }

        public string ResultMsg { get; set; } 
    }
}
