/*
 * Drives a modal dialog that creates, edits or duplicates a solution configuration for one
 * installed software. The host calls LazyInitialize once with the mode, the software name and
 * major version, and (outside New) a configuration id; this picks the software, builds a view
 * model for each solution that has a configuration template and, for Edit and copy, restores the
 * solution, name, apps and licenses. Choosing a solution rebuilds the child license and app
 * selection view models, and property-changed handlers keep licenses, presets and expert mode in
 * step with each other. IsEnabled follows the refresh state of the license and software data
 * services and gates Cancel, Refresh and closing. Save closes the dialog first and then creates or
 * updates the configuration in the background.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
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
/// Exported for IConfigurationDialogUiContract with a NonShared policy, so each request for the
/// contract gets its own instance and its per-dialog state.
/// </summary>
[ViewModelExport(typeof(IConfigurationDialogUiContract))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal sealed class ConfigurationDialogViewModel : SuiteModalDialogViewModel<bool>, IConfigurationDialogUiContract,
	ILazyInitialization<(ConfigurationDialogMode dialogMode, string softwareName, string majorVersion, string configurationId)>
{
	private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;

	private readonly ILicenseServiceContract _LicenseService;

	private readonly ISoftwareDataServiceContract _SoftwareDataService;

	private readonly IMainThreadServiceContract _MainThreadService;

	private readonly ISuiteDialogServiceContract _DialogService;

	private readonly ISettingsServiceContract _SettingsService;

	private readonly DelegateCommand<IDialogButtonViewModel> _SaveCommand;

	private readonly DelegateCommand<IDialogButtonViewModel> _CancelCommand;

	/// <summary>
	/// Weak listeners created in the constructor: the first two watch IsRefreshing on the license
	/// and software data services, and the third watches the software's AvailableLicenses
	/// collection once LazyInitialize registers it.
	/// </summary>
	private readonly IUIWeakPropertyEventListener _LicenseRefreshingEventListener;

	private readonly IUIWeakPropertyEventListener _SoftwareDataServiceEventListener;

	private readonly IUIWeakEnumerableEventListener _SoftwareEventListener;

	/// <summary>
	/// Null until a solution is chosen or restored; the NotNullRule makes null a validation error,
	/// and Save is only enabled when there are no errors.
	/// </summary>
	private ConfigurationSolutionViewModel _SelectedSolution;

	private List<ConfigurationSolutionViewModel> _Solutions;

	private ISoftware _Software;

	private ConfigurationDialogMode _DialogMode;

	private readonly ILogger<ConfigurationDialogViewModel> _Logger;

	private bool _IsInExpertMode;

	private bool _IsExpertModeVisible;

	private readonly DelegateCommand _RefreshCommand;

	private bool _IsRefreshing;

	/// <summary>
	/// Set only by SetConfiguration in Edit and DuplicateAndEdit; it stays null in New, which is
	/// why the log calls read its Id with ?..
	/// </summary>
	private ISolutionConfiguration _SolutionConfiguration;

	/// <summary>
	/// Solution that Save targets; SetConfiguration and SetSolution set it.
	/// </summary>
	private ISolution _Solution;

	/// <summary>
	/// Held as a long so it can be read and written with interlocked calls, because SetApps changes
	/// it after awaits with ConfigureAwait(false) that may resume off the UI thread.
	/// </summary>
	private long _IsRefreshingApps;

	private bool _IsEnabled = true;

	private string _ConfigurationName = string.Empty;

	public bool IsEnabled
	{
		get
		{
			return _IsEnabled;
		}
		private set
		{
			// The command notifications run only when the value really changes, and they are
			// marshalled to the UI thread because UpdateIsEnabled is also reached from service
			// events.
			if (SetProperty(ref _IsEnabled, value, "IsEnabled"))
			{
				_MainThreadService.CheckAccessAndInvoke(delegate
				{
					_CancelCommand.RaiseCanExecuteChanged();
					_RefreshCommand.RaiseCanExecuteChanged();
				});
			}
		}
	}

	public bool IsInExpertMode
	{
		get
		{
			return _IsInExpertMode;
		}
		// The value is never assigned here: OnSwitchExpertMode decides whether it flips, may ask
		// the user first, and raises the change notification on every branch, so a binding whose
		// toggle was refused reads the old value back.
		set
		{
			if (_IsInExpertMode != value)
			{
				OnSwitchExpertMode();
			}
		}
	}

	public bool IsExpertModeVisible
	{
		get
		{
			return _IsExpertModeVisible;
		}
		private set
		{
			SetProperty(ref _IsExpertModeVisible, value, "IsExpertModeVisible");
		}
	}

	public bool IsRefreshing
	{
		get
		{
			return _IsRefreshing;
		}
		private set
		{
			if (SetProperty(ref _IsRefreshing, value, "IsRefreshing"))
			{
				_MainThreadService.Invoke(delegate
				{
					_RefreshCommand.RaiseCanExecuteChanged();
				});
				UpdateIsEnabled();
			}
		}
	}

	public bool IsRefreshingApps
	{
		get
		{
			return ValidationViewModel.GetPropertyInterlocked(ref _IsRefreshingApps);
		}
		private set
		{
			// Save and Refresh both depend on this flag in their can-execute checks, so both are
			// re-evaluated on the UI thread.
			if (SetPropertyInterlocked(ref _IsRefreshingApps, value, "IsRefreshingApps"))
			{
				_MainThreadService.Invoke(delegate
				{
					_SaveCommand.RaiseCanExecuteChanged();
					_RefreshCommand.RaiseCanExecuteChanged();
				});
			}
		}
	}

	public IReadOnlyCollection<IConfigurationSolutionUiContract> Solutions => _Solutions;

	public IConfigurationSolutionUiContract SelectedSolution
	{
		get
		{
			return _SelectedSolution;
		}
		// With setInvalidValue true a null value is still stored, but it is flagged as an error.
		// The previous value is passed on so its preset handler can be detached. Save is
		// re-evaluated on every set, including sets that change nothing.
		set
		{
			ConfigurationSolutionViewModel selectedSolution = _SelectedSolution;
			if (SetValidatedProperty(ref _SelectedSolution, (ConfigurationSolutionViewModel)value, setInvalidValue: true))
			{
				OnSelectedSolutionChanged(selectedSolution);
			}
			_SaveCommand.RaiseCanExecuteChanged();
		}
	}

	public IConfigurationLicenseSelectionUiContract LicenseSelection { get; private set; }

	public IConfigurationAppSelectionUiContract AppSelection { get; private set; }

	public override IEnumerable<IUIToolBarItem> ToolBarItems { get; }

	public override string Caption
	{
		get
		{
			ConfigurationDialogMode dialogMode = _DialogMode;
			// Maps New, Edit and DuplicateAndEdit to their localized captions; any other mode
			// gives an empty caption.
			return (dialogMode == ConfigurationDialogMode.New) ? ResourcesLocalization.Localize(LocalizationKey.IDS_CREATE_CONFIGURATION_CAPTION, _SettingsService.CultureInfo) : ((dialogMode == ConfigurationDialogMode.Edit) ? ResourcesLocalization.Localize(LocalizationKey.IDS_EDIT_CONFIGURATION_CAPTION, _SettingsService.CultureInfo) : ((dialogMode != ConfigurationDialogMode.DuplicateAndEdit) ? string.Empty : ResourcesLocalization.Localize(LocalizationKey.IDS_COPY_CONFIGURATION_CAPTION, _SettingsService.CultureInfo)));
		}
	}

	public override IList<IUIDialogButton> Buttons { get; }

	public string ConfigurationName
	{
		get
		{
			return _ConfigurationName;
		}
		set
		{
			SetValidatedProperty(ref _ConfigurationName, value, setInvalidValue: true);
			_SaveCommand.RaiseCanExecuteChanged();
		}
	}

	[ImportingConstructor]
	public ConfigurationDialogViewModel([Import] ISimpleComponentModelServiceContract simpleComponentModelService, [Import] ISuiteDialogServiceExContract suiteDialogService, [Import] IUIWeakEventListenerService weakEventListenerService, [Import] ILicenseServiceContract licenseService, [Import] ISoftwareDataServiceContract softwareDataService, [Import] IMainThreadServiceContract mainThreadService, [Import] ILoggerFactory loggerFactory, [Import] ISuiteDialogServiceContract dialogService, [Import] ISettingsServiceContract settingsService)
		: base(suiteDialogService)
	{
		_SimpleComponentModelService = simpleComponentModelService;
		_LicenseService = licenseService;
		_SoftwareDataService = softwareDataService;
		_MainThreadService = mainThreadService;
		_DialogService = dialogService;
		_SettingsService = settingsService;
		_LicenseRefreshingEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
		_LicenseRefreshingEventListener.PropertyChanged += OnLicenseServiceIsRefreshingPropertyChanged;
		_LicenseRefreshingEventListener.Register(licenseService, "IsRefreshing");
		_SoftwareDataServiceEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
		_SoftwareDataServiceEventListener.PropertyChanged += OnSoftwareDataServiceIsRefreshingPropertyChanged;
		_SoftwareDataServiceEventListener.Register(softwareDataService, "IsRefreshing");
		_SoftwareEventListener = weakEventListenerService.CreateWeakEnumerableEventListener();
		_SoftwareEventListener.CollectionChanged += OnSoftwareChanged;
		// Save requires that the dialog is enabled, there are no validation errors, no app loading
		// is in progress and an app selection exists.
		_SaveCommand = new DelegateCommand<IDialogButtonViewModel>(delegate
		{
			OnSave();
		}, (IDialogButtonViewModel _) => IsEnabled && !base.Errors.Any() && !IsRefreshingApps && AppSelection != null);
		_CancelCommand = new DelegateCommand<IDialogButtonViewModel>(delegate
		{
			OnCancel();
		}, (IDialogButtonViewModel _) => IsEnabled);
		// OK runs Save and Cancel runs OnCancel; Cancel, not OK, is marked as the default button.
		Buttons = new List<IUIDialogButton>
		{
			new UIDialogButton(ResourcesLocalization.Localize(LocalizationKey.IDS_OK, _SettingsService.CultureInfo), _SaveCommand, isCancel: false, isDefault: false),
			new UIDialogButton(ResourcesLocalization.Localize(LocalizationKey.IDS_CANCEL, _SettingsService.CultureInfo), _CancelCommand, isCancel: false, isDefault: true)
		};
		_RefreshCommand = new DelegateCommand(OnRefreshAsync, CanRefresh);
		ToolBarItems = new List<IUIToolBarItem>
		{
			new RefreshToolbarItemViewModel(_MainThreadService, _RefreshCommand, LocalizationKey.IDS_APPLY, isPrimary: true)
		};
		// SelectedSolution is validated right away, so its null starting value is already an error
		// and Save stays disabled until a solution is chosen.
		AddValidationRules("ConfigurationName", new StringNotEmptyRule());
		AddValidationRules("SelectedSolution", new NotNullRule());
		this.Validate(SelectedSolution, "SelectedSolution");
		_Logger = new Logger<ConfigurationDialogViewModel>(loggerFactory);
		_Logger.LogTrace("ViewModel is created");
	}

	public void LazyInitialize((ConfigurationDialogMode dialogMode, string softwareName, string majorVersion, string configurationId) parameters)
	{
		// Later calls are ignored once IsInitialized is set.
		if (!IsInitialized)
		{
			if (string.IsNullOrEmpty(parameters.softwareName))
			{
				throw new ArgumentException("SoftwareName");
			}
			if (string.IsNullOrEmpty(parameters.majorVersion))
			{
				throw new ArgumentException("MajorVersion");
			}
			// Searches a snapshot of the list and matches only installed entries whose name and
			// major version equal the arguments exactly under the invariant culture.
			_Software = _SoftwareDataService.SoftwareList.ToArray().FirstOrDefault((ISoftware s) => s.IsInstalled && s.Name.Equals(parameters.softwareName, StringComparison.InvariantCulture) && s.MajorVersion.Equals(parameters.majorVersion, StringComparison.InvariantCulture));
			// Every mode except New needs a configuration id.
			if (parameters.dialogMode != ConfigurationDialogMode.New && string.IsNullOrEmpty(parameters.configurationId))
			{
				throw new ArgumentException("ConfigurationId");
			}
			_DialogMode = parameters.dialogMode;
			if (_Software == null)
			{
				throw new InvalidOperationException("Configurations can only be created for installed and loaded software");
			}
			// From here on, changes to the software's available licenses reach OnSoftwareChanged.
			_SoftwareEventListener.Register(_Software.AvailableLicenses);
			List<ISolution> solutions = (from solution in _Software.Solutions
				where solution.ConfigurationTemplate != null
				select solution).ToList();
			// Drops solutions that are flagged to be hidden when no start process can be created
			// for them.
			solutions.RemoveAll((ISolution solution) => solution.HideProductIfExecutableIsNotFound && !solution.GetCanCreateStartProcess());
			_Solutions = solutions.Select((ISolution solution) => new ConfigurationSolutionViewModel(solution, _SettingsService)).ToList();
			switch (parameters.dialogMode)
			{
			case ConfigurationDialogMode.New:
				break;
			case ConfigurationDialogMode.Edit:
			case ConfigurationDialogMode.DuplicateAndEdit:
			{
				ISolutionConfiguration configuration = _Software.Configurations.FirstOrDefault((ISolutionConfiguration configuration) => configuration.Id == parameters.configurationId) ?? throw new InvalidOperationException("The configuration with the passed id must be part of the selected software.");
				// SetConfiguration must run before SelectedSolution is set, so that
				// LicenseSelection and _Solution already exist. Because IsInitialized is still
				// false, OnSelectedSolutionChanged then skips SetSolution and keeps the restored
				// apps and licenses instead of resetting them.
				SetConfiguration(configuration, _DialogMode);
				ConfigurationName = configuration.DisplayName;
				if (_DialogMode == ConfigurationDialogMode.DuplicateAndEdit)
				{
					// For example, a configuration named "Base" becomes "Base (" + the localized
					// copy suffix + ")".
					ConfigurationName += " (" + ResourcesLocalization.Localize(LocalizationKey.IDS_COPY_CONFIGURATION_SUFFIX, _SettingsService.CultureInfo) + ")";
				}
				// Stays null when the configuration's solution was filtered out above; the
				// NotNullRule then reports an error and Save stays disabled.
				SelectedSolution = _Solutions.FirstOrDefault((ConfigurationSolutionViewModel solution) => solution.Solution.Id == _Solution.Id);
				LicenseSelection.RestoreLicenseSelection(configuration.Licenses.Select((ISoftwareLicense l) => l.Name).ToArray());
				this.Validate(_SelectedSolution, "SelectedSolution");
				break;
			}
			default:
				throw new ArgumentOutOfRangeException("parameters", "DialogMode");
			}
			// Picks up a refresh that the services may already have in progress.
			UpdateIsEnabled();
			IsInitialized = true;
			_Logger.LogTrace("ViewModel is lazy initialized");
		}
	}

	protected override bool OnClosing()
	{
		// Closing is refused while a service refresh that this dialog did not start is running.
		return IsEnabled;
	}

	private void OnSoftwareChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		// Changes that arrive during a license service refresh are skipped.
		if (_LicenseService.IsRefreshing)
		{
			return;
		}
		_Logger.LogInformation("available software licenses changed");
		// Setting IsRefreshing around the update disables Refresh and keeps IsEnabled true for the
		// duration.
		IsRefreshing = true;
		LicenseSelection?.Update(SelectedSolution, IsInExpertMode);
		IsRefreshing = false;
	}

	private async Task SetApps(ISolutionConfiguration configuration)
	{
		IsRefreshingApps = true;
		try
		{
			// Because of ConfigureAwait(false) the rest may run off the UI thread; the
			// IsRefreshingApps setter marshals its command notifications for that reason.
			string[] appIds = (await configuration.GetAppsAsync().ConfigureAwait(continueOnCapturedContext: false)).Select((ISoftwareApp a) => a.Id).ToArray();
			// Builds the app selection with the configuration's current app ids selected, and
			// publishes it only after its first refresh.
			AppSelection = _SimpleComponentModelService.GetContractedViewModelLazyInitialize<IConfigurationAppSelectionUiContract>().AddLazyParameter(configuration.Software).AddLazyParameter(appIds)
				.LazyInitialize();
			await AppSelection.RefreshAsync();
			OnPropertyChanged("AppSelection");
		}
		catch (Exception exception)
		{
			// AppSelection stays null when the lookup failed; Save stays disabled then, because
			// OnSave reads the apps from it.
			_Logger.LogError(exception, "Error while loading the apps of configuration with id {id}", configuration.Id);
		}
		finally
		{
			IsRefreshingApps = false;
		}
	}

	/// <summary>
	/// SetApps is started without being awaited, so AppSelection fills in later while
	/// IsRefreshingApps keeps Save disabled. LicenseSelection is built synchronously from the
	/// configuration's license names and the mode.
	/// </summary>
	private void SetConfiguration(ISolutionConfiguration configuration, ConfigurationDialogMode dialogMode)
	{
		_SolutionConfiguration = configuration;
		_Solution = configuration.GetSolution();
		SetApps(configuration);
		LicenseSelection = _SimpleComponentModelService.GetContractedViewModelLazyInitialize<IConfigurationLicenseSelectionUiContract>().AddLazyParameter(configuration.GetSolution()).AddLazyParameter(configuration.Licenses.Select((ISoftwareLicense l) => l.Name).ToArray())
			.AddLazyParameter(dialogMode)
			.LazyInitialize();
	}

	/// <summary>
	/// Rebuilds both child view models for a newly chosen solution. App ids that were selected in
	/// the previous AppSelection are carried over (none if there was none), while licenses start
	/// out empty.
	/// </summary>
	private void SetSolution(ISolution solution, ConfigurationDialogMode dialogMode)
	{
		_Solution = solution;
		IsRefreshingApps = true;
		AppSelection = _SimpleComponentModelService.GetContractedViewModelLazyInitialize<IConfigurationAppSelectionUiContract>().AddLazyParameter(solution.Software).AddLazyParameter((!(AppSelection is IConfigurationAppSelectionUiContract configurationAppSelectionUiContract)) ? Array.Empty<string>() : configurationAppSelectionUiContract.AvailableApps.Where((IConfigurationAppUiContract a) => a.IsSelected).Select((IConfigurationAppUiContract a) => a.Id)
			.ToArray())
			.LazyInitialize();
		IsRefreshingApps = false;
		LicenseSelection = _SimpleComponentModelService.GetContractedViewModelLazyInitialize<IConfigurationLicenseSelectionUiContract>().AddLazyParameter(solution).AddLazyParameter(Array.Empty<string>())
			.AddLazyParameter(dialogMode)
			.LazyInitialize();
	}

	private bool CanRefresh()
	{
		return !IsRefreshing && !IsRefreshingApps && IsEnabled;
	}

	/// <summary>
	/// Runs as async void, so every exception is caught and logged here and IsRefreshing is always
	/// reset afterwards.
	/// </summary>
	private async void OnRefreshAsync()
	{
		IsRefreshing = true;
		try
		{
			_Logger.LogInformation("Start refresh of configuration dialog");
			// Before any license selection exists, the license service itself is refreshed
			// instead; when an app selection exists it is refreshed concurrently.
			List<Task> refreshTasks = new List<Task>
			{
				(LicenseSelection != null) ? LicenseSelection.RefreshAsync(SelectedSolution, IsInExpertMode) : _LicenseService.RefreshAsync()
			};
			if (AppSelection != null)
			{
				refreshTasks.Add(AppSelection.RefreshAsync());
			}
			await Task.WhenAll(refreshTasks).ConfigureAwait(continueOnCapturedContext: false);
			_Logger.LogInformation("Configuration dialog refreshed");
		}
		catch (Exception exception)
		{
			_Logger.LogError(exception, "Error while refreshing the configuration dialog");
		}
		IsRefreshing = false;
	}

	/// <summary>
	/// Hidden visibility or no solution gives false and Visible gives true. For Activeable it is
	/// true when any selected license is missing from the template licenses of _SelectedSolution:
	/// with a template of {A, B}, a selection of {A, C} gives true and {A} gives false. A template
	/// with no license list gives false.
	/// </summary>
	private bool IsExpertModeNecessary(ISolution solution, IEnumerable<string> licenses = null)
	{
		if (solution == null || solution.ConfigurationTemplate.LicenseVisibility == SolutionConfigurationTemplateLicenseVisibility.Hidden)
		{
			return false;
		}
		if (solution.ConfigurationTemplate.LicenseVisibility == SolutionConfigurationTemplateLicenseVisibility.Visible)
		{
			return true;
		}
		// Without explicit names, the licenses currently selected in LicenseSelection are used.
		if (licenses == null)
		{
			licenses = from vm in LicenseSelection.AvailableLicenses
				where vm.IsSelected
				select vm.Name;
		}
		return licenses.Any((string license) => _SelectedSolution.Solution.ConfigurationTemplate.Licenses?.All(((ISoftwareLicense, bool) cl) => cl.Item1.Name != license) ?? false);
	}

	private void OnLicenseServiceIsRefreshingPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		// Service events may arrive on any thread, so the update is marshalled to the UI thread.
		_MainThreadService.CheckAccessAndInvokeAsync(UpdateIsEnabled);
	}

	private void OnSoftwareDataServiceIsRefreshingPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		_MainThreadService.CheckAccessAndInvokeAsync(UpdateIsEnabled);
	}

	private void UpdateIsEnabled()
	{
		// Enabled while neither service is refreshing, or during this dialog's own refresh, which
		// may itself refresh the license service. For example, a license refresh started by
		// OnRefreshAsync keeps the dialog enabled, but one started elsewhere disables it.
		IsEnabled = (!_LicenseService.IsRefreshing && !_SoftwareDataService.IsRefreshing) || IsRefreshing;
	}

	private async void OnSave()
	{
		// The selections are read before Close, while the child view models are still in their
		// dialog state.
		string[] licenses = (from license in LicenseSelection.AvailableLicenses
			where license.IsSelected
			select license.Name).ToArray();
		// When AvailableApps is null, no app ids are sent.
		string[] addOnIds = AppSelection.AvailableApps?.Where((IConfigurationAppUiContract app) => app.IsSelected).Select((IConfigurationAppUiContract addOn) => addOn.Id).ToArray() ?? Array.Empty<string>();
		Result = true;
		Close();
		try
		{
			// A duplicate is saved as a new configuration; only Edit updates the existing
			// _SolutionConfiguration.
			if (_DialogMode == ConfigurationDialogMode.New || _DialogMode == ConfigurationDialogMode.DuplicateAndEdit)
			{
				await _Software.CreateConfigurationAsync(_Solution.Id, ConfigurationName, licenses, addOnIds).ConfigureAwait(continueOnCapturedContext: false);
			}
			else
			{
				await _Software.UpdateConfigurationAsync(_Solution.Id, _SolutionConfiguration, ConfigurationName, licenses, addOnIds).ConfigureAwait(continueOnCapturedContext: false);
			}
		}
		catch (Exception exception)
		{
			// Saving happens after the dialog has closed, so failures are only logged here.
			_Logger.LogError(exception, "Error while saving configuration with id {id} for software {name}, {majorVersion}, {dialogMode}", _SolutionConfiguration?.Id, _Software.Name, _Software.MajorVersion, _DialogMode);
		}
		_Logger.LogInformation("Saved configuration with id {id} for software {name}, {majorVersion}, {dialogMode}", _SolutionConfiguration?.Id, _Software.Name, _Software.MajorVersion, _DialogMode);
	}

	private void OnCancel()
	{
		Result = false;
		_Logger.LogDebug("Canceled saving of configuration with id {id} for Software {name}, {majorVersion}, {dialogMode}", _SolutionConfiguration?.Id, _Software.Name, _Software.MajorVersion, _DialogMode);
		Close();
	}

	private void OnSwitchExpertMode()
	{
		// Expert mode only toggles for Activeable templates; for any other template the
		// notification alone resets the bound control.
		if (_SelectedSolution?.Solution.ConfigurationTemplate.LicenseVisibility != SolutionConfigurationTemplateLicenseVisibility.Activeable)
		{
			OnPropertyChanged("IsInExpertMode");
		}
		else if (_IsInExpertMode && IsExpertModeNecessary(_SelectedSolution?.Solution))
		{
			IUIMessageBox messageBox = _DialogService.CreateUIMessageBox();
			messageBox.Icon = EUIMessageBoxIcon.QUESTION;
			messageBox.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.OK, ResourcesLocalization.Localize(LocalizationKey.IDS_DISCARD_SELECTED_LICENSES_AFFIRMATION_BUTTON, _SettingsService.CultureInfo), ResourcesLocalization.Localize(LocalizationKey.IDS_DISCARD_SELECTED_LICENSES_AFFIRMATION_BUTTON_TOOLTIP, _SettingsService.CultureInfo), EUIMessageBoxButtonStandardAction.DEFAULT));
			messageBox.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.CANCEL, ResourcesLocalization.Localize(LocalizationKey.IDS_DISCARD_SELECTED_LICENSES_CANCEL_BUTTON, _SettingsService.CultureInfo), ResourcesLocalization.Localize(LocalizationKey.IDS_DISCARD_SELECTED_LICENSES_CANCEL_BUTTON_TOOLTIP, _SettingsService.CultureInfo), EUIMessageBoxButtonStandardAction.CANCEL));
			messageBox.QuestionText = ResourcesLocalization.Localize(LocalizationKey.IDS_DISCARD_SELECTED_LICENSES_QUESTION_TEXT, _SettingsService.CultureInfo);
			messageBox.Instruction = ResourcesLocalization.Localize(LocalizationKey.IDS_DISCARD_SELECTED_LICENSES_DESCRIPTION, _SettingsService.CultureInfo);
			messageBox.ShowDialog();
			if (messageBox.Result == EUIMessageBoxResult.OK)
			{
				_IsInExpertMode = false;
				OnPropertyChanged("IsInExpertMode");
				OnExpertModeChanged();
			}
			else
			{
				OnPropertyChanged("IsInExpertMode");
			}
		}
		else
		{
			_IsInExpertMode = !_IsInExpertMode;
			OnPropertyChanged("IsInExpertMode");
			OnExpertModeChanged();
		}
	}

	/// <summary>
	/// The license handlers are detached while LicenseSelection applies the mode, so its selection
	/// changes do not each trigger UpdatePresetSelection. They are then reattached to whatever
	/// AvailableLicenses holds afterwards.
	/// </summary>
	private void OnExpertModeChanged()
	{
		ConfigurationSolutionViewModel configurationSolutionUiContract = (ConfigurationSolutionViewModel)SelectedSolution;
		if (configurationSolutionUiContract.Solution.ConfigurationTemplate.LicenseVisibility != SolutionConfigurationTemplateLicenseVisibility.Activeable)
		{
			_Logger.LogWarning("Unexpected expert mode change for section visibility {licenseVisibility}", configurationSolutionUiContract.Solution.ConfigurationTemplate.LicenseVisibility);
			return;
		}
		// Runs before the licenses change, so it matches the preset against the selection as it
		// was before the switch.
		UpdatePresetSelection();
		foreach (IConfigurationLicenseUiContract availableLicense in LicenseSelection.AvailableLicenses)
		{
			availableLicense.PropertyChanged -= OnLicensePropertyChanged;
		}
		LicenseSelection.OnExpertModeChanged(configurationSolutionUiContract, IsInExpertMode);
		foreach (IConfigurationLicenseUiContract availableLicense in LicenseSelection.AvailableLicenses)
		{
			availableLicense.PropertyChanged += OnLicensePropertyChanged;
		}
	}

	private void OnSelectedSolutionChanged(ConfigurationSolutionViewModel oldSelectedConfigurationSolutionUiContract)
	{
		ConfigurationSolutionViewModel configurationSolutionUiContract = (ConfigurationSolutionViewModel)SelectedSolution;
		// A newly chosen solution always starts on the Individual preset.
		configurationSolutionUiContract.SelectedPreset = ConfigurationPresetUiContractViewModel.Individual;
		// During LazyInitialize the restored child view models are kept; only selections made
		// later rebuild them.
		if (IsInitialized)
		{
			SetSolution(configurationSolutionUiContract.Solution, _DialogMode);
		}
		if (oldSelectedConfigurationSolutionUiContract != null)
		{
			((INotifyPropertyChanged)oldSelectedConfigurationSolutionUiContract).PropertyChanged -= OnSolutionConfigurationPropertyChanged;
		}
		((INotifyPropertyChanged)configurationSolutionUiContract).PropertyChanged += OnSolutionConfigurationPropertyChanged;
		foreach (IConfigurationLicenseUiContract availableLicense in LicenseSelection.AvailableLicenses)
		{
			availableLicense.PropertyChanged -= OnLicensePropertyChanged;
		}
		// Expert mode is derived from the edited configuration's licenses when there is one, and
		// otherwise from the current license selection.
		_IsInExpertMode = IsExpertModeNecessary(_SelectedSolution?.Solution, _SolutionConfiguration?.Licenses.Select((ISoftwareLicense l) => l.Name));
		// Only Activeable templates show the expert mode switch; an unknown visibility is logged
		// and rejected.
		switch (configurationSolutionUiContract.Solution.ConfigurationTemplate.LicenseVisibility)
		{
		case SolutionConfigurationTemplateLicenseVisibility.Hidden:
			IsExpertModeVisible = false;
			break;
		case SolutionConfigurationTemplateLicenseVisibility.Activeable:
			IsExpertModeVisible = true;
			break;
		case SolutionConfigurationTemplateLicenseVisibility.Visible:
			IsExpertModeVisible = false;
			break;
		default:
			_Logger.LogError("The section visibility {licenseVisibility} is not supported yet", configurationSolutionUiContract.Solution.ConfigurationTemplate.LicenseVisibility);
			throw new NotSupportedException($"License visibility {configurationSolutionUiContract.Solution.ConfigurationTemplate.LicenseVisibility} is not supported yet.");
		}
		LicenseSelection.OnSelectedSolutionChanged(configurationSolutionUiContract, _IsInExpertMode);
		foreach (IConfigurationLicenseUiContract availableLicense in LicenseSelection.AvailableLicenses)
		{
			availableLicense.PropertyChanged += OnLicensePropertyChanged;
		}
		// The notifications are raised last, after the child view models and expert mode are
		// consistent with each other.
		OnPropertyChanged("CollectionView");
		OnPropertyChanged("IsInExpertMode");
		OnPropertyChanged("LicenseSelection");
		OnPropertyChanged("AppSelection");
	}

	private void OnSolutionConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (e.PropertyName == "SelectedPreset")
		{
			OnSelectedPresetChanged(_SelectedSolution, _SelectedSolution.SelectedPreset);
		}
	}

	/// <summary>
	/// Individual stands for a selection the user composed themselves, so nothing is applied. Any
	/// other preset selects exactly its licenses by name; First throws if the template has no
	/// preset with that name.
	/// </summary>
	private void OnSelectedPresetChanged(ConfigurationSolutionViewModel configurationSolutionUiContract, IConfigurationPresetUiContract configurationPresetUiContract)
	{
		if (configurationPresetUiContract == ConfigurationPresetUiContractViewModel.Individual)
		{
			return;
		}
		ISolutionConfigurationTemplatePreset preset = configurationSolutionUiContract.Solution.ConfigurationTemplate.Presets.First((ISolutionConfigurationTemplatePreset x) => x.Name == configurationPresetUiContract.Name);
		foreach (IConfigurationLicenseUiContract configurationLicense in LicenseSelection.AvailableLicenses)
		{
			// Each change of IsSelected goes through OnLicensePropertyChanged to
			// UpdatePresetSelection, which maps the final set back to this same preset.
			configurationLicense.IsSelected = preset.Licenses.Any((ISoftwareLicense x) => string.Equals(x.Name, configurationLicense.Name, StringComparison.InvariantCulture));
		}
	}

	private void OnLicensePropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (e.PropertyName == "IsSelected")
		{
			UpdatePresetSelection();
		}
	}

	/// <summary>
	/// Keeps the preset shown in line with the selected licenses. With presets P1 = {A, B} and P2 =
	/// {A}, a selection of {B, A} shows P1, while {A, C} shows Individual. A match that has no
	/// entry in the view model's Presets also falls back to Individual.
	/// </summary>
	private void UpdatePresetSelection()
	{
		IReadOnlyObservableCollection<ISolutionConfigurationTemplatePreset> presets = _SelectedSolution?.Solution.ConfigurationTemplate?.Presets;
		if (presets == null || !presets.Any())
		{
			return;
		}
		HashSet<string> allSelectedLicenses = LicenseSelection.AvailableLicenses.Where((IConfigurationLicenseUiContract x) => x.IsSelected).Select((IConfigurationLicenseUiContract x) => x.Name)
			.ToHashSet();
		ISolutionConfigurationTemplatePreset matchingPreset = presets.FirstOrDefault((ISolutionConfigurationTemplatePreset licensePreset) => licensePreset.Licenses.Select((ISoftwareLicense l) => l.Name).ToHashSet().SetEquals(allSelectedLicenses));
		_SelectedSolution.SelectedPreset = ((matchingPreset != null) ? (_SelectedSolution.Presets?.FirstOrDefault((IConfigurationPresetUiContract x) => x.Name == matchingPreset.Name) ?? ConfigurationPresetUiContractViewModel.Individual) : ConfigurationPresetUiContractViewModel.Individual);
	}
}
