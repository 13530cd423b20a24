using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.Suite.ViewModels.Services;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Dialogs;

/// <summary>
///     View model for the <see cref="IUpdateLicenseDialogUiContract" /> dialog.
/// </summary>
internal abstract class UpdateLicenseDialogViewModel : SuiteModalDialogViewModel<Boolean>, IUpdateLicenseDialogUiContract
{
	#region Constructor

	/// <summary>
	///     Initializes a new instance of the <see cref="UpdateLicenseDialogViewModel" /> class.
	/// </summary>
	protected UpdateLicenseDialogViewModel(
		ISuiteDialogServiceExContract suiteDialogService,
		IDefaultApplicationLauncherServiceContract defaultApplicationLauncher,
		string url) : base(suiteDialogService)
	{
		// The launcher is not null-checked here, so a null launcher only fails when OnOpen runs.
		_DefaultApplicationLauncher = defaultApplicationLauncher;
		Url = url;
		OpenCommand = new DelegateCommand(OnOpen);
	}
	#endregion

	#region Methods

	/// <summary>
	///     Called when the <see cref="OpenCommand" /> got clicked.
	/// </summary>
	protected void OnOpen()
	{
		// Uses UrlToOpen, not Url: offline dialogs return Url, online dialogs return the url from
		// LazyInitialize, which is null before initialization.
		_DefaultApplicationLauncher.OpenUrlInDefaultBrowser(UrlToOpen);
	}

	/// <inheritdoc />
	[ExcludeFromCodeCoverage]
	protected override void OnClosed()
	{
		// Dropping the cached caption makes the next showing localize the title again, picking up
		// a changed language.
		_Caption = null;
		base.OnClosed();
	}
	#endregion

	#region Properties

	/// <summary>
	///     Gets the Url to open in <see cref="OnOpen" />.
	/// </summary>
	protected abstract string UrlToOpen { get; }

	/// <summary>
	///     Gets the caption of the dialog's window.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public override string Caption => _Caption ??= ResourcesLocalization.Localize(LocalizationKey.DialogTitleUpdateLicense);

	/// <inheritdoc />
	[ExcludeFromCodeCoverage]
	public override Boolean IsDragMoveAllowed => true;

	/// <inheritdoc cref="IUpdateLicenseDialogUiContract.ShowDetails" />
	[ExcludeFromCodeCoverage]
	public Boolean ShowDetails
	{
		get => _ShowDetails;
		// SetProperty raises change notification only through the base implementation, keeping the
		// bound details view in sync.
		set => SetProperty(ref _ShowDetails, value);
	}

	/// <inheritdoc cref="IUpdateLicenseDialogUiContract.Url" />
	public String Url { get; }

	/// <inheritdoc cref="IUpdateLicenseDialogUiContract.OpenCommand" />
	public ICommand OpenCommand { get; }
	#endregion

	#region Fields

	private readonly IDefaultApplicationLauncherServiceContract _DefaultApplicationLauncher;
	private Boolean _ShowDetails;
	private String? _Caption;
	#endregion
}
