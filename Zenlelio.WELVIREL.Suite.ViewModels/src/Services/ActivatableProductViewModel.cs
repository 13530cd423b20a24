/*
 * Tracks one activatable product inside the license wizard by watching the wizard's shared log. It
 * turns the entries tagged with this product's Guid into a message list, an activation state and a
 * localized header. The constructor registers a weak enumerable listener on the parent's Log, and
 * each collection change is moved onto the main thread. There only the newest entry is examined:
 * if its Id matches, it is appended to Messages and its job state is mapped to a
 * LicenseActionState. Header is rebuilt from that state on each read, and Dispose unregisters the
 * listener so log changes stop reaching this instance.
 */
namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.Suite.UiContracts.Services;
using Zenlelio.WELVIREL.UI;

using static Zenlelio.WELVIREL.Suite.Resources.LocalizationKey;

#nullable disable
/// <summary>
/// Represents an activatable product whose activation progress is shown in the license wizard.
/// </summary>
internal class ActivatableProductViewModel : UIViewModel, IActivatedProductUiContract, IDisposable
{
    #region Fields

    private readonly Activatable _Activatable;
    private readonly ILicenseWizardEx _Parent;
    private readonly IMainThreadServiceContract _MainThreadService;
    private LicenseActionState _ActivationState;
    /// <summary>
    /// Weak listener created from the injected service; keeping it lets Dispose unregister from the
    /// parent's log.
    /// </summary>
    private readonly IUIWeakEnumerableEventListener _LogListener;

    #endregion

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="ActivatableProductViewModel"/> class.
    /// </summary>
    /// <param name="activatable">The <see cref="Activatable"/> instance.</param>
    /// <param name="parent">The wizard.</param>
    /// <param name="mainThreadService">Main thread service.</param>
    /// <param name="weakEventListenerService">weak event listener service.</param>
    /// <exception cref="System.ArgumentNullException">
    ///  Exception is thrown if any parameter is <c>null</c>.
    /// </exception>
    public ActivatableProductViewModel(Activatable activatable, ILicenseWizardEx parent, IMainThreadServiceContract mainThreadService, IUIWeakEventListenerService weakEventListenerService)
    {
        // The listener service is checked before the other arguments, so when several are null
        // this parameter's name is the one reported.
        if (weakEventListenerService == null)
        {
            throw new ArgumentNullException(nameof(weakEventListenerService));
        }

        _Activatable = activatable ?? throw new ArgumentNullException(nameof(activatable));
        _Parent = parent ?? throw new ArgumentNullException(nameof(parent));
        _MainThreadService = mainThreadService ?? throw new ArgumentNullException(nameof(mainThreadService));
        Messages = new ThreadSafeObservableCollection<IActivationLogMessageUiContract>(_MainThreadService.SynchronizationContext);

        _LogListener = weakEventListenerService.CreateWeakEnumerableEventListener();
        // The handler is attached before the log is registered; from then on every change to
        // _Parent.Log calls OnLogCollectionChanged.
        _LogListener.CollectionChanged += OnLogCollectionChanged;
        _LogListener.Register(_Parent.Log);
    }

    #endregion

    #region IDisposable implementation

    public void Dispose()
    {
        _LogListener.Unregister();
    }

    #endregion

    #region Methods

    private void OnLogCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // Off the main thread the handler re-queues itself at ApplicationIdle priority and
        // returns, so the body below runs only on the main thread; the re-run reads _Parent.Log as
        // it is then, not as it was when the event fired.
        if (_MainThreadService.CheckAccess() == false)
        {
            _MainThreadService.Invoke(() => { OnLogCollectionChanged(sender, e); }, MainThreadPriority.ApplicationIdle);
            return;
        }

        // Only the last entry is inspected, whatever the event args report, and entries for other
        // products are skipped. Example: a log ending with an entry whose Id equals
        // _Activatable.Guid and whose State is Active adds its message and sets ActivationState to
        // Busy.
        if (_Parent.Log.Any())
        {
            var newLogEntry = _Parent.Log.Last();
            if (newLogEntry.Id == _Activatable.Guid)
            {
                Messages.Add(new LogMessage(newLogEntry.Date, newLogEntry.Message));
                ActivationState = GetNewState(newLogEntry.State);
            }
        }

        // Header is raised on every change, matching or not, since it is computed from
        // ActivationState on each read.
        OnPropertyChanged(nameof(Header));
    }

    /// <summary>
    /// Determines the state of the activation from <see cref="LicenseJobState" />.
    /// </summary>
    /// <param name="state">The <see cref="LicenseJobState" /> state.</param>
    /// <returns>The <see cref="LicenseActionState" /> state.</returns>
    private static LicenseActionState GetNewState(LicenseJobState state) =>
        state switch
        {
            LicenseJobState.Error => LicenseActionState.Unavailable,
            LicenseJobState.Success => LicenseActionState.Available,
            LicenseJobState.Active => LicenseActionState.Busy,
            LicenseJobState.Cancelled => LicenseActionState.Cancelled,
            _ => LicenseActionState.Unavailable,
        };

    /// <summary>
    /// Gets the header for log list item.
    /// </summary>
    /// <returns>The header.</returns>
    private ILocalizationData GetHeader()
    {
        // Every branch passes the product name as the format value; a state other than the four
        // listed falls back to the Available text.
        return ActivationState switch
        {
            LicenseActionState.Available => new ResourcesLocalizationData(LicenseWizard_StatePanel_State_Available, _ => _Activatable.Name),
            LicenseActionState.Busy => new ResourcesLocalizationData(LicenseWizard_StatePanel_State_Busy, _ => _Activatable.Name),
            LicenseActionState.Unavailable => new ResourcesLocalizationData(LicenseWizard_StatePanel_State_Unavailable, _ => _Activatable.Name),
            LicenseActionState.Cancelled => new ResourcesLocalizationData(LicenseWizard_StatePanel_State_Cancelled, _ => _Activatable.Name),
            _ => new ResourcesLocalizationData(LicenseWizard_StatePanel_State_Available, _ => _Activatable.Name)
        };
    }

    #endregion

    #region Properties

    /// <summary>
    /// Header of the log list item.
    /// </summary>
    public ILocalizationData Header => GetHeader();

    public IThreadSafeObservableCollection<IActivationLogMessageUiContract> Messages { get; }

    public LicenseActionState ActivationState
    {
        get => _ActivationState;
        set => SetProperty(ref _ActivationState, value);
    }

    public string Id => _Activatable.Id;
    public Guid Guid => _Activatable.Guid;

    #endregion

    #region Inner classes

    private class LogMessage : IActivationLogMessageUiContract
    {
        public LogMessage(DateTime time, ILocalizationData message)
        {
            Time = time;
            Message = message;
        }

        public DateTime Time { get; }

        public ILocalizationData Message { get; }
    }

    #endregion
}
