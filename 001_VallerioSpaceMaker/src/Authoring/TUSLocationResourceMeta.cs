/*
 * File name and byte length sent when asking the service for a TUS upload location; the
 * constructor sets both.
 */
using Newtonsoft.Json;

namespace Vallerio.SpaceMaker.Authoring
{
    public class TUSLocationResourceMeta
    {
        [JsonProperty("filename")]
        public string filename;
        [JsonProperty("length")]
        public long length;

        public TUSLocationResourceMeta(string filename, long length)
        {
            this.filename = filename;
            this.length = length;
        }
    }
}
