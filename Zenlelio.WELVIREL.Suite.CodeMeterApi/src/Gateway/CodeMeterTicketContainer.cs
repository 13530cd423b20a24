/*
 * Serializable root of the ticket file: an update time and the ticket list, which starts empty
 * rather than null.
 */
using System;
using System.Collections.Generic;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.CodeMeterApi.Gateway
{
    public class CodeMeterTicketContainer : ICodeMeterTicketContainer
    {
        public DateTime LastUpdated { get; set; }
        public IList<ICodeMeterTicketEntry> Tickets { get; set; } = [];
    }
}
