/*
 * Reply model returned by both GetTicketInformation and GetAutoUpdateInformation. Its result lists
 * container types, containers and tickets, and each ticket carries its own licenses.
 */
using Newtonsoft.Json;

namespace Zenlelio.WELVIREL.Suite.CodeMeterApi.Gateway;

//Gateway: https://www.wibu.com/developer-portal/post/gateway-request-ticketinformation.html

public class JsonTicketInformation : JsonMessage
{
    [JsonProperty("result")]
    public JsonTicketInformationResult Result { get; set; }
	
    public class JsonTicketInformationResult
    {

        [JsonProperty("cmcontainertypes")]
        public JsonCmContainerType[] CmContainerTypes { get; set; }
        [JsonProperty("cmcontainers")]
        public JsonCmContainer[] CmContainers { get; set; }
        [JsonProperty("tickets")]
        public JsonTicket[] Tickets { get; set; }
    }
}
