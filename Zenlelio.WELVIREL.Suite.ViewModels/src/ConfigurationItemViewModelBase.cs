/*
 * Backs one configuration row in a list: it shows the configuration's name, solution, version,
 * icon and a tooltip, and offers edit, delete and duplicate commands. The constructor builds the
 * three commands and three weak property listeners but attaches nothing to a source yet.
 * LazyInitialize must run before any property that reads Configuration. It stores the
 * configuration, subscribes to its changes, and then starts watching the IsRefreshing flags of the
 * license and software data services. While either service is refreshing, all three commands are
 * disabled and Tooltip says why; configuration changes are re-raised as the row's own property
 * notifications.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using EUIMessageBoxButton = Zenlelio.WELVIREL.UI.EUIMessageBoxButton;
using EUIMessageBoxButtonStandardAction = Zenlelio.WELVIREL.UI.EUIMessageBoxButtonStandardAction;
using EUIMessageBoxIcon = Zenlelio.WELVIREL.UI.EUIMessageBoxIcon;
using EUIMessageBoxResult = Zenlelio.WELVIREL.UI.EUIMessageBoxResult;
using UIMessageBoxButton = Zenlelio.WELVIREL.UI.UIMessageBoxButton;

namespace Zenlelio.WELVIREL.Suite.ViewModels;

internal abstract class ConfigurationItemViewModelBase : HeaderedViewModel,
		ILazyInitialization<(Contracts.Services.ISolutionConfiguration configuration, bool isFavoriteStep)>
{
	//--- Constructors -------------------------------

	protected ConfigurationItemViewModelBase( ILoggerFactory loggerFactory, ISoftwareDataServiceContract softwareDataService, ISuiteDialogServiceContract suiteDialogService, ILicenseServiceContract licenseService, IMainThreadServiceContract mainThreadService, IUIWeakEventListenerService weakEventListenerService, ISettingsServiceContract settingsService )
		: base(null, null, null)
	{
		System.ArgumentNullException.ThrowIfNull(weakEventListenerService, nameof(weakEventListenerService));

		_LicenseService = licenseService ?? throw new ArgumentNullException(nameof( licenseService ));
		_SoftwareDataService = softwareDataService ?? throw new ArgumentNullException(nameof(softwareDataService));
		_SuiteDialogService = suiteDialogService ?? throw new ArgumentNullException(nameof(suiteDialogService));
		_MainThreadService = mainThreadService ?? throw new ArgumentNullException(nameof( mainThreadService ));
		_Logger = new Logger<ConfigurationItemViewModel>(loggerFactory ?? throw new ArgumentNullException(nameof( loggerFactory ) ));
		// The lambda reads Configuration and the culture each time it runs, so the text follows
		// later solution or culture changes; before initialization the null-conditional makes it
		// yield null instead of throwing.
		SolutionName = new StringLocalizationData("{0}", ()=> Configuration?.GetSolution().OneLineDisplayName[settingsService.Culture]);

		// All three commands share CanEdit, so they are always enabled or disabled together.
		_EditCommand = new DelegateCommand(OnEdit, CanEdit);
		_DeleteCommand = new DelegateCommand(OnDelete, CanEdit);
		_DuplicateCommand = new DelegateCommand(OnDuplicate, CanEdit);

		_ConfigurationPropertyListener = weakEventListenerService.CreateWeakPropertyEventListener();
		_ConfigurationPropertyListener.PropertyChanged += OnConfigurationPropertyChanged;

		_LicenseRefreshingEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
		_LicenseRefreshingEventListener.PropertyChanged += OnLicenseServiceIsRefreshingPropertyChanged;

		_SoftwareDataServiceEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
		_SoftwareDataServiceEventListener.PropertyChanged += OnSoftwareDataServiceIsRefreshingPropertyChanged;
	}

	//--- Implement Interface ILazyInitialization ------

	public void LazyInitialize((Contracts.Services.ISolutionConfiguration configuration, bool isFavoriteStep) parameters)
	{
		// A second call returns at once, so listeners are never registered twice; IsInitialized is
		// set only after every step succeeds, so a throwing LazyInitializeInt leaves the object
		// open to another attempt.
		if( IsInitialized ) return;

		// Derived classes override LazyInitializeInt to consume isFavoriteStep and extend setup;
		// it runs before the service listeners are registered.
		LazyInitializeInt(parameters.Item1, parameters.Item2);
		_LicenseRefreshingEventListener.Register(_LicenseService, nameof(ILicenseServiceContract.IsRefreshing));
		_SoftwareDataServiceEventListener.Register(_SoftwareDataService, nameof(ISoftwareDataServiceContract.IsRefreshing));
		IsInitialized = true;

		_Logger.LogTrace( "ViewModel is lazy initialized, type: {type}", GetType().Name );
	}

	protected virtual void LazyInitializeInt(Contracts.Services.ISolutionConfiguration configuration,
		bool isFavoriteStep)
	{
		Configuration = configuration;

		// Registered with an empty property name rather than one specific property, and
		// OnConfigurationPropertyChanged filters by name itself.
		_ConfigurationPropertyListener.Register(Configuration, string.Empty);
		Icon = Configuration.GetSolution().Icon;
	}

	//--- Methods --------------------------------------

	private void OnConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		switch( e.PropertyName )
		{
			case nameof( Contracts.Services.ISolutionConfiguration.DisplayName ):
				OnPropertyChanged(nameof( ConfigurationName ));
				break;

			// A new SolutionId changes the solution behind the row, so the solution name, version
			// and icon are refreshed, and the commands re-query CanEdit.
			case nameof( Contracts.Services.ISolutionConfiguration.SolutionId ):
				OnPropertyChanged(nameof(SolutionName));
				OnPropertyChanged(nameof(Version));
				Icon = Configuration.GetSolution().Icon;

				_EditCommand.RaiseCanExecuteChanged();
				_DeleteCommand.RaiseCanExecuteChanged();
				_DuplicateCommand.RaiseCanExecuteChanged();
				break;
		}
	}

	private bool CanEdit()
	{
		// Returns true only when neither service is refreshing; for example, license refreshing
		// with software data idle gives false.
		return !_LicenseService.IsRefreshing && !_SoftwareDataService.IsRefreshing;
	}

	private async void OnDelete()
	{
		// Deletion proceeds only when the user picks YES in the warning dialog.
		if( !ShowDeleteConfigWarningMessageBox() ) return;

		// ConfigureAwait(true) resumes on the UI thread, which the error dialog below needs.
		if( !await Configuration.Software.DeleteConfigurationAsync(Configuration).ConfigureAwait(true) )
		{
			// Reached when DeleteConfigurationAsync returns false.
			ShowDeleteErrorMessageBox();
		}
	}

	private void OnLicenseServiceIsRefreshingPropertyChanged( object sender, PropertyChangedEventArgs e )
	{
		// The refresh is routed through the main-thread service at background priority, which is
		// also where the command and Tooltip notifications are raised.
		_MainThreadService.CheckAccessAndInvoke(UpdateConfigurationButtons, MainThreadPriority.Background);
	}

	private void OnSoftwareDataServiceIsRefreshingPropertyChanged( object sender, PropertyChangedEventArgs e )
	{
		_MainThreadService.CheckAccessAndInvoke(UpdateConfigurationButtons, MainThreadPriority.Background);
	}

	/// <summary>
	/// Runs whenever either IsRefreshing flag changes: the commands re-evaluate CanEdit and
	/// bindings re-read Tooltip, which GetTooltip recomputes on every get.
	/// </summary>
	private void UpdateConfigurationButtons()
	{
		_EditCommand.RaiseCanExecuteChanged();
		_DeleteCommand.RaiseCanExecuteChanged();
		_DuplicateCommand.RaiseCanExecuteChanged();

		OnPropertyChanged( nameof( Tooltip ) );
	}

	private void ShowDeleteErrorMessageBox()
	{
		IUIMessageBox uiMessageBox = _SuiteDialogService.CreateUIMessageBox();
		uiMessageBox.Icon = EUIMessageBoxIcon.ERROR;
		uiMessageBox.Instruction = ResourcesLocalization.Localize(LocalizationKey.DeleteConfigErrorMessageBox_Instruction);
		uiMessageBox.Text = ResourcesLocalization.Localize(LocalizationKey.DeleteConfigErrorMessageBox_Text);
		uiMessageBox.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.OK, EUIMessageBoxButtonStandardAction.DEFAULT));
		uiMessageBox.ShowDialog();
	}

	private bool ShowDeleteConfigWarningMessageBox()
	{
		IUIMessageBox uiMessageBox = _SuiteDialogService.CreateUIMessageBox();
		uiMessageBox.Icon = EUIMessageBoxIcon.WARNING;
		uiMessageBox.Instruction = ResourcesLocalization.Localize(LocalizationKey.DeletingUserConfigMessageBox_Instruction);
		uiMessageBox.QuestionText = ResourcesLocalization.Localize(LocalizationKey.DeletingUserConfigMessageBox_Question);
		uiMessageBox.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.CANCEL, EUIMessageBoxButtonStandardAction.CANCEL));
		uiMessageBox.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.YES, EUIMessageBoxButtonStandardAction.DEFAULT));
		uiMessageBox.ShowDialog();

		// Closing the dialog with CANCEL or any other result than YES yields false, which OnDelete
		// treats as "do not delete".
		return uiMessageBox.Result == EUIMessageBoxResult.YES;
	}

	private void OnEdit()
	{
		EditOrDuplicateConfiguration(ConfigurationDialogMode.Edit);
	}

	private void OnDuplicate()
	{
		EditOrDuplicateConfiguration( ConfigurationDialogMode.DuplicateAndEdit );
	}

	private void EditOrDuplicateConfiguration(ConfigurationDialogMode mode)
	{
		// The dialog locates the configuration by software name, major version and configuration
		// id, not by this instance.
		ISuiteModalDialog<bool> dialog = _SuiteDialogService.CreateConfigurationDialog(mode, Configuration.Software.Name, Configuration.Software.MajorVersion, Configuration.Id);
		dialog.ShowModal();
	}

	private ILocalizationData GetTooltip()
	{
		// The combined case must be tested first; otherwise the license-only branch would catch it
		// and hide the software data refresh.
		if (_LicenseService.IsRefreshing && _SoftwareDataService.IsRefreshing)
		{
			return new ResourcesLocalizationData(LocalizationKey.ConfigListRow_BothInUse);
		}

		if (_LicenseService.IsRefreshing)
		{
			return new ResourcesLocalizationData(LocalizationKey.ConfigListRow_LicensingInUse);
		}

		if (_SoftwareDataService.IsRefreshing)
		{
			return new ResourcesLocalizationData( LocalizationKey.ConfigListRow_UpdatingInUse );
		}

		// Null when no service is refreshing, which means no tooltip for an enabled row.
		return null;
	}

	//--- Properties -----------------------------------

	public ILocalizationData Tooltip => GetTooltip();

	/// <summary>
	/// Like ConfigurationName and Version, this dereferences Configuration and so needs
	/// LazyInitialize to have run.
	/// </summary>
	public string Id => Configuration.Id;

	public string ConfigurationName => Configuration.DisplayName;

	public ILocalizationData SolutionName { get; }

	public string Version => Configuration.Software.Version.ToString();

	public ICommand EditCommand => _EditCommand;

	public ICommand DeleteCommand => _DeleteCommand;

	public ICommand DuplicateCommand => _DuplicateCommand;

	public IStartButtonUiContract StartButton { get; protected set; }

	/// <summary>
	/// Set only in LazyInitializeInt; derived classes can read it but not replace it.
	/// </summary>
	protected ISolutionConfiguration Configuration { get; private set; }

	//--- Fields ---------------------------------------
	private readonly DelegateCommand _DeleteCommand;
	private readonly DelegateCommand _DuplicateCommand;
	private readonly DelegateCommand _EditCommand;
	/// <summary>
	/// Attached to the current configuration in LazyInitializeInt.
	/// </summary>
	private readonly IUIWeakPropertyEventListener _ConfigurationPropertyListener;

	private readonly ILicenseServiceContract _LicenseService;
	/// <summary>
	/// Weak listeners keep this row from being held alive by the long-lived services it watches.
	/// </summary>
	private readonly IUIWeakPropertyEventListener _LicenseRefreshingEventListener;
	private readonly IMainThreadServiceContract   _MainThreadService;
	private readonly ILogger<ConfigurationItemViewModelBase> _Logger;

	private readonly ISoftwareDataServiceContract _SoftwareDataService;
	private readonly IUIWeakPropertyEventListener _SoftwareDataServiceEventListener;
	/// <summary>
	/// Protected so derived row types can open their own dialogs through the same service.
	/// </summary>
	protected readonly ISuiteDialogServiceContract _SuiteDialogService;
}
