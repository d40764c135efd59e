/*
 * Result type for a manager call that adds only a ToJson method, writing the object as indented
 * JSON, to the ErrorModel it inherits.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace welnoTia.AlertApi.Models
{
    [DataContract()]
    public class ManagerCallResult : ErrorModel
    {
        public ManagerCallResult()
        {
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }
}
