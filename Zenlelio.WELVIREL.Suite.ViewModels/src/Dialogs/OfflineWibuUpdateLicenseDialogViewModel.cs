using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Dialogs;

/// <summary>
///     View model for the <see cref="IOfflineWibuUpdateLicenseDialogUiContract" /> dialog.
/// </summary>
[ViewModelExport(typeof(IOfflineWibuUpdateLicenseDialogUiContract))]
[ExcludeFromCodeCoverage]
internal sealed class OfflineWibuUpdateLicenseDialogViewModel : OfflineUpdateLicenseDialogViewModel, IOfflineWibuUpdateLicenseDialogUiContract
{
	/// <summary>
	///     Initializes a new instance of the <see cref="OfflineWibuUpdateLicenseDialogViewModel" /> class.
	/// </summary>
    [ImportingConstructor]
	public OfflineWibuUpdateLicenseDialogViewModel(
		[Import] ISuiteDialogServiceExContract suiteDialogService,
		[Import] IDefaultApplicationLauncherServiceContract defaultApplicationLauncher)
		: base(suiteDialogService, defaultApplicationLauncher, "https://links.example/updatelicense-form") { }
}
