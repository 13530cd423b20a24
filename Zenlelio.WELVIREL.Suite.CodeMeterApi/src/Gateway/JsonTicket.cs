/*
 * One ticket from an information reply: its id, its licenses, and a tempblocked flag.
 */
using Newtonsoft.Json;

namespace Zenlelio.WELVIREL.Suite.CodeMeterApi.Gateway;

public class JsonTicket
{
    [JsonProperty("id")]
    public string Id { get; set; }
    [JsonProperty("licenses")]
    public JsonLicense[] Licenses { get; set; }
    [JsonProperty("tempblocked")]
    public bool TempBlocked { get; set; }
}
