/*
 * Reply whose result holds only a status string, next to the inherited returnmessage.
 */
using Newtonsoft.Json;

namespace Zenlelio.WELVIREL.Suite.CodeMeterApi.Gateway;

public class JsonStatus : JsonMessage
{
    [JsonProperty("result")]
    public JsonStatusResult Result { get; set; }

    public class JsonStatusResult
    {
        [JsonProperty("status")]
        public string Status { get; set; }
    }

}
