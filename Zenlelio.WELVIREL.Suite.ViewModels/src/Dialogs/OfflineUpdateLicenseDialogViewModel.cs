using System.Diagnostics.CodeAnalysis;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Dialogs;

/// <summary>
///     View model for the <see cref="IUpdateLicenseDialogUiContract" /> dialog.
/// </summary>
[ExcludeFromCodeCoverage]
internal abstract class OfflineUpdateLicenseDialogViewModel : UpdateLicenseDialogViewModel
{
	/// <summary>
	///     Initializes a new instance of the <see cref="OfflineUpdateLicenseDialogViewModel" /> class.
	/// </summary>
	protected OfflineUpdateLicenseDialogViewModel(
		ISuiteDialogServiceExContract suiteDialogService,
		IDefaultApplicationLauncherServiceContract defaultApplicationLauncher,
		string url) : base(suiteDialogService, defaultApplicationLauncher, url)
	{
	}

	/// <summary>
	/// Button list is built lazily and cached per showing; OnClosed drops it so the next showing
	/// rebuilds it with fresh localized text.
	/// </summary>
	private IList<IUIDialogButton>? _Buttons;

	/// <inheritdoc />
	protected override void OnClosed()
	{
		// Cleared before the base call so the cache is already empty while the base close logic
		// runs.
		_Buttons = null;
		base.OnClosed();
	}

	/// <summary>
	///     Gets the collection of buttons visible in the dialog's footer.
	/// </summary>
	/// <returns>Collection of buttons for the dialog footer.</returns>
	public override IList<IUIDialogButton> Buttons => _Buttons ??= new List<IUIDialogButton>(1)
	{
		new UIDialogButton(ResourcesLocalization.Localize(LocalizationKey.DialogContentUpdateLicenseActionOk), _ =>
		{
			// The single button is the cancel button yet sets Result to true, so dismissing by
			// cancel also reports true.
			Result = true;
			Close();
		}, isDefault: false, isCancel: true),
	};

	/// <inheritdoc />
	protected override string UrlToOpen => Url;
}
