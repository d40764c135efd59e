/*
 * Result of an alert subscription call: the inherited ErrorModel fields plus a ToJson method that
 * writes indented JSON.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace welnoTia.AlertApi.Models
{
    [DataContract()]
    public class SubscribeToAlertsResult : ErrorModel
    {
        public SubscribeToAlertsResult()
        {
            
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        } 
    }
}
