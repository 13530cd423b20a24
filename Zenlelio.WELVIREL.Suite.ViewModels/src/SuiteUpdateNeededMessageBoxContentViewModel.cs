/*
 * Holds the description and link shown in a message box's content, and opens that link in the
 * default browser through the launcher service when OpenUrlCommand runs.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;

using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels;

[ViewModelExport(typeof(ISuiteUpdateNeededMessageBoxContentUiContract))]
[PartCreationPolicy(CreationPolicy.NonShared)]
public class SuiteUpdateNeededMessageBoxContentViewModel : UIViewModel, ISuiteUpdateNeededMessageBoxContentUiContract
{
	private readonly IDefaultApplicationLauncherServiceContract _DefaultApplicationLauncher;

	/// <summary>
	/// The parameterless constructor used by composition sets only Url, so Description,
	/// OpenUrlCommand and the launcher stay null.
	/// </summary>
	[ImportingConstructor]
	public SuiteUpdateNeededMessageBoxContentViewModel()
	{
		Url = "about:blank";
	}

	public SuiteUpdateNeededMessageBoxContentViewModel(ILocalizationData description, string url, IDefaultApplicationLauncherServiceContract defaultApplicationLauncher)
	{
		ArgumentNullException.ThrowIfNull(description);
		// Checks run in order: a null description throws first, then a null, empty or whitespace
		// URL, then a null launcher.
		ArgumentException.ThrowIfNullOrWhiteSpace(url);
		_DefaultApplicationLauncher = defaultApplicationLauncher ?? throw new ArgumentNullException(nameof(defaultApplicationLauncher));

		Url = url;
		Description = description;
		OpenUrlCommand = new DelegateCommand(OpenLink);
	}

	/// <summary>
	/// The launcher's return value is discarded.
	/// </summary>
	private void OpenLink() => _ = _DefaultApplicationLauncher.OpenUrlInDefaultBrowser(Url);

	public ILocalizationData Description { get; }

	public string Url { get; }

	public ICommand OpenUrlCommand { get; }
}
