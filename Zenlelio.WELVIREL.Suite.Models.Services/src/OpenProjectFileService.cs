/*
 * Decides how to open a project file: it validates the path, then launches the software recorded
 * for that file or falls back to a modal dialog. Validation comes first in both public entry
 * points. It checks that the path is not blank, that the file exists, and that its extension is
 * registered by a solution of an installed product. A stored association launches a matching
 * solution or configuration directly. Without one, the user either sees an error or gets the open
 * dialog. All user-facing errors go through ShowMessageBox, which switches to a standalone box
 * when the application sits in the tray.
 */
using System.ComponentModel.Composition;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

/// <summary>
/// Exported under the contract interface; its dependencies are supplied through the importing
/// constructor.
/// </summary>
[Export(typeof(IOpenProjectFileServiceContract))]
internal class OpenProjectFileService : IOpenProjectFileServiceContract
{
	private readonly IFileServiceContract _FileService;
	private readonly ISoftwareDataServiceContract _SoftwareDataService;
	private readonly ISuiteDialogServiceContract _DialogService;
	private readonly IApplicationServiceContract _ApplicationService;
	private readonly ILogger<OpenProjectFileService> _Logger;

	[ImportingConstructor]
	public OpenProjectFileService(
		[Import] IFileServiceContract fileService,
		[Import] ISoftwareDataServiceContract softwareDataService,
		[Import] ISuiteDialogServiceContract dialogService,
		[Import] IApplicationServiceContract applicationService,
		[Import] ILoggerFactory loggerFactory)
	{
		_FileService = fileService;
		_SoftwareDataService = softwareDataService;
		_DialogService = dialogService;
		_ApplicationService = applicationService;
		_Logger = new Logger<OpenProjectFileService>(loggerFactory);
		_Logger.LogTrace("Service is started");
	}

	/// <summary>
	/// Returns true when a process start was issued or the shown dialog reported success; any
	/// validation failure returns false before the association lookup.
	/// </summary>
	public bool OpenProject(string filePath, bool suppressDialog = false)
	{
		if (!ValidateFilePath(filePath))
		{
			return false;
		}

		// Open file by association
		_Logger.LogInformation("Open file {filePath}", filePath);

		// Check for existing association first
		IProjectFileAssociation? existingAssociation = _SoftwareDataService.GetProjectFileAssociationAsync(filePath).ConfigureAwait(false).GetAwaiter().GetResult();
		// An association is used only if it exists and both its project file and its product are
		// available. Otherwise control falls through as if nothing were stored.
		if (existingAssociation != null && existingAssociation.IsProjectFileAvailable && existingAssociation.IsProductAvailable)
		{
			return OpenWithStoredAssociation(existingAssociation, suppressDialog);
		}

		// With dialogs suppressed and no usable association, the user only gets an error box and
		// nothing is opened.
		if (suppressDialog)
		{
			ShowMessageBox(ResourcesLocalization.Localize(LocalizationKey.II1124), ResourcesLocalization.Localize(LocalizationKey.II1125), Zenlelio.WELVIREL.UI.EUIMessageBoxIcon.ERROR);
			return false;
		}

		return OpenDialog(filePath);
	}

	/// <summary>
	/// Any blank argument throws before validation. Edit mode changes only the missing-file
	/// message.
	/// </summary>
	public bool EditProjectFileAssociation(string filePath, string softwareName, string majorVersion, string id, string displayName)
	{
		ArgumentException.ThrowIfNullOrWhiteSpace(filePath);
		ArgumentException.ThrowIfNullOrWhiteSpace(softwareName);
		ArgumentException.ThrowIfNullOrWhiteSpace(majorVersion);
		ArgumentException.ThrowIfNullOrWhiteSpace(id);
		ArgumentException.ThrowIfNullOrWhiteSpace(displayName);

		if (!ValidateFilePath(filePath, true))
		{
			return false;
		}

		return OpenEditDialog(filePath, softwareName, majorVersion, id, displayName);
	}

	/// <summary>
	/// The result is read after the modal dialog closes, so it reflects the user's choice.
	/// </summary>
	private bool OpenDialog(string filePath)
	{
		IOpenProjectFileDialog dialog = _DialogService.CreateOpenProjectFileDialog(filePath);
		dialog.ShowModal();
		return dialog.Result;
	}

	private bool OpenEditDialog(string filePath, string softwareName, string majorVersion, string id, string displayName)
	{
		IOpenProjectFileDialog dialog = _DialogService.CreateEditProjectFileAssociationDialog(filePath, softwareName, majorVersion, id, displayName);
		dialog.ShowModal();
		return dialog.Result;
	}

