/*
 * Holds a mutable list of ticket entries together with the time it was last updated.
 */
using System;
using System.Collections.Generic;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface ICodeMeterTicketContainer
    {
        public DateTime LastUpdated { get; set; }
        public IList<ICodeMeterTicketEntry> Tickets { get; set; }

    }
}
