/*
 * Container record read from license central JSON under lowercase names, with helpers that
 * classify it by CmActId. Exactly "1000" is a dongle, a leading "2" is a CmAct license and a
 * leading "3" is a cloud container. Each helper requires CmActId to be non-null.
 */
using Newtonsoft.Json;

namespace Zenlelio.WELVIREL.Suite.CodeMeterApi
{
    public class JsonCmContainer
    {
        [JsonProperty("cmserial")]
        public string? CmSerial { get; set; }

        [JsonProperty("firmcode")]
        public uint FirmCode { get; set; }

        [JsonProperty("cmactid")]
        public string? CmActId { get; set; }

        [JsonProperty("hostname")]
        public string? HostName { get; set; }

        [JsonProperty("hostid")]
        public string? HostId { get; set; }

        [JsonProperty("restorable")]
        public bool Restorable { get; set; }

        public bool IsDongle()
        {
            return CmActId!.Equals("1000");
        }

        public bool IsCmActLicense()
        {
            return CmActId!.StartsWith("2");
        }

        public bool IsCloud()
        {
            return CmActId!.StartsWith("3");
        }
    }
}
