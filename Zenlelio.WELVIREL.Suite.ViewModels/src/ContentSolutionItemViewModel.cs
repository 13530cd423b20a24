/*
 * Backs the content page of one solution. LazyInitialize receives the solution and a hide-close
 * flag, then builds license buttons, a news view model and either a start button or an install
 * button. A weak multi-object listener on the solution's software relays five named properties,
 * and a weak listener on the settings culture refreshes the header, tooltip and sub-header. An
 * IsInstalled change rebuilds the start/install pair, so exactly one of the two is set after each
 * update. The close command, when it is created, clears the selected content.
 */
using System.ComponentModel.Composition;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels;

/// <summary>
/// Exported with a non-shared policy, so each request gets its own listeners and child view models.
/// </summary>
[ViewModelExport(typeof(UiContracts.IContentSolutionUiContract))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal sealed class ContentSolutionItemViewModel : HeaderedViewModel, UiContracts.IContentSolutionUiContract, Common.ILazyInitialization<(Contracts.Services.ISolution solution, bool hideClose)>
{
    private readonly Common.Services.ISettingsServiceContract _SettingsService;
    private readonly Common.Services.IMainThreadServiceContract _MainThreadService;
    private readonly Common.Services.ISimpleComponentModelServiceContract _SimpleComponentModelService;
    private readonly UiContracts.Services.IContentSelectionService _ContentSelectionService;

    private readonly UI.IUIWeakPropertyEventListener _SettingsServiceListener;
    private readonly UI.IUIWeakPropertyEventListeners _SoftwarePropertyListener;
    private readonly Microsoft.Extensions.Logging.ILogger<ContentSolutionItemViewModel> _Logger;
    /// <summary>
    /// Null until LazyInitialize runs, and ResetView needs it to be set.
    /// </summary>
    private UiContracts.IContentNewsUiContract _NewsContent;
    /// <summary>
    /// Set in LazyInitialize. Every property and header override reads through it, so none of them
    /// may be read before initialization.
    /// </summary>
    private Contracts.Services.ISolution _Solution;

    #region CTOR

    [ImportingConstructor]
    public ContentSolutionItemViewModel([Import] Common.Services.ISettingsServiceContract settingsService,
                                        [Import] global::Microsoft.Extensions.Logging.ILoggerFactory loggerFactory,
                                        [Import] UI.IUIWeakEventListenerService weakEventListenerService,
                                        [Import] Common.Services.IMainThreadServiceContract mainThreadService,
                                        [Import] Common.Services.ISimpleComponentModelServiceContract simpleComponentModelService,
                                        [Import] UiContracts.Services.IContentSelectionService contentSelectionService)
    {
        _SettingsService = settingsService;
        _MainThreadService = mainThreadService;
        _SimpleComponentModelService = simpleComponentModelService;
        _ContentSelectionService = contentSelectionService;
        _Logger = new Logger<ContentSolutionItemViewModel>(loggerFactory);
        _SettingsServiceListener = weakEventListenerService.CreateWeakPropertyEventListener();
        _SettingsServiceListener.PropertyChanged += OnSettingsServiceListenerPropertyChanged;
        _SoftwarePropertyListener = weakEventListenerService.CreateWeakPropertyEventListeners();
        _SoftwarePropertyListener.PropertyChanged += OnSoftwarePropertyChanged;
        _Logger.LogTrace("ViewModel is created");
    }

    #endregion

    #region ILazyInitialization

    /// <summary>
    /// Has no initialized guard. The solution must be stored before the listener is registered and
    /// before UpdateStartAndInstallButtons runs, because both read _Solution.Software. When
    /// hideClose is true, CloseCommand stays null.
    /// </summary>
    public void LazyInitialize((Contracts.Services.ISolution solution, bool hideClose) parameters)
    {
        _SettingsServiceListener.Register(_SettingsService, nameof(Common.Services.ISettingsServiceContract.Culture));
        LicenseButtons = _SimpleComponentModelService.GetContractedViewModelLazyInitialize<UiContracts.ILicenseButtonsUiContract>()
                                                     .AddLazyParameter(parameters.solution)
                                                     .LazyInitialize();
        NewsContent = _SimpleComponentModelService.GetContractedViewModelLazyInitialize<UiContracts.IContentNewsUiContract>()
                                                  .AddLazyParameter(parameters.solution)
                                                  .LazyInitialize();
        _Solution = parameters.solution;
        // Listens on the solution's software for these five names only. They must match the string
        // cases in OnSoftwarePropertyChanged.
        _SoftwarePropertyListener.Register([_Solution.Software],
                                           new[] { "IsInstalled", "Version", "DisplayVersion", "OneLineDisplayName", "DisplayMajorVersion" });
        UpdateStartAndInstallButtons();
        if (!parameters.hideClose)
        {
            CloseCommand = new UI.DelegateCommand(() =>
                                                  {
                                                      _ContentSelectionService.SelectedContent = null;
                                                  });
        }
    }

    #endregion

    public void ResetView()
    {
        NewsContent.ResetView();
    }

    #region HeaderedViewModel Overrides

    /// <summary>
    /// Ignores the incoming value and returns the solution's one-line name in the current culture.
    /// </summary>
    protected override object LocalizeHeader(object header)
    {
        return _Solution.OneLineDisplayName[_SettingsService.Culture];
    }

    /// <summary>
    /// Ignores the incoming value and returns the solution's full display name in the current
    /// culture.
    /// </summary>
    protected override object LocalizeTooltip(object tooltip)
    {
        return _Solution.DisplayName[_SettingsService.Culture];
    }

    #endregion

    #region PropertyChanged

    /// <summary>
    /// IsInstalled swaps the buttons. The other names only re-announce the matching derived
    /// property, and any other name is ignored.
    /// </summary>
    private void OnSoftwarePropertyChanged(object sender, global::System.ComponentModel.PropertyChangedEventArgs args)
    {
        switch (args.PropertyName)
        {
            case "IsInstalled":
                {
                    UpdateStartAndInstallButtons();
                    break;
                }
            case "Version":
                {
                    OnPropertyChanged(nameof(Version));
                    break;
                }
            case "DisplayVersion":
                {
                    OnPropertyChanged(nameof(DisplayVersionString));
                    break;
                }
            case "OneLineDisplayName":
            case "DisplayMajorVersion":
                {
                    OnPropertyChanged(nameof(SubHeader));
                    break;
                }
        }
    }

    /// <summary>
    /// If the software is installed, a start button is built for the solution with the second
    /// parameter true and the install button is cleared. Otherwise an install button is built for
    /// the software and the start button is cleared. Both buttons are auto-properties that raise no
    /// change events, so only the three notifications afterwards tell bindings about the swap. The
    /// work is passed to the main-thread service at Normal priority.
    /// </summary>
    private void UpdateStartAndInstallButtons()
    {
        _MainThreadService.CheckAccessAndInvoke(() =>
                                                {
                                                    if (_Solution.Software.IsInstalled)
                                                    {
                                                        StartButton = _SimpleComponentModelService.GetContractedViewModelLazyInitialize<UiContracts.IStartSolutionButtonUiContract>()
                                                                                                  .AddLazyParameter(_Solution)
                                                                                                  .AddLazyParameter(true)
                                                                                                  .LazyInitialize();
                                                        InstallButton = null;
                                                    }
                                                    else
                                                    {
                                                        InstallButton = _SimpleComponentModelService.GetContractedViewModelLazyInitialize<UiContracts.IInstallButtonUiContract>()
                                                                                                    .AddLazyParameter(_Solution.Software)
                                                                                                    .LazyInitialize();
                                                        StartButton = null;
                                                    }
                                                    OnPropertyChanged(nameof(StartButton));
                                                    OnPropertyChanged(nameof(InstallButton));
                                                    OnPropertyChanged(nameof(IsInstalled));
                                                },
                                                Common.MainThreadPriority.Normal);
    }

    /// <summary>
    /// Only a Culture change refreshes text. Header and ToolTip are raised by name, and SubHeader
    /// is raised too because it includes the culture-indexed software name.
    /// </summary>
    private void OnSettingsServiceListenerPropertyChanged(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(Common.Services.ISettingsServiceContract.Culture))
        {
            OnPropertyChanged("Header");
            OnPropertyChanged("ToolTip");
            OnPropertyChanged(nameof(SubHeader));
        }
    }

    #endregion

    #region IContentSolutionUiContract

    public UiContracts.IContentNewsUiContract NewsContent
    {
        get
        {
            return _NewsContent;
        }
        private set
        {
            SetProperty(ref _NewsContent, value, nameof(NewsContent));
        }
    }

    /// <summary>
    /// Null when LazyInitialize got hideClose set to true.
    /// </summary>
    public global::System.Windows.Input.ICommand CloseCommand { get; private set; }

    /// <summary>
    /// Reads the software directly. Its change is announced by UpdateStartAndInstallButtons.
    /// </summary>
    public bool IsInstalled
    {
        get
        {
            return _Solution.Software.IsInstalled;
        }
    }

    public UiContracts.IInstallButtonUiContract InstallButton { get; private set; }

    public UiContracts.ILicenseButtonsUiContract LicenseButtons { get; private set; }

    public string Version
    {
        get
        {
            return _Solution.Software.Version.ToString();
        }
    }

    public string DisplayVersionString
    {
        get
        {
            // The helper formats DisplayVersion, and this property is re-announced on the
            // DisplayVersion event.
            return Helpers.SoftwareVersionDisplayHelper.CreateDisplayVersionString(_Solution.Software.DisplayVersion);
        }
    }

    public UiContracts.IStartButtonUiContract StartButton { get; private set; }

    public string SubHeader
    {
        get
        {
            // Gives the one-line software name in the current culture, a space, then
            // DisplayMajorVersion, so name N with major version 7 gives N 7. It is re-announced on
            // a culture change and when either of those two software properties changes.
            return _Solution.Software.OneLineDisplayName[_SettingsService.Culture] + " " + _Solution.Software.DisplayMajorVersion;
        }
    }

    public string Id
    {
        get
        {
            return _Solution.Id;
        }
    }

    #endregion
}
