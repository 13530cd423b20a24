/*
 * Declares operations on a ticket container: checking ticket state, refreshing and adding tickets,
 * updating licenses, listing container IDs and signalling TicketsUpdated.
 */
using System;
using System.Collections.Generic;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface ICodeMeterGatewayServiceContract
    {
        event EventHandler TicketsUpdated;

        ICodeMeterTicketContainer TicketContainer { get; }
        bool IsCodemeterAvailable { get; }
        string LicenseCenterTicketUrlPart { get; }
        string ManageAllLicensesUrl { get; }

        void CheckLicenseTicketState(ICodeMeterTicketEntry entry);
        /// <summary>
        /// Unlike the overload above, this takes a key and returns a ticket entry instead of acting
        /// on an entry the caller already holds.
        /// </summary>
        ICodeMeterTicketEntry CheckLicenseTicketState(string entryKey);
        void RefreshTicket(ICodeMeterTicketEntry ticket);
        bool UpdateLicenses(bool force);
        void Initialize();
        void AddTicket(ICodeMeterTicketEntry entry);
        IEnumerable<string> GetAllContainerIds();
    }
}
