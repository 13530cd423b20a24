/*
 * A ticket with a read-only Id and a status that callers may change.
 */
using Zenlelio.WELVIREL.Suite.Common;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface ICodeMeterTicketEntry
    {
        string Id { get; }
        CodeMeterTicketStatus TicketStatus { get; set; }

    }
}
