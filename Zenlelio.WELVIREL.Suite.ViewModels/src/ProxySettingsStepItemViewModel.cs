using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Security;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.ViewModels.Helpers;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels;

/// <summary>
/// The view model of the proxy within the settings area.
/// </summary>
[ViewModelExport(typeof(IProxySettingsStepItemUiContract))]
internal class ProxySettingsStepItemViewModel : SettingsStepItemViewModel<IProxySettingsStepItemUiContract>,
	IProxySettingsStepItemUiContract
{
	private readonly INetworkStateServiceContract _NetworkStateService;
	private readonly ISettingsServiceContract _SettingsService;
	private readonly IUIWeakPropertyEventListeners _NetworkStateListener;

	private readonly ILogger<ProxySettingsStepItemViewModel> _Logger;

	private readonly ValidationViewModel.UriValidationRule _UriValidationRule =
		new ValidationViewModel.UriValidationRule(UriKind.Absolute);

	private readonly ValidationViewModel.UnsignedShortIntegerValidationRule _PortRangeValidationRule =
		new ValidationViewModel.UnsignedShortIntegerValidationRule(1, 65535);

	/// <summary>
	/// Initializes a new instance of the <see cref="ProxySettingsStepItemViewModel"/> class.
	/// </summary>
	/// <param name="simpleComponentModelService">The service to access view models by contract.</param>
	/// <param name="networkStateService">The network state service to supply the internet connection state.</param>
	/// <param name="settingsService">The settings service.</param>
	/// <param name="weakEventListenerService">The weak event listener service.</param>
	/// <param name="loggerFactory">The logger factory.</param>
	[ImportingConstructor]
	public ProxySettingsStepItemViewModel(
		[Import] ISimpleComponentModelServiceContract simpleComponentModelService,
		[Import] INetworkStateServiceContract networkStateService, [Import] ISettingsServiceContract settingsService,
		[Import] IUIWeakEventListenerService weakEventListenerService,
		[Import] ILoggerFactory loggerFactory)
		: base(simpleComponentModelService, LocalizationKey.ProxySettingsLabel, "Proxy", 1)
	{
		// This page's content can be taller than the main area, so vertical scrolling is switched
		// on before the base class reads it.
		_IsMainAreaVerticallyScrollable = true;
		_NetworkStateService = networkStateService;
		_SettingsService = settingsService;

		// Address and port may be empty unless a manual proxy is chosen; SetProxyType keeps these
		// flags in step after that.
		_UriValidationRule.IgnoreEmptyValues = IsManualProxy != true;
		_PortRangeValidationRule.IgnoreEmptyValues = IsManualProxy != true;

		_NetworkStateListener = weakEventListenerService.CreateWeakPropertyEventListeners();
		_NetworkStateListener.PropertyChanged += OnInternetAvailabilityChanged;
		// Uses weak listeners, so the long-lived network service does not keep this view model
		// alive.
		_NetworkStateListener.Register([_NetworkStateService],
			nameof(_NetworkStateService.InternetConnectionState),
			nameof(_NetworkStateService.IsCheckingConnection));

		_SettingsService.PropertyChanged += OnSettingsServicePropertyChanged;

		// Pending leaves IsInternetAvailable false. Later state changes update this stored value
		// in the same way before raising notifications.
		UpdateIsInternetAvailable();

		AddValidationRules(nameof(ProxyAddress), _UriValidationRule);
		AddValidationRules(nameof(ProxyPort), _PortRangeValidationRule);
		_Logger = new Logger<ProxySettingsStepItemViewModel>(loggerFactory);
		_Logger.LogTrace("ViewModel is created");
	}

	/// <summary>
	/// Storing a password turns on authentication if it is off, and the write through ProxySettings
	/// then causes the refresh. If it is already on, the refresh is requested here.
	/// </summary>
	public void SetProxyUserPassword(string password)
	{
		_SettingsService.SetProxyUserPassword(password);
		if (UseProxyAuthentication == false)
		{
			UseProxyAuthentication = true;
		}
		else
		{
			_NetworkStateService.RefreshNetworkStateAsync();
		}
	}

	public SecureString GetProxyUserPassword() => _SettingsService.GetProxyUserPassword();

	private void UpdateIsInternetAvailable()
	{
		if (_NetworkStateService.InternetConnectionState != NetworkState.Pending)
		{
			IsInternetAvailable = _NetworkStateService.InternetConnectionState == NetworkState.Online;
		}
	}

	private void OnInternetAvailabilityChanged(object sender, PropertyChangedEventArgs e)
	{
		UpdateIsInternetAvailable();
		OnPropertyChanged(nameof(IsCheckingConnection));
		OnPropertyChanged(nameof(IsInternetAvailable));
		OnPropertyChanged(nameof(InternetConnectionState));
	}

	private void SetProxyType(ProxyType proxyType, ProxySettings proxySettings = null)
	{
		if (proxySettings == null)
		{
			proxySettings = _SettingsService.ProxySettings;
		}

		_UriValidationRule.IgnoreEmptyValues = proxyType != ProxyType.MANUAL_PROXY;
		_PortRangeValidationRule.IgnoreEmptyValues = proxyType != ProxyType.MANUAL_PROXY;
		// Always gives the same value as proxyType; the with expression only copies the other
		// settings unchanged.
		proxySettings = proxySettings with { Type = proxyType is ProxyType.MANUAL_PROXY ? ProxyType.MANUAL_PROXY : proxyType };
		// Writing ProxySettings raises the settings service event, which clears field errors and
		// refreshes the proxy fields.
		_SettingsService.ProxySettings = proxySettings;

		// Update our radio button states
		OnPropertyChanged(nameof(IsNoProxy));
		OnPropertyChanged(nameof(IsSystemProxy));
		OnPropertyChanged(nameof(IsManualProxy));
	}

	private void OnSettingsServicePropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (string.Equals(e.PropertyName, nameof(_SettingsService.Culture),
			    StringComparison.InvariantCulture))
		{
			OnPropertyChanged(nameof(Header));
		}
		else if (string.Equals(e.PropertyName, nameof(_SettingsService.ProxySettings), StringComparison.InvariantCulture))
		{
			// Remove any validation steps we performed to trigger property change notifications.
			// Otherwise we will show validation errors for unmanageable proxy scenario.
			Errors.Where(pair => pair.First is nameof(ProxyAddress) or nameof(ProxyPort) or nameof(ProxyUserName)
				or nameof(UseProxyAuthentication)).ToList().ForEach(p => Errors.Remove(p));

			OnPropertyChanged(nameof(ProxyAddress));
			OnPropertyChanged(nameof(ProxyPort));
			OnPropertyChanged(nameof(ProxyUserName));
			OnPropertyChanged(nameof(UseProxyAuthentication));
		}
	}

	#region Implementation of IProxySettingsStepItemUiContract

	/// <summary>
	/// Gets or sets a value indicating whether no explicit Proxy configuration wanted.
	/// </summary>
	public bool IsNoProxy
	{
		get => _SettingsService.ProxySettings.Type == ProxyType.NO_PROXY;
		set
		{
			// Radio buttons also send false to the option being cleared; ignoring false keeps that
			// from overwriting the type just chosen.
			if (value)
			{
				SetProxyType(ProxyType.NO_PROXY);
			}
		}
	}

	/// <summary>
	/// Gets or sets a value indicating whether automatic Proxy discovery should be used (system/browser settings).
	/// </summary>
	public bool IsSystemProxy
	{
		get => _SettingsService.ProxySettings.Type == ProxyType.SYSTEM_PROXY;
		set
		{
			if (value)
			{
				SetProxyType(ProxyType.SYSTEM_PROXY);
			}
		}
	}

	/// <summary>
	/// Gets or sets a value indicating whether manual Proxy connection should be used.
	/// </summary>
	public bool IsManualProxy
	{
		get => _SettingsService.ProxySettings.Type == ProxyType.MANUAL_PROXY;
		set
		{
			if (value)
			{
				SetProxyType(ProxyType.MANUAL_PROXY);
			}
		}
	}

	/// <summary>
	/// Gets or sets the proxy URL when <see cref="IsManualProxy"/> is configured.
	/// </summary>
	public string ProxyAddress
	{
		get => _SettingsService.ProxySettings.Address.Trim();
		set
		{
			bool isValid = Validate(value, nameof(ProxyAddress));
			// Compares against the untrimmed input, so " host" and "host" count as different and
			// the trimmed value is stored.
			if (!string.Equals(_SettingsService.ProxySettings.Address, value,
				    StringComparison.InvariantCulture) && isValid)
			{
				_SettingsService.ProxySettings = _SettingsService.ProxySettings with { Address = value.Trim() };
			}
		}
	}

	/// <summary>
	/// Gets or sets the proxy port when <see cref="IsManualProxy"/> is configured.
	/// Valid range: 1-65535
	/// </summary>
	public int ProxyPort
	{
		get => _SettingsService.ProxySettings.Port;
		set
		{
			// Invalid values, such as 0 or anything above 65535, are recorded as errors and not
			// stored.
			bool isValid = Validate(value, nameof(ProxyPort));
			if (_SettingsService.ProxySettings.Port != value && isValid )
			{
				_SettingsService.ProxySettings = _SettingsService.ProxySettings with { Port = value };
			}
		}
	}

	/// <summary>
	/// Enables/disables proxy authentication usage.
	/// </summary>
	public bool UseProxyAuthentication
	{
		get => _SettingsService.ProxySettings.UseProxyAuthentication;
		set
		{
			bool isValid = Validate(value, nameof(UseProxyAuthentication));
			if (_SettingsService.ProxySettings.UseProxyAuthentication != value && isValid)
			{
				_SettingsService.ProxySettings = _SettingsService.ProxySettings with { UseProxyAuthentication = value };
			}
		}
	}

	/// <summary>
	/// Gets or sets the proxy username when <see cref="IsManualProxy"/> is configured.
	/// The password is stored separately using <see cref="IProxySettingsStepItemUiContract.SetProxyUserPassword"/>.
	/// </summary>
	public string ProxyUserName
	{
		get => _SettingsService.ProxySettings.ProxyUserName;
		set
		{
			bool isValid = Validate(value, nameof(ProxyUserName));
			if (!string.Equals(_SettingsService.ProxySettings.ProxyUserName, value,
				    StringComparison.InvariantCulture) && isValid)
			{
				_SettingsService.ProxySettings = _SettingsService.ProxySettings with { ProxyUserName = value };
			}
		}
	}

	/// <summary>
	/// Gets a value indicating whether the network connectivity is currently checked.
	/// </summary>
	public bool IsCheckingConnection => _NetworkStateService.IsCheckingConnection;

	/// <summary>
	/// Gets the internet connection state.
	/// </summary>
	public NetworkState InternetConnectionState => _NetworkStateService.InternetConnectionState;

	/// <summary>
	/// Gets a value indicating whether internet is connected.
	/// </summary>
	public bool IsInternetAvailable { get; private set; }

	#endregion
}
