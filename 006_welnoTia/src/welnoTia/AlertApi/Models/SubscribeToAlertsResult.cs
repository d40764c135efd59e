/*
 * Result type that adds nothing to ErrorModel except a ToJson helper, which writes the whole
 * object as indented JSON through Json.NET.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace welnoTia.AlertApi.Models
{
    [DataContract]
    public class SubscribeToAlertsResult : ErrorModel
    {
        public SubscribeToAlertsResult()
        {

        }

        public string ToJson()
        {
            var JsonSerializerSettings = new JsonSerializerSettings() { Formatting = Formatting.Indented };
            return JsonConvert.SerializeObject(this, JsonSerializerSettings);
        }
    }
}
