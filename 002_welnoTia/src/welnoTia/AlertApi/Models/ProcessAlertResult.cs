/*
 * Result of processing an alert: the inherited ErrorModel fields plus a ToJson method that
 * serializes the object as indented JSON.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace welnoTia.AlertApi.Models
{
    [DataContract()]
    public class ProcessAlertResult : ErrorModel
    {
        public ProcessAlertResult()
        {
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }
}
