using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Dialogs;

/// <summary>
///     View model for the <see cref="IOnlinePortalUpdateLicenseDialogUiContract" /> dialog.
/// </summary>
[ViewModelExport(typeof(IOnlinePortalUpdateLicenseDialogUiContract))]
[ExcludeFromCodeCoverage]
internal sealed class OnlinePortalUpdateLicenseDialogViewModel : OnlineUpdateLicenseDialogViewModel, IOnlinePortalUpdateLicenseDialogUiContract
{
	/// <summary>
	///     Initializes a new instance of the <see cref="OnlinePortalUpdateLicenseDialogViewModel" /> class.
	/// </summary>
	[ImportingConstructor]
	public OnlinePortalUpdateLicenseDialogViewModel(
		[Import] ISuiteDialogServiceExContract suiteDialogService,
		[Import] IDefaultApplicationLauncherServiceContract defaultApplicationLauncher,
		[Import] ICommandLineOptionsServiceContract commandLineOptionsService)
		: base(suiteDialogService, defaultApplicationLauncher,
			commandLineOptionsService.Environment is ApplicationEnvironment.Production
				? "https://links.example/updatelicense-portal"
				: "https://portal-stage.example/software-license/licence-update/overview",
			LocalizationKey.DialogContentUpdateLicenseActionOpenPortal)
	{
	}
}
