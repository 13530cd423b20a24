/*
 * Declares ticket activation, ID checks, refreshing one or all tickets, and opening external
 * ticket or license management, with flags for an ongoing refresh or activation and
 * property-change notification.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface ICodeMeterTicketInfoServiceContract : INotifyPropertyChanged
    {
        /// <summary>
        /// wasSuccessful is true when the ticket was added to the ticket container.
        /// </summary>
        Task<(ICodeMeterTicketEntry ticket, bool wasSuccessful)> ActivateAsync(string ticketId);
        Task<bool> GetIsWibuTicketIdAsync(string id, bool forceOffline);
        
        Task RefreshTicketAsync(ICodeMeterTicketEntry ticket);
        Task RefreshAllTicketsAsync();

        void ShowExternalTicketManagement(ICodeMeterTicketEntry ticket);
        void ShowExternalLicenseManagement();

        /// <summary>
        /// IsRefreshing and IsActivatingTicket are separate flags, so a refresh and an activation
        /// are reported independently.
        /// </summary>
        bool IsRefreshing { get; }
        bool IsActivatingTicket { get; }
        IEnumerable<ICodeMeterTicketEntry> Tickets { get; }
    }
}
