using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels;

/// <summary>
/// The view model of the privacy policy within the settings area.
/// </summary>
[ViewModelExport(typeof(IPrivacyPolicySettingsStepItemUiContract))]
internal class PrivacyPolicySettingsStepItemViewModel : SettingsStepItemViewModel<IPrivacyPolicySettingsStepItemUiContract>,
	IPrivacyPolicySettingsStepItemUiContract
{
	private readonly ILoginServiceContract _LoginService;
	private readonly IMainThreadServiceContract _MainThreadService;
	private readonly IDefaultApplicationLauncherServiceContract _DefaultApplicationLauncher;
	private readonly ISettingsServiceContract _SettingsService;
	private readonly DelegateCommand _OpenDataProtectionPageInBrowserCommand;

	private bool _IsTelemetryConsentAvailable = true;

	private readonly ILogger<PrivacyPolicySettingsStepItemViewModel> _Logger;

	/// <summary>
	/// Initializes a new instance of the <see cref="PrivacyPolicySettingsStepItemViewModel"/> class.
	/// </summary>
	/// <param name="simpleComponentModelService">The service to access view models by contract.</param>
	/// <param name="loginService">The login service to access current user data.</param>
	/// <param name="mainThreadService">The service driving the main thread of the application.</param>
	/// <param name="defaultApplicationLauncher">The service used to launch default applications for URIs.</param>
	/// <param name="loggerFactory">The logger factory.</param>
	/// <param name="settingsService">The settings service.</param>
	[ImportingConstructor]
	public PrivacyPolicySettingsStepItemViewModel(
		[Import] ISimpleComponentModelServiceContract simpleComponentModelService,
		[Import] ILoginServiceContract loginService, [Import] IMainThreadServiceContract mainThreadService,
		[Import] IDefaultApplicationLauncherServiceContract defaultApplicationLauncher,
		[Import] Microsoft.Extensions.Logging.ILoggerFactory loggerFactory,
		[Import] ISettingsServiceContract settingsService)
		: base(simpleComponentModelService, LocalizationKey.PrivacypolicySettingsLabel, "PrivacyPolicy", 99)
	{
		_LoginService = loginService;
		_MainThreadService = mainThreadService;
		_DefaultApplicationLauncher = defaultApplicationLauncher;
		_SettingsService = settingsService;
		_LoginService.PropertyChanged += OnLoginServicePropertyChanged;
		_OpenDataProtectionPageInBrowserCommand = new DelegateCommand(OnOpenDataProtectionPageInBrowserCommand);
		_SettingsService.PropertyChanged += OnSettingsServicePropertyChanged;
		_Logger = new Logger<PrivacyPolicySettingsStepItemViewModel>(loggerFactory);
		_Logger.LogTrace("ViewModel is created");
	}

	private void OnOpenDataProtectionPageInBrowserCommand()
	{
		// Opens the vendor's data protection page through the default application launcher, so the
		// user's default browser handles it.
		_DefaultApplicationLauncher.OpenUrlInDefaultBrowser("https://www.vendor.example/data-protection");
	}

	private void OnLoginServicePropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		// A user change can also change the stored consent and whether a user is present, so both
		// bindings are refreshed.
		if (e.PropertyName == nameof(_LoginService.User))
		{
			OnPropertyChanged(nameof(TelemetryConsent));
			OnPropertyChanged(nameof(IsTelemetryConsentAvailable));
		}
	}

	private void OnSettingsServicePropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (string.Equals(e.PropertyName, nameof(_SettingsService.Culture),
			    StringComparison.InvariantCulture))
		{
			// The header is a localization key, so a culture change only needs a refresh for the
			// view to re-read the localized text.
			OnPropertyChanged(nameof(Header));
		}
	}

	#region Implementation of IPrivacyPolicySettingsStepItemUiContract

	/// <summary>
	/// Gets a value indicating whether user consented to telemetry data submission.
	/// </summary>
	public bool? TelemetryConsent
	{
		// No user, Undefined and Dissented all read as false, so the getter never returns null
		// even though the type allows it.
		get => _LoginService.User?.TelemetryConsent switch
		{
			Common.TelemetryConsent.Accepted => true,
			Common.TelemetryConsent.Declined => false,
			_ => false
		};
		set
		{
			var newConsent = value.HasValue
				? value.Value ? Common.TelemetryConsent.Accepted : Common.TelemetryConsent.Declined
				: Common.TelemetryConsent.Undefined;
			// Compares with the getter, not the stored enum, so setting null while the getter
			// reads false sends nothing.
			if (TelemetryConsent != value)
			{
				// Disables the toggle until the async change finishes, so a second click can't
				// start another request.
				_IsTelemetryConsentAvailable = false;
				OnPropertyChanged(nameof(IsTelemetryConsentAvailable));
				// The view is refreshed and the toggle re-enabled only after the service call
				// returns; if it throws, the toggle stays disabled.
				_MainThreadService.InvokeAsync(async () =>
				{
					await _LoginService.ChangeTelemetryConsentAsync(newConsent).ConfigureAwait(true);
					OnPropertyChanged(nameof(TelemetryConsent));
					_IsTelemetryConsentAvailable = true;
					OnPropertyChanged(nameof(IsTelemetryConsentAvailable));
				});
			}
		}
	}

	/// <summary>
	/// Gets a value indicating whether the telemetry consent is available.
	/// </summary>
	public bool IsTelemetryConsentAvailable => _IsTelemetryConsentAvailable && _LoginService.User != null;

	/// <summary>
	/// Gets the command to open the data protection page.
	/// </summary>
	public ICommand OpenDataProtectionPageInBrowserCommand => _OpenDataProtectionPageInBrowserCommand;

	/// <summary>
	/// Gets a value indicating whether this instance is available.
	/// </summary>
	public override bool IsAvailable => _SettingsService.CollectTelemetryData;

	#endregion
}
