/*
 * Drives a paged onboarding screen. Next and Back move SelectedPageIndex, taking the page count as
 * their command parameter, and Next on the last page closes the screen. Closing stores a fixed
 * onboarding version in settings and invokes the close action passed to LazyInitialize, which must
 * run first for closing to dismiss anything. The do-not-show choice is written to settings as soon
 * as it changes.
 */
using System;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels;

[ViewModelExport(typeof(IOnboardingUiContract))]
internal class OnboardingViewModel : UIViewModel, IOnboardingUiContract, ILazyInitialization<Tuple<Action>>
{
    #region Fields

    /// <summary>
    /// Fixed value written to settings as the onboarding version on close, and also included in the
    /// close log entry.
    /// </summary>
    private const string _INTRO_SETTINGS_VERSION = "2026-05-04T00:00:00Z";

    private readonly ISettingsServiceContract _SettingsService;
    private readonly ILogger<OnboardingViewModel> _Logger;
    private Action? _CloseAction;
    private int _SelectedPageIndex;
    private bool _OnboardingDoNotShow;

    #endregion Fields

    #region Constructors

    [ImportingConstructor]
    public OnboardingViewModel(
        [Import] ISettingsServiceContract settingsService,
        [Import] ILoggerFactory loggerFactory)
    {
        _SettingsService = settingsService;
        _Logger = new Logger<OnboardingViewModel>(loggerFactory);

        NextCommand = new DelegateCommand<int>(OnGoToNextPage);
        BackCommand = new DelegateCommand<int>(OnGoToPreviousPage, CanBackGoToPreviousPage);
        CloseCommand = new DelegateCommand(OnClose);

        _Logger.LogTrace("ViewModel is created");
    }

    #endregion Constructors

    #region Methods

    public void LazyInitialize(Tuple<Action> parameters)
    {
        // Only the first call takes effect. Later calls keep the close action that was supplied
        // first.
        if (IsInitialized)
        {
            return;
        }

        _CloseAction = parameters.Item1 ?? throw new ArgumentNullException(nameof(parameters), "Item1 was null");
        IsInitialized = true;
        _Logger.LogTrace("ViewModel is lazy initialized");
    }

    private void OnClose()
    {
        // The version is saved before the close action runs, so settings already hold it by the
        // time the screen is dismissed.
        _SettingsService.OnboardingVersion = _INTRO_SETTINGS_VERSION.ToString(CultureInfo.InvariantCulture);
        _CloseAction?.Invoke();
        _Logger.LogInformation(
            "Closed onboarding screen with settings {doNotShow} and version {version}",
            OnboardingDoNotShow,
            _INTRO_SETTINGS_VERSION);
    }

    private void OnGoToPreviousPage(int pageCount)
    {
        if (CanBackGoToPreviousPage(pageCount))
        {
            SelectedPageIndex--;
        }
    }

    private bool CanBackGoToPreviousPage(int pageCount)
    {
        // For example, with 3 pages Back is disabled on page index 0 and enabled on indices 1 and
        // 2. A page count of 0 always disables it.
        return pageCount > 0 && SelectedPageIndex > 0;
    }

    private void OnGoToNextPage(int pageCount)
    {
        // For example, with 3 pages, Next moves the index from 0 to 1 and then to 2. At index 2,
        // which is the page count minus one, Next closes instead.
        if (SelectedPageIndex == (pageCount - 1))
        {
            OnClose();
        }
        else
        {
            SelectedPageIndex++;
        }
    }

    #endregion Methods

    #region Properties

    public bool OnboardingDoNotShow
    {
        get { return _OnboardingDoNotShow; }
        set
        {
            // Settings are written only when the value actually changes, because SetProperty
            // returns false for an equal value.
            if (SetProperty(ref _OnboardingDoNotShow, value))
            {
                _SettingsService.OnboardingDoNotShow = value;
            }
        }
    }

    public int SelectedPageIndex
    {
        get { return _SelectedPageIndex; }
        set
        {
            // Back is possible from the second page on, so its button asks again on each page change.
            if (SetProperty(ref _SelectedPageIndex, value))
            {
                ((DelegateCommand<int>)BackCommand).RaiseCanExecuteChanged();
            }
        }
    }

    public ICommand<int> NextCommand
    {
        get;
    }

    public ICommand<int> BackCommand
    {
        get;
    }

    public ICommand CloseCommand
    {
        get;
    }

    /// <summary>
    /// Set to true once by LazyInitialize and never reset.
    /// </summary>
    public bool IsInitialized
    {
        get; private set;
    }

    #endregion Properties
}
