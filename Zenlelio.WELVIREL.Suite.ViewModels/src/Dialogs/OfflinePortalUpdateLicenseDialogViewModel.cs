using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Dialogs;

/// <summary>
///     View model for the <see cref="IOfflinePortalUpdateLicenseDialogUiContract" /> dialog.
/// </summary>
[ViewModelExport(typeof(IOfflinePortalUpdateLicenseDialogUiContract))]
[ExcludeFromCodeCoverage]

internal sealed class OfflinePortalUpdateLicenseDialogViewModel : OfflineUpdateLicenseDialogViewModel, IOfflinePortalUpdateLicenseDialogUiContract
{
	/// <summary>
	///     Initializes a new instance of the <see cref="OfflinePortalUpdateLicenseDialogViewModel" /> class.
	/// </summary>
    [ImportingConstructor]
	public OfflinePortalUpdateLicenseDialogViewModel(
		[Import] ISuiteDialogServiceExContract suiteDialogService,
		[Import] IDefaultApplicationLauncherServiceContract defaultApplicationLauncher,
		[Import] ICommandLineOptionsServiceContract commandLineOptionsService)
		: base(suiteDialogService, defaultApplicationLauncher, commandLineOptionsService.Environment is ApplicationEnvironment.Production
				? "https://links.example/updatelicense-portal"
				: "https://portal-stage.example/software-license/licence-update/overview") { }
}
