/*
 * Result of a ping call: ErrorModel's fields plus one message string.
 */
namespace welnoTia.AlertApi.Models
{
    public class PingCallResult : ErrorModel
    {
        public PingCallResult()
        { }

        public string ResultMsg { get; set; }
    }
}
