/*
 * Presents one available solution as a list item, created fresh for each request and filled in
 * later by LazyInitialize with the solution to show. The constructor only wires weak listeners to
 * handlers. LazyInitialize then registers those listeners on the solution, its software, the
 * license, installation, data and settings services, and the software list. From then on each
 * handler turns a source change into notifications for this item's own properties. The properties
 * read _Solution and _Software, so they need LazyInitialize to have run. The open command hands a
 * new content view model for the solution to the content selection service.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.Suite.UiContracts.Services;
using Zenlelio.WELVIREL.Suite.ViewModels.Helpers;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels
{
	[ViewModelExport(typeof(IAvailableSolutionUiContract))]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	internal sealed class AvailableSolutionItemViewModel : HeaderedViewModel, IAvailableSolutionUiContract, ILazyInitialization<ValueTuple<ISolution>>
	{
		#region fields

		private readonly ILogger<AvailableSolutionItemViewModel> _Logger;
		private readonly ISettingsServiceContract _SettingsService;
		private readonly ILicenseServiceContract _LicenseService;
		private readonly ISoftwareInstallationServiceContract _SoftwareInstallationService;
		private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
		private readonly IMainThreadServiceContract _MainThreadService;
		private readonly IContentSelectionService _ContentSelectionService;
		private readonly ISoftwareDataServiceContract _SoftwareDataService;

		/// <summary>
		/// The plural Listeners variants take an array of sources and several property names; each
		/// listener is given its source in LazyInitialize, not here.
		/// </summary>
		private readonly IUIWeakPropertyEventListener _DataServiceEventListener;
		private readonly IUIWeakPropertyEventListeners _LicenseServiceEventListener;
		private readonly IUIWeakPropertyEventListener _SoftwareInstallationServiceEventListener;
		private readonly IUIWeakPropertyEventListeners _ActiveInstallationListener;
		private readonly IUIWeakPropertyEventListener _SolutionListener;
		private readonly IUIWeakEnumerableEventListener _SoftwareListListener;
		private readonly IUIWeakPropertyEventListener _SettingsServiceListener;
		private readonly IUIWeakPropertyEventListener _SoftwareListener;

		/// <summary>
		/// Taken from the solution in LazyInitialize and null before it; Version, IsUpdating and
		/// IsInstalled all compare against it.
		/// </summary>
		private ISoftware _Software;
		private ISolution _Solution;

		#endregion

		#region constructor

		[ImportingConstructor]
		public AvailableSolutionItemViewModel(
			[Import] ISettingsServiceContract settingsService,
			[Import] ILoggerFactory loggerFactory,
			[Import] IUIWeakEventListenerService weakEventListenerService,
			[Import] ILicenseServiceContract licenseService,
			[Import] ISoftwareInstallationServiceContract softwareInstallationService,
			[Import] ISimpleComponentModelServiceContract simpleComponentModelService,
			[Import] IMainThreadServiceContract mainThreadService,
			[Import] IContentSelectionService contentSelectionService,
			[Import] ISoftwareDataServiceContract softwareDataService)
		{
			_SettingsService = settingsService;
			_LicenseService = licenseService;
			_SoftwareInstallationService = softwareInstallationService;
			_SimpleComponentModelService = simpleComponentModelService;
			_MainThreadService = mainThreadService;
			_ContentSelectionService = contentSelectionService;
			_SoftwareDataService = softwareDataService;

			// Handlers are attached before any source is registered, so no source can raise events
			// into a listener without a handler.
			_LicenseServiceEventListener = weakEventListenerService.CreateWeakPropertyEventListeners();
			_LicenseServiceEventListener.PropertyChanged += OnLicenseServiceIsRefreshingChanged;

			_SoftwareInstallationServiceEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
			_SoftwareInstallationServiceEventListener.PropertyChanged += OnSoftwareInstallationServiceActiveInstallationPropertyChanged;

			_ActiveInstallationListener = weakEventListenerService.CreateWeakPropertyEventListeners();
			_ActiveInstallationListener.PropertyChanged += OnActiveInstallationPropertyChanged;

			_SolutionListener = weakEventListenerService.CreateWeakPropertyEventListener();
			_SolutionListener.PropertyChanged += OnSolutionPropertyChanged;

			_DataServiceEventListener = weakEventListenerService.CreateWeakPropertyEventListener();
			_DataServiceEventListener.PropertyChanged += OnSoftwareDataServiceIsRefreshingChanged;

			_SoftwareListListener = weakEventListenerService.CreateWeakEnumerableEventListener();
			_SoftwareListListener.CollectionChanged += OnSoftwareListCollectionChanged;

			_SettingsServiceListener = weakEventListenerService.CreateWeakPropertyEventListener();
			_SettingsServiceListener.PropertyChanged += OnSettingsServiceCultureChanged;

			_SoftwareListener = weakEventListenerService.CreateWeakPropertyEventListener();
			_SoftwareListener.PropertyChanged += OnSoftwarePropertyChanged;

			OpenSolutionCommand = new DelegateCommand(OnOpenSolution);

			_Logger = new Logger<AvailableSolutionItemViewModel>(loggerFactory);
			_Logger.LogTrace("ViewModel is created");
		}

		#endregion

		#region methods

		public void LazyInitialize(ValueTuple<ISolution> parameters)
		{
			// A second call returns at once, so new parameters are ignored and no source is
			// registered twice.
			if (IsInitialized)
				return;

			// A null solution throws ArgumentNullException naming parameters, before any state is
			// changed.
			_Solution = parameters.Item1 ?? throw new ArgumentNullException(nameof(parameters), $"{nameof(parameters.Item1)} is null");
			_Software = _Solution.Software;

			// The license buttons child view model is built for the same solution and kept for the
			// item's lifetime.
			LicenseButtons = _SimpleComponentModelService.GetContractedViewModelLazyInitialize<ILicenseButtonsUiContract>()
				.AddLazyParameter(_Solution)
				.LazyInitialize();

			_SolutionListener.Register(_Solution, string.Empty);
			_LicenseServiceEventListener.Register(new[] { _LicenseService }, nameof(ILicenseServiceContract.IsRefreshing), nameof(ILicenseServiceContract.TimeOfLastRefresh));
			_SoftwareInstallationServiceEventListener.Register(_SoftwareInstallationService, nameof(ISoftwareInstallationServiceContract.ActiveInstallation));
			// Changes to the software list only re-raise IsInstalled, which is recomputed from a
			// fresh snapshot.
			_SoftwareListListener.Register(_SoftwareDataService.SoftwareList);

			// The icon is copied once here; OnSolutionPropertyChanged copies it again whenever the
			// solution's Icon changes.
			Icon = _Solution.Icon;

			_DataServiceEventListener.Register(_SoftwareDataService, nameof(ISoftwareDataServiceContract.IsRefreshing));
			_SettingsServiceListener.Register(_SettingsService, nameof(ISettingsServiceContract.Culture));
			_SoftwareListener.Register(_Software, nameof(ISoftware.DisplayVersion));

			IsInitialized = true;
            _Logger.LogTrace("ViewModel is lazy initialized, type: {type}", GetType().Name);
        }

		/// <summary>
		/// Header shows the one-line display name and ToolTip the full display name, each indexed
		/// by the current culture.
		/// </summary>
		protected override object LocalizeHeader(object header)
		{
			return _Solution.OneLineDisplayName[_SettingsService.Culture];
		}

		protected override object LocalizeTooltip(object tooltip)
		{
			return _Solution.DisplayName[_SettingsService.Culture];
		}

		private void OnSoftwareListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			OnPropertyChanged(nameof(IsInstalled));
		}

		/// <summary>
		/// Maps each solution property to the item properties derived from it. For example, Name
		/// affects both Header and ToolTip. Icon is assigned rather than only notified, and other
		/// names are ignored.
		/// </summary>
		private void OnSolutionPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case nameof(ISolution.Id):
					OnPropertyChanged(nameof(Id));
					break;
				case nameof(ISoftwareItemName.Name):
					OnPropertyChanged(nameof(Header));
					OnPropertyChanged(nameof(ToolTip));
					break;
				case nameof(ISoftwareItemName.OneLineDisplayName):
					OnPropertyChanged(nameof(Header));
					break;
				case nameof(ISoftwareItemName.DisplayName):
					OnPropertyChanged(nameof(ToolTip));
					break;
				case nameof(ISolution.Icon):
					Icon = _Solution.Icon;
					break;
				case nameof(ISolution.IsProFunctionality):
					OnPropertyChanged(nameof(IsProFunctionality));
					break;
				case nameof(ISolution.IsTrialOrProFunctionality):
					OnPropertyChanged(nameof(IsTrialOrProFunctionality));
					break;
				case nameof(ISolution.HighestAvailableLicenseVariant):
					OnPropertyChanged(nameof(LicenseName));
					OnPropertyChanged(nameof(LicenseDescription));
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Every culture-dependent text is re-raised; Version and the numeric properties do not
		/// depend on culture and are left alone.
		/// </summary>
		private void OnSettingsServiceCultureChanged(object sender, PropertyChangedEventArgs e)
		{
			if (string.Equals(e.PropertyName, nameof(ISettingsServiceContract.Culture), StringComparison.InvariantCulture))
			{
				OnPropertyChanged(nameof(Header));
				OnPropertyChanged(nameof(ToolTip));
				OnPropertyChanged(nameof(LicenseName));
				OnPropertyChanged(nameof(LicenseDescription));
			}
		}

		private void OnSoftwarePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(ISoftware.DisplayVersion))
			{
				OnPropertyChanged(nameof(Version));
			}
		}

		/// <summary>
		/// Reacts only when a refresh ends, that is when IsRefreshing turns false; the start of a
		/// refresh raises nothing.
		/// </summary>
		private void OnSoftwareDataServiceIsRefreshingChanged(object sender, PropertyChangedEventArgs e)
		{
			if (string.Equals(e.PropertyName, nameof(ISoftwareDataServiceContract.IsRefreshing), StringComparison.InvariantCulture) && !_SoftwareDataService.IsRefreshing)
			{
				OnPropertyChanged(nameof(IsUpdating));
				OnPropertyChanged(nameof(Version));
				OnPropertyChanged(nameof(IsInstalled));
			}
		}

		/// <summary>
		/// A new TimeOfLastRefresh changes the date inside LicenseDescription, so that text is
		/// re-raised along with the refreshing flag.
		/// </summary>
		private void OnLicenseServiceIsRefreshingChanged(object sender, PropertyChangedEventArgs e)
		{
			if (string.Equals(e.PropertyName, nameof(ILicenseServiceContract.IsRefreshing), StringComparison.InvariantCulture))
			{
				OnPropertyChanged(nameof(IsRefreshingLicense));
			}
			else if (string.Equals(e.PropertyName, nameof(ILicenseServiceContract.TimeOfLastRefresh), StringComparison.InvariantCulture))
			{
				OnPropertyChanged(nameof(LicenseDescription));
			}
		}

		/// <summary>
		/// Each call builds a new content view model for this solution, passing false as the second
		/// lazy parameter.
		/// </summary>
		private IContentSolutionUiContract CreateSolutionItem()
		{
			return _SimpleComponentModelService.GetContractedViewModelLazyInitialize<IContentSolutionUiContract>()
				.AddLazyParameter(_Solution)
				.AddLazyParameter(false)
				.LazyInitialize();
		}

		private void OnOpenSolution()
		{
			// Setting SelectedContent is the whole open action; the selection service receives a
			// new item each time.
			_ContentSelectionService.SelectedContent = CreateSolutionItem();
		}

		/// <summary>
		/// State and InstalledMajorVersion feed the IsUpdating check, and StateProgress feeds
		/// UpdateProgress.
		/// </summary>
		private void OnActiveInstallationPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case nameof(ISoftwareInstallation.State):
				case nameof(ISoftwareInstallation.InstalledMajorVersion):
					OnPropertyChanged(nameof(IsUpdating));
					break;
				case nameof(ISoftwareInstallation.StateProgress):
					OnPropertyChanged(nameof(UpdateProgress));
					break;
			}
		}

		/// <summary>
		/// When the active installation is replaced, the installation listener follows it only if
		/// the software name and major version both match. Otherwise every registration is dropped.
		/// For example, the same name with a different major version unregisters. The notifications
		/// are then raised on the main thread.
		/// </summary>
		private void OnSoftwareInstallationServiceActiveInstallationPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(ISoftwareInstallationServiceContract.ActiveInstallation))
			{
				if (_SoftwareInstallationService.ActiveInstallation?.SoftwareName == _Software.Name
					&& _SoftwareInstallationService.ActiveInstallation?.InstalledMajorVersion == _Software.MajorVersion)
				{
					_ActiveInstallationListener.Register(new[] { _SoftwareInstallationService.ActiveInstallation }, nameof(ISoftwareInstallation.State), nameof(ISoftwareInstallation.OverallProgress), nameof(ISoftwareInstallation.StateProgress));
				}
				else
				{
					_ActiveInstallationListener.UnregisterAll();
				}

				_MainThreadService.CheckAccessAndInvoke(() =>
				{
					OnPropertyChanged(nameof(IsUpdating));
					OnPropertyChanged(nameof(UpdateProgress));
				}, MainThreadPriority.Normal);
			}
		}

		#endregion

		#region properties

		public bool IsRefreshingLicense => _LicenseService.IsRefreshing;
		public bool IsProFunctionality => _Solution.IsProFunctionality;
		public bool IsTrialOrProFunctionality => _Solution.IsTrialOrProFunctionality;
		/// <summary>
		/// Null when the solution has no highest available license variant.
		/// </summary>
		public string LicenseName => _Solution.HighestAvailableLicenseVariant?.DisplayName[_SettingsService.Culture];
		/// <summary>
		/// Before any license refresh time exists, the current local time is shown instead.
		/// </summary>
		public string LicenseDescription => ResourcesLocalization.Localize(LocalizationKey.WK__LicenseButton__LastCheck__Info, _SettingsService.CultureInfo, _LicenseService.TimeOfLastRefresh ?? DateTime.Now);
		/// <summary>
		/// Built from the software's version, display version and type, so a DisplayVersion change
		/// re-raises it.
		/// </summary>
		public string Version => SoftwareVersionDisplayHelper.CreateVersionString(_Software.Version, _Software.DisplayVersion, _Software.Type);
		/// <summary>
		/// The chain is true only when an installation with this name and major version is active and
		/// its state is one of Download, Downloading, PendingInstallation or Installing. For example,
		/// Installing gives true and any other state gives false.
		/// </summary>
		public bool IsUpdating => _SoftwareInstallationService.ActiveInstallation != null
			&& _SoftwareInstallationService.ActiveInstallation.SoftwareName == _Software.Name
			&& _SoftwareInstallationService.ActiveInstallation.InstalledMajorVersion == _Software.MajorVersion
			&& _SoftwareInstallationService.ActiveInstallation.State switch
		{
			InstallationState.Download or InstallationState.Downloading or InstallationState.PendingInstallation or InstallationState.Installing => true,
			_ => false,
		};
		/// <summary>
		/// Copies the software list into an array before checking whether this name and major
		/// version is installed.
		/// </summary>
		public bool IsInstalled => SoftwareDataHelpers.GetIsMajorVersionInstalled(_SoftwareDataService.SoftwareList.ToArray(), _Software.Name, _Software.MajorVersion);
		/// <summary>
		/// Gives NaN when no installation is active, so bindings can tell "no progress" from 0.
		/// </summary>
		public double UpdateProgress => _SoftwareInstallationService.ActiveInstallation?.StateProgress ?? double.NaN;
		public ILicenseButtonsUiContract LicenseButtons { get; private set; }

		public ICommand OpenSolutionCommand { get; }
		public string Id => _Solution.Id;

		#endregion
	}
}
