using System.Diagnostics.CodeAnalysis;

using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Dialogs;

/// <summary>
///     A modal dialog requiring lazy initializing with url to display.
/// </summary>
[ExcludeFromCodeCoverage]
internal abstract class OnlineUpdateLicenseDialogViewModel : UpdateLicenseDialogViewModel, ILazyInitialization<ValueTuple<string>>
{
	/// <summary>
	///     Initializes a new instance of the <see cref="OnlineUpdateLicenseDialogViewModel" /> class.
	/// </summary>
	protected OnlineUpdateLicenseDialogViewModel(
		ISuiteDialogServiceExContract suiteDialogService,
		IDefaultApplicationLauncherServiceContract defaultApplicationLauncher,
		string url,
		LocalizationKey openLocalizationKey)
		: base(suiteDialogService, defaultApplicationLauncher, url)
	{
		// Label key for the first footer button, localized when Buttons is first read.
		_OpenLocalizationKey = openLocalizationKey;
	}

	private readonly LocalizationKey _OpenLocalizationKey;
	private bool _IsInitialized;
	private string? _UrlToOpen;
	private IList<IUIDialogButton>? _Buttons;

	/// <inheritdoc />
	public void LazyInitialize(ValueTuple<string> parameters)
	{
		// Repeated calls after the first are ignored until the dialog closes, even with a
		// different url.
		if(_IsInitialized)
		{
			return;
		}
		// Rejects blank urls; on failure the state stays uninitialized so a later call can still
		// succeed.
		if(string.IsNullOrWhiteSpace(parameters.Item1))
		{
			throw new ArgumentException("Item1 is null, empty or consist of white spaces.", nameof(parameters));
		}
		_UrlToOpen = parameters.Item1;
		_IsInitialized = true;
	}

	/// <inheritdoc />
	protected override void OnClosed()
	{
		// Reset so the next showing needs a fresh LazyInitialize call and rebuilds the buttons.
		_UrlToOpen = null;
		_IsInitialized = false;
		_Buttons = null;
		base.OnClosed();
	}

	/// <summary>
	///     Gets the collection of buttons for the dialog footer.
	/// </summary>
	/// <returns>Collection of buttons for the dialog footer.</returns>
	public override IList<IUIDialogButton> Buttons => _Buttons ??= new List<IUIDialogButton>(2)
	{
		new UIDialogButton(ResourcesLocalization.Localize(_OpenLocalizationKey), _ =>
		{
			// Opens the browser before recording the result and closing; the open button is the
			// cancel button, while Close is the default button.
			OnOpen();
			Result = true;
			Close();
		}, isDefault: false, isCancel: true),
		new UIDialogButton(ResourcesLocalization.Localize(LocalizationKey.DialogContentUpdateLicenseActionClose), _ => Close(), isDefault: true, isCancel: false)
	};

	/// <inheritdoc />
	protected override string UrlToOpen => _UrlToOpen!;

	/// <summary>
	/// Exposed only through the interface to the lazy initialization caller.
	/// </summary>
	bool ILazyInitialization<ValueTuple<string>>.IsInitialized => _IsInitialized;
}
