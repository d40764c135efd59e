/*
 * Describes one marked region on a frame by an id and a rectangle of x, y, width and height, all
 * integers; ToJson writes it as indented JSON.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace welnoTia.AlertApi.Models
{
    [DataContract()]
    public class Indicator
    {
        /// <summary>
        /// Sets every value to zero, as the int defaults already would; no range or sign check
        /// applies to any of them.
        /// </summary>
        public Indicator()
        {
            id = 0;
            x = 0;
            y = 0;
            width = 0;
            height = 0;
        }

        [DataMember()]
        public int id { get; set; }

        [DataMember()]
        public int x { get; set; }

        [DataMember()]
        public int y { get; set; }

        [DataMember()]
        public int width { get; set; }

        [DataMember()]
        public int height { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    }
}
