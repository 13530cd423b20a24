/*
 * Reply returned by DoActivation, DoAutoUpdate and GetLicenseInformationFile. result carries
 * content as a string, with separate length and md5 fields.
 */
using Newtonsoft.Json;

namespace Zenlelio.WELVIREL.Suite.CodeMeterApi.Gateway;

public class JsonUpdate : JsonMessage
{
    [JsonProperty("result")]
    public JsonUpdateResult Result { get; set; }

    public class JsonUpdateResult
    {
        [JsonProperty("content")]
        public string Content { get; set; }
        [JsonProperty("length")]
        public uint Length { get; set; }
        [JsonProperty("md5")]
        public string Md5 { get; set; }
    }
}
