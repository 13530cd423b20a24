/*
 * One stored ticket, holding its id and its status, serialized as part of the ticket file.
 */
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.CodeMeterApi.Gateway
{
    public class CodeMeterTicketEntry : ICodeMeterTicketEntry
    {
        public string? Id { get; set; }
        public CodeMeterTicketStatus TicketStatus { get; set; }
    }
}
