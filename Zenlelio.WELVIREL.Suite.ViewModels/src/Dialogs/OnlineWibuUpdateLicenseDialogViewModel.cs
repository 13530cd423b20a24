using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Dialogs;

/// <summary>
///     View model for the <see cref="IOnlineWibuUpdateLicenseDialogUiContract" /> dialog.
/// </summary>
[ViewModelExport(typeof(IOnlineWibuUpdateLicenseDialogUiContract))]
[ExcludeFromCodeCoverage]
internal sealed class OnlineWibuUpdateLicenseDialogViewModel : OnlineUpdateLicenseDialogViewModel, IOnlineWibuUpdateLicenseDialogUiContract
{
	/// <summary>
	///     Initializes a new instance of the <see cref="OnlineWibuUpdateLicenseDialogViewModel" /> class.
	/// </summary>
	[ImportingConstructor]
	public OnlineWibuUpdateLicenseDialogViewModel(
		[Import] ISuiteDialogServiceExContract suiteDialogService,
		[Import] IDefaultApplicationLauncherServiceContract defaultApplicationLauncher)
		: base(suiteDialogService, defaultApplicationLauncher,
			"https://links.example/updatelicense-form",
			LocalizationKey.DialogContentUpdateLicenseActionOpenWibulog)
	{
	}
}