	private bool OpenWithStoredAssociation(IProjectFileAssociation association, bool suppressDialog)
	{
		List<ISoftware> candidateSoftware = _SoftwareDataService.SoftwareList
			.Where(s => s.IsInstalled &&
						string.Equals(s.Name, association.SoftwareName, StringComparison.OrdinalIgnoreCase) &&
						string.Equals(s.MajorVersion, association.MajorVersion, StringComparison.OrdinalIgnoreCase))
			.ToList();

		// Iterate solutions
		ISolution? solution = candidateSoftware.SelectMany(s => s.Solutions).FirstOrDefault(sol => string.Equals(sol.Id, association.Id, StringComparison.OrdinalIgnoreCase));
		// Solutions are searched before configurations, so an id present in both resolves to the
		// solution. Candidates are installed entries whose name and major version match ignoring
		// case, e.g. a stored "Tool"/"5" matches an installed "TOOL"/"5".
		if (solution != null)
		{
			// A matched solution that cannot start returns false without trying configurations or
			// the dialog.
			if (!solution.GetCanCreateStartProcess())
			{
				_Logger.LogWarning("Cannot start process for solution '{id}'", association.Id);
				return false;
			}
			_Logger.LogInformation("Opening project {filePath} with stored association: solution '{id}'", association.ProjectFile, association.Id);
			using ISuiteProcess process = solution.CreateStartProcess(association.ProjectFile);
			// The process object is disposed when the block ends, after the start call.
			process.StartUnsafe();
			return true;
		}

		// Iterate configurations
		ISolutionConfiguration? configuration = candidateSoftware.SelectMany(s => s.Configurations).FirstOrDefault(conf => string.Equals(conf.Id, association.Id, StringComparison.OrdinalIgnoreCase));
		if (configuration != null)
		{
			if (!configuration.GetCanCreateStartProcess())
			{
				_Logger.LogWarning("Cannot start process for configuration '{id}'", association.Id);
				return false;
			}
			_Logger.LogInformation("Opening project {filePath} with stored association: configuration '{id}'", association.ProjectFile, association.Id);
			using ISuiteProcess process = configuration.CreateStartProcess(association.ProjectFile);
			process.StartUnsafe();
			return true;
		}

		// No match found → fallback
		_Logger.LogWarning("Stored association id '{id}' not found in installed software '{softwareName}' {majorVersion}. Falling back to dialog", association.Id, association.SoftwareName, association.MajorVersion);
		// With dialogs suppressed this returns false silently; unlike OpenProject, no message box
		// is shown.
		return !suppressDialog && OpenDialog(association.ProjectFile);
	}

	/// <summary>
	/// Each failure logs and returns false; only the blank-path case shows no message box.
	/// </summary>
	private bool ValidateFilePath(string filePath, bool isEditMode = false)
	{
		if (string.IsNullOrWhiteSpace(filePath))
		{
			_Logger.LogError("File path is null or empty");
			return false;
		}

		if (!_FileService.Exists(filePath))
		{
			ShowMessageBox(ResourcesLocalization.Localize(isEditMode ? LocalizationKey.II1133 : LocalizationKey.II1077), ResourcesLocalization.Localize(LocalizationKey.II1076), Zenlelio.WELVIREL.UI.EUIMessageBoxIcon.ERROR);
			_Logger.LogError("File {filePath} not found", filePath);
			return false;
		}

		// Collect solutions of installed products and their project extensions
		List<ISolution> solutions = _SoftwareDataService.SoftwareList
			.Where(s => s.IsInstalled && s.Type == SoftwareType.Product)
			.SelectMany(s => s.Solutions)
			.ToList();
		// Extensions come from each solution and from its configuration template; null lists are
		// skipped and blank entries dropped. Only Product-type software counts here, while the
		// association lookup accepts any installed software.
		List<string> availableExtensions = solutions
			.SelectMany(sol => sol.ProjectExtensions ?? Enumerable.Empty<string>())
			.Concat(solutions.SelectMany(sol => sol.ConfigurationTemplate?.ProjectExtensions ?? Enumerable.Empty<string>()))
			.Where(ext => !string.IsNullOrWhiteSpace(ext))
			.Distinct()
			.ToList();
		// For "C:\data\plant.prj" this yields "prj". A file with no extension yields an empty
		// string and fails the check below.
		string extension = Path.GetExtension(filePath).TrimStart('.');

		// Contains ignores letter case, so "PRJ" matches a registered "prj".
		if (string.IsNullOrWhiteSpace(extension) || !availableExtensions.Contains(extension, StringComparer.OrdinalIgnoreCase))
		{
			// The extension is passed into the localized text so the warning can name it.
			ShowMessageBox(ResourcesLocalization.Localize(LocalizationKey.II1078), ResourcesLocalization.Localize(LocalizationKey.II1079, extension), Zenlelio.WELVIREL.UI.EUIMessageBoxIcon.WARNING);
			_Logger.LogError("No product or configuration is associated with this file extension {extension}", extension);
			return false;
		}
		return true;
	}

	private void ShowMessageBox(string instruction, string text, Zenlelio.WELVIREL.UI.EUIMessageBoxIcon icon)
	{
		// In the tray there is no visible main window, so a standalone box with its own OK button
		// is created and disposed after showing.
		if (_ApplicationService.GetIsInTray())
		{
			// Show standalone message box when application is in tray
			using IMessageBoxDialog message = _DialogService.CreateUIMessageBoxStandalone();
			message.Instruction = instruction;
			message.Text = text;
			message.AddButton(new Zenlelio.WELVIREL.UI.UIMessageBoxButton(Zenlelio.WELVIREL.UI.EUIMessageBoxButton.OK));
			message.Icon = icon;
			message.ShowDialog();
		}
		else
		{
			// The in-window box adds its OK button through its Buttons collection instead of
			// AddButton.
			Zenlelio.WELVIREL.UI.IUIMessageBox message = _DialogService.CreateUIMessageBox();
			message.Instruction = instruction;
			message.Text = text;
			message.Buttons.Add(new Zenlelio.WELVIREL.UI.UIMessageBoxButton(Zenlelio.WELVIREL.UI.EUIMessageBoxButton.OK));
			message.Icon = icon;
			message.ShowDialog();
		}
	}
}
