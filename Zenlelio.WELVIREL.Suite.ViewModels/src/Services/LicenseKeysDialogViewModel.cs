/*
 * Presents the ticket info service's tickets as a list of per-ticket view models and offers a
 * refresh command on the toolbar. Two weak property listeners watch the service's
 * IsActivatingTicket and IsRefreshing flags. Each notice is routed through the main thread service
 * to re-query the refresh command's CanExecute, and when IsRefreshing turns false the list is
 * rebuilt from the service's current Tickets. The list is filled once in the constructor and
 * afterwards only when a refresh ends. Each nested ticket view model reads its ticket's status
 * once, when it is built, to set a validity flag and a translated error text, and it exposes a
 * command that hands the ticket to the service's external management.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

/// <summary>
/// View model for the license keys dialog, handling the display and management of software licenses.
/// </summary>
[ViewModelExport(typeof(ILicenseKeysDialogUiContract))]
[PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
internal class LicenseKeysDialogViewModel : SuiteModalDialogViewModel<bool>, ILicenseKeysDialogUiContract
{
    #region Fields
    private readonly IMainThreadServiceContract _MainThreadService;
    private readonly ICodeMeterTicketInfoServiceContract _CodeMeterTicketInfoService;
    private readonly IUIWeakEventListenerService _WeakEventListenerService;
    private readonly ILogger<LicenseKeysDialogViewModel> _Logger;
    /// <summary>
    /// Holds the per-ticket view models. It is cleared and refilled in place, never replaced, so
    /// anything bound to Licenses keeps the same instance across rebuilds.
    /// </summary>
    private readonly ThreadSafeObservableCollection<ILicenseTicket> _Licenses = [];

    /// <summary>
    /// Its CanExecute is CanRefreshLicenses, which both flag handlers re-query whenever the service
    /// reports a change.
    /// </summary>
    private readonly Zenlelio.WELVIREL.UI.DelegateCommand _RefreshCommand;

    /// <summary>
    /// Kept in fields for the life of the view model. Each listener forwards change notices for one
    /// service property to its own handler.
    /// </summary>
    private readonly Zenlelio.WELVIREL.UI.IUIWeakPropertyEventListener _IsActivatingPropertyListener;
    private readonly Zenlelio.WELVIREL.UI.IUIWeakPropertyEventListener _IsRefreshingPropertyListener;
    #endregion Fields

    #region Constructor
    /// <summary>
    /// Initializes a new instance of the <see cref="LicenseKeysDialogViewModel"/> class.
    /// </summary>
    /// <param name="dialogService">The dialog service for displaying modal dialogs.</param>
    /// <param name="mainThreadService">The main thread service to coordinate UI-threaded operations.</param>
    /// <param name="codeMeterTicketInfoService">The CodeMeter ticket info service for license data.</param>
    /// <param name="weakEventListenerService">The weak event listener service to manage event handlers.</param>
    /// <param name="loggerFactory">The logger factory used to create loggers for the view model.</param>
    [ImportingConstructor]
    public LicenseKeysDialogViewModel([Import] ISuiteDialogServiceExContract dialogService,
                                      [Import] IMainThreadServiceContract mainThreadService,
                                      [Import] ICodeMeterTicketInfoServiceContract codeMeterTicketInfoService,
                                      [Import] IUIWeakEventListenerService weakEventListenerService,
                                      [Import] ILoggerFactory loggerFactory)
        : base(dialogService)
    {
        _MainThreadService = mainThreadService;

        _CodeMeterTicketInfoService = codeMeterTicketInfoService;
        _WeakEventListenerService = weakEventListenerService;

        // This listener watches only IsActivatingTicket, and the next pair watches only
        // IsRefreshing. A change to either one reaches the handler registered on that listener.
        _IsActivatingPropertyListener = _WeakEventListenerService.CreateWeakPropertyEventListener();
        _IsActivatingPropertyListener.PropertyChanged += OnIsActivatingChanged;
        _IsActivatingPropertyListener.Register(_CodeMeterTicketInfoService, nameof(_CodeMeterTicketInfoService.IsActivatingTicket));

        _IsRefreshingPropertyListener = _WeakEventListenerService.CreateWeakPropertyEventListener();
        _IsRefreshingPropertyListener.PropertyChanged += OnIsRefreshingChanged;
        _IsRefreshingPropertyListener.Register(_CodeMeterTicketInfoService, nameof(_CodeMeterTicketInfoService.IsRefreshing));

        // Fills the list with the tickets the service holds at construction time. Later fills
        // happen only in OnIsRefreshingChanged, once a refresh has finished.
        UpdateLicenseTicketList();

        // Executing the command starts RefreshAllLicensesAsync. The command is enabled only while
        // the service is neither refreshing nor activating a ticket.
        _RefreshCommand = new Zenlelio.WELVIREL.UI.DelegateCommand(async () => await RefreshAllLicensesAsync(), CanRefreshLicenses);

        ToolBarItems = [new RefreshToolbarItemViewModel(_MainThreadService, _RefreshCommand, LocalizationKey.Key0D09D87B2A96343E755ECA963AFAEF91, false)];

        _Logger = loggerFactory.CreateLogger<LicenseKeysDialogViewModel>();
        _Logger.LogTrace("ViewModel is created");
    }

    #endregion Constructor
    #region Methods
    /// <summary>
    /// Handles the IsActivating property changed event of the CodeMeterTicketInfoService
    /// </summary>
    private void OnIsActivatingChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // CanExecuteChanged is raised through the main thread service instead of directly from the
        // listener callback.
        _MainThreadService.CheckAccessAndInvoke(() =>
            {
                _RefreshCommand.RaiseCanExecuteChanged();
            }, MainThreadPriority.Normal);
    }

    /// <summary>
    /// Handles the IsRefreshing property changed event of the CodeMeterTicketInfoService
    /// </summary>
    private void OnIsRefreshingChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        _MainThreadService.CheckAccessAndInvoke(() =>
        {
            _RefreshCommand.RaiseCanExecuteChanged();
            // Rebuilds only when a refresh ends. For example, when IsRefreshing goes false→true
            // the command is just disabled; when it goes true→false the command is re-enabled and
            // the list is rebuilt from the refreshed tickets.
            if (_CodeMeterTicketInfoService.IsRefreshing == false)
            {
                UpdateLicenseTicketList();
            }
        }, MainThreadPriority.Normal);
    }

    /// <summary>
    /// Updates the license ticket list based on the current tickets from the CodeMeterTicketInfoService.
    /// </summary>
    private void UpdateLicenseTicketList()
    {
        // Clear and the refill are bracketed by LockUpdate and UnlockUpdate. Keep any further
        // changes to _Licenses inside this pair.
        _Licenses.LockUpdate();
        _Licenses.Clear();
        // If Tickets is null or empty, the list stays empty. Otherwise each ticket gets a new view
        // model, so all previous rows are dropped on every rebuild.
        if (_CodeMeterTicketInfoService.Tickets?.Any() == true)
        {
            _Licenses.AddRange(_CodeMeterTicketInfoService.Tickets.Select(ticket => new LicenseTicketViewModel(ticket, _CodeMeterTicketInfoService, _WeakEventListenerService, _MainThreadService)));
        }
        _Licenses.UnlockUpdate();
    }

    /// <summary>
    /// Determines whether the <see cref="ICommand"/> can be executed by the UI element.
    /// </summary>
    /// <returns>The boolean if the command can be executed.</returns>
    private bool CanRefreshLicenses()
    {
        // Both flags must be false. For example, IsRefreshing false with IsActivatingTicket true
        // disables the command.
        return _CodeMeterTicketInfoService.IsRefreshing == false && _CodeMeterTicketInfoService.IsActivatingTicket == false;
    }

    /// <summary>
    /// Refreshes all license tickets asynchronously.
    /// </summary>
    private async Task RefreshAllLicensesAsync()
    {
        // The code after the await may run off the main thread. Nothing follows the await here,
        // and list changes arrive through OnIsRefreshingChanged, which goes through the main
        // thread service.
        await _CodeMeterTicketInfoService.RefreshAllTicketsAsync().ConfigureAwait(false);
    }
    #endregion Methods

    #region Properties and Events

    /// <summary>
    /// Gets the tool bar items available for the license keys dialog.
    /// </summary>
    public override IEnumerable<Zenlelio.WELVIREL.UI.IUIToolBarItem> ToolBarItems { get; }

    /// <summary>
    /// Gets the caption text for the license keys dialog.
    /// </summary>
    public override string Caption => Texts.Key0318BCBDA5E7C5C5467DE3247E2717D9;

    /// <inheritdoc/>
    public IEnumerable<ILicenseTicket> Licenses => _Licenses ?? [];
    #endregion Properties and Events

    /// <summary>
    /// One row per ticket. The ticket's status is read only in the constructor, so IsValid and
    /// ErrorMessage do not follow later status changes; the row is replaced instead on the next
    /// list rebuild.
    /// </summary>
    private class LicenseTicketViewModel : Zenlelio.WELVIREL.UI.UIViewModel, ILicenseTicket
    {
        private readonly Zenlelio.WELVIREL.UI.IUIWeakPropertyEventListener _IsRefreshingPropertyListener;
        private readonly Zenlelio.WELVIREL.UI.IUIWeakPropertyEventListener _IsActivatingPropertyListener;

        private readonly ICodeMeterTicketEntry _Ticket;
        private readonly ICodeMeterTicketInfoServiceContract _CodeMeterTicketInfoService;
        private readonly IMainThreadServiceContract _MainThreadService;
        /// <summary>
        /// Stays false until CheckTicketState finds status Ok.
        /// </summary>
        private bool _IsValid = false;
        private string? _ErrorMessage;

        private readonly Zenlelio.WELVIREL.UI.DelegateCommand _ManageCommand;

        public LicenseTicketViewModel(ICodeMeterTicketEntry ticket, ICodeMeterTicketInfoServiceContract codeMeterTicketInfoService,
                       IUIWeakEventListenerService weakEventListenerService, IMainThreadServiceContract mainThreadService)
        {
            // The listener service is only null-checked and used in the constructor, never stored.
            // The other three arguments are null-checked and kept.
            ArgumentNullException.ThrowIfNull(weakEventListenerService, nameof(weakEventListenerService));
            _Ticket = ticket ?? throw new ArgumentNullException(nameof(ticket));
            _CodeMeterTicketInfoService = codeMeterTicketInfoService ?? throw new ArgumentNullException(nameof(codeMeterTicketInfoService));
            _MainThreadService = mainThreadService ?? throw new ArgumentNullException(nameof(mainThreadService));

            // Both listeners route their notices to OnTicketInfoServicePropertyChanged, which only
            // re-queries the manage command.
            _IsRefreshingPropertyListener = weakEventListenerService.CreateWeakPropertyEventListener();
            _IsRefreshingPropertyListener.PropertyChanged += OnTicketInfoServicePropertyChanged;
            _IsRefreshingPropertyListener.Register(_CodeMeterTicketInfoService, nameof(_CodeMeterTicketInfoService.IsRefreshing));

            _IsActivatingPropertyListener = weakEventListenerService.CreateWeakPropertyEventListener();
            _IsActivatingPropertyListener.PropertyChanged += OnTicketInfoServicePropertyChanged;
            _IsActivatingPropertyListener.Register(_CodeMeterTicketInfoService, nameof(_CodeMeterTicketInfoService.IsRefreshing));

            // Executing the command passes this row's ticket to the service's external ticket
            // management.
            _ManageCommand = new Zenlelio.WELVIREL.UI.DelegateCommand(ShowExternalTicketManagement);

            // Sets IsValid and ErrorMessage from the ticket's status at construction time.
            CheckTicketState();
        }

        /// <summary>
        /// Handles the PropertyChanged event of the CodeMeterTicketInfoServiceContract for IsRefreshing and IsActivatingTicket properties
        /// </summary>
        private void OnTicketInfoServicePropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            _MainThreadService.Invoke(() =>
            {
                _ManageCommand.RaiseCanExecuteChanged();
            }, MainThreadPriority.Normal);
        }

        /// <summary>
        /// Checks the state of the ticket and updates the IsValid property accordingly.
        /// </summary>
        private void CheckTicketState()
        {
            // Status Ok gives a valid row with no message, and each of the five listed failure
            // statuses gives an invalid row with the text from GetTranslatedErrorInt. Any other
            // status matches no case and leaves both values as they are, which on the first call
            // is false and null.
            switch (_Ticket.TicketStatus)
            {
                case CodeMeterTicketStatus.Ok:
                    {
                        IsValid = true;
                        ErrorMessage = null;
                        break;
                    }

                case CodeMeterTicketStatus.OnlyExpired:
                case CodeMeterTicketStatus.Expired:
                case CodeMeterTicketStatus.TicketNotExisting:
                case CodeMeterTicketStatus.All:
                case CodeMeterTicketStatus.OnlyNotInstalled:
                    {
                        IsValid = false;
                        ErrorMessage = GetTranslatedErrorInt();
                        break;
                    }
            }
        }

        /// <summary>
        /// Shows the external license ticket management dialog.
        /// </summary>
        private void ShowExternalTicketManagement()
        {
            _CodeMeterTicketInfoService.ShowExternalTicketManagement(_Ticket);
        }

        /// <summary>
        /// Get translated error based on the ticket state.
        /// </summary>
        private string GetTranslatedErrorInt()
        {
            // TicketNotExisting and All share one text, and OnlyExpired, Expired and
            // OnlyNotInstalled each have their own.
            switch (_Ticket.TicketStatus)
            {
                case CodeMeterTicketStatus.TicketNotExisting:
                case CodeMeterTicketStatus.All:
                    {
                        return Texts.Key4B4FBE6FD1362B919BD0A19E81ACE27E;
                    }

                case CodeMeterTicketStatus.OnlyExpired:
                    {
                        return Texts.KeyA65927054CB4005CF9789151D5709E67;
                    }
                case CodeMeterTicketStatus.Expired:
                    {
                        return Texts.Key527ABFAB3D08573C70009151668F3FB0;
                    }
                case CodeMeterTicketStatus.OnlyNotInstalled:
                    {
                        return Texts.Key4E52E24735C4DEFB2540418CE4FC83C8;
                    }
            }

            // Reached only for Ok or an unlisted status. CheckTicketState calls this method only
            // for the five failure statuses, each of which has a case above, so it never reaches
            // this line from there.
            return "";
        }

        /// <inheritdoc/>
        public bool IsValid
        {
            get => _IsValid;
            set => SetProperty(ref _IsValid, value, nameof(IsValid));
        }

        /// <inheritdoc/>
        public string Key => _Ticket.Id;

        /// <inheritdoc/>
        public string? ErrorMessage
        {
            get => _ErrorMessage;
            set => SetProperty(ref _ErrorMessage, value, nameof(ErrorMessage));
        }

        /// <inheritdoc/>
        public ICommand ManageCommand => _ManageCommand;
    }
}
