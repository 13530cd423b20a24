/*
 * Handles CodeMeter tickets through the gateway service: it activates a ticket by id, refreshes
 * one ticket or all of them, checks the format of a ticket id and opens license-center pages in
 * the default browser. Two long-backed flags, read and written through interlocked helpers, guard
 * the work; a call that finds its flag set throws InvalidOperationException, and the finally block
 * always clears the flag again. Gateway calls run on the thread pool through Task.Run. Tickets
 * reads straight through to the gateway's ticket container rather than holding a copy.
 */
using System.ComponentModel.Composition;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.Models.Services.CodeMeter;

[Export(typeof(ICodeMeterTicketInfoServiceContract))]
internal class CodeMeterTicketInfoService : NotifyPropertyChanged, ICodeMeterTicketInfoServiceContract
{

    private readonly ICodeMeterGatewayServiceContract _CodeMeterGatewayService;
    private readonly IDefaultApplicationLauncherServiceContract _DefaultApplicationLauncher;
    /// <summary>
    /// Zero means false and any other value means true. This one flag is shared by both refresh
    /// methods, so a single-ticket refresh and a full refresh block each other.
    /// </summary>
    private long _IsRefreshing = 0;
    /// <summary>
    /// Same encoding as _IsRefreshing; it guards ActivateAsync alone.
    /// </summary>
    private long _IsActivatingTicket = 0;

    private readonly ILogger<CodeMeterTicketInfoService> _Logger;

    [ImportingConstructor]
    public CodeMeterTicketInfoService(
        [Import] ICodeMeterGatewayServiceContract codeMeterGatewayService,
        [Import] IDefaultApplicationLauncherServiceContract defaultApplicationLauncher,
        [Import] ILoggerFactory loggerFactory)
    {
        ArgumentNullException.ThrowIfNull(loggerFactory);

        _CodeMeterGatewayService = codeMeterGatewayService ?? throw new ArgumentNullException(nameof(codeMeterGatewayService));
        _DefaultApplicationLauncher = defaultApplicationLauncher ?? throw new ArgumentNullException(nameof(defaultApplicationLauncher));
        _Logger = new Logger<CodeMeterTicketInfoService>(loggerFactory);

        _Logger.LogTrace("Service is started");
    }

    public async Task<(ICodeMeterTicketEntry ticket, bool wasSuccessful)> ActivateAsync(string ticketId)
    {
        _Logger.LogInformation("Activating new ticket {ticket}", ticketId);
        try
        {
            // A second activation while one is running throws to its caller instead of waiting.
            if (IsActivatingTicket)
            {
                _Logger.LogError("Waiting for running ticket activation to finish");
                throw new InvalidOperationException();
            }

            IsActivatingTicket = true;

            // The ticket is returned even when its state is not Ok, so the caller can show why
            // activation failed.
            var ticket = await Task.Run(() => _CodeMeterGatewayService.CheckLicenseTicketState(ticketId)).ConfigureAwait(false);

            // Only tickets in a valid (Ok) state not already in the container are added; a
            // known ticket id returns false even with a valid state. TicketContainer is assumed
            // non-null here.
            if (ticket.TicketStatus == CodeMeterTicketStatus.Ok
                && _CodeMeterGatewayService.TicketContainer!.Tickets.All(x => x.Id != ticketId)) // Check this does not duplicate an existing ticket
            {
                _CodeMeterGatewayService.AddTicket(ticket);

                _Logger.LogInformation("Ticket activation for ticket {ticket} succeeded", ticketId);

                // Raised only after AddTicket, so listeners re-read Tickets once it contains the
                // new entry.
                OnPropertyChanged(nameof(Tickets));

                return (ticket, true);
            }
            else
            {
                _Logger.LogInformation("Ticket activation for ticket {ticket} failed with state {state}", ticketId, ticket.TicketStatus);
                return (ticket, false);
            }
        }
        finally
        {
            IsActivatingTicket = false;
        }
    }

    /// <summary>
    /// Accepts exactly five groups of five arbitrary characters joined by hyphens across the whole
    /// string, for example "ABCDE-12345-FGHIJ-KLMNO-PQRST"; four groups or a six-character group
    /// fail. The match runs synchronously and is wrapped in a completed task.
    /// </summary>
    public async Task<bool> GetIsWibuTicketIdAsync(string id, bool forceOffline)
    {
        //https://www.wibu.com/support/user/knowledge-base/articles/how-do-i-check-the-format-of-a-license.html
        return await Task.FromResult(Regex.Match(id, "^.{5}-.{5}-.{5}-.{5}-.{5}$").Success);
    }

    public async Task RefreshTicketAsync(ICodeMeterTicketEntry ticket)
    {
        // The state is logged before and after the refresh, read from the same ticket object both
        // times.
        _Logger.LogInformation("Start refreshing single ticket state for {ticket} with current state {state}", ticket.Id, ticket.TicketStatus);
        try
        {
            if (IsRefreshing)
            {
                _Logger.LogError("Call to refresh while another refresh is being executed is not allowed");

                throw new InvalidOperationException("Call to refresh while another refresh is being executed is not allowed.");
            }

            IsRefreshing = true;

            await Task.Run(() => _CodeMeterGatewayService.RefreshTicket(ticket)).ConfigureAwait(false);

            _Logger.LogInformation("Done refreshing single ticket state for {ticket} with new state {state}", ticket.Id, ticket.TicketStatus);
        }
        finally
        {
            IsRefreshing = false;
        }
    }

    public async Task RefreshAllTicketsAsync()
    {
        // Counting Tickets here expects the gateway to have a ticket container, because counting a
        // null sequence throws before the refresh guard is reached.
        _Logger.LogInformation("Start refreshing all tickets ({count})", Tickets!.Count());
        try
        {
            if (IsRefreshing)
            {
                _Logger.LogError("Call to refresh while another refresh is being executed is not allowed");

                throw new InvalidOperationException("Call to refresh while another refresh is being executed is not allowed.");
            }

            IsRefreshing = true;

            await Task.Run(() => _CodeMeterGatewayService.UpdateLicenses(true)).ConfigureAwait(false);

            _Logger.LogInformation("Done refreshing all tickets ({count})", Tickets!.Count());
        }
        finally
        {
            IsRefreshing = false;
        }
    }

    public bool IsRefreshing
    {
        // Any nonzero stored value reads as true.
        get => InterlockedHelpers.GetLongThreadSafe(ref _IsRefreshing) != 0L;
        private set => SetPropertyInterlocked(ref _IsRefreshing, value);
    }
    public bool IsActivatingTicket
    {
        get => InterlockedHelpers.GetLongThreadSafe(ref _IsActivatingTicket) != 0L;
        private set => SetPropertyInterlocked(ref _IsActivatingTicket, value);
    }

    /// <summary>
    /// Null whenever the gateway has no ticket container.
    /// </summary>
    public IEnumerable<ICodeMeterTicketEntry>? Tickets => _CodeMeterGatewayService.TicketContainer?.Tickets;

    public void ShowExternalTicketManagement(ICodeMeterTicketEntry ticket)
    {
        // The URL is the gateway's prefix followed directly by the ticket id; no separator is
        // inserted between them.
        _DefaultApplicationLauncher.OpenUrlInDefaultBrowser(_CodeMeterGatewayService.LicenseCenterTicketUrlPart + ticket.Id);
    }

    public void ShowExternalLicenseManagement()
    {
        _DefaultApplicationLauncher.OpenUrlInDefaultBrowser(_CodeMeterGatewayService.ManageAllLicensesUrl);
    }
}
