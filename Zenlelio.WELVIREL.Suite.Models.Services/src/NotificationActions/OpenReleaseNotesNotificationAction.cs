/*
 * Notification action that opens the release notes of one software version in the user's
 * configured culture. Execute looks the software up by exact name and version, indexes its release
 * notes by the settings culture, and opens them while a busy cursor is shown. When the notes are
 * missing or not accessible, it shows a localized information box instead. Failures inside the
 * lookup and open steps are logged, not rethrown.
 */
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Enumerations;

namespace Zenlelio.WELVIREL.Suite.Models.Services.NotificationActions;

internal sealed class OpenReleaseNotesNotificationAction
	: NotificationAction
{
    #region Constructors
    /// <inheritdoc />
    public OpenReleaseNotesNotificationAction()
    {
        // Sets only the instruction text; SoftwareName and SoftwareVersion stay null unless they
        // are set through their init accessors.
        Instruction = new ResourcesSerializableLocalizationData(LocalizationKey.KeyNAVIGATE_TO_RELEASE_NOTES);
    }

    public OpenReleaseNotesNotificationAction(string softwareName, Version version)
        : this()
    {
        // Both values are required: a null, empty or whitespace name throws ArgumentException, and
        // a null version throws ArgumentNullException.
        ArgumentException.ThrowIfNullOrWhiteSpace(softwareName);

        SoftwareName = softwareName;
        SoftwareVersion = version ?? throw new ArgumentNullException(nameof(version));
    }
    #endregion

    #region Overrides of NotificationAction

    /// <inheritdoc />
    protected override async void Execute(ISimpleComponentModelServiceContract simpleComponentModelService)
    {
        ArgumentNullException.ThrowIfNull(simpleComponentModelService);

        ILoggerFactory loggerFactory = simpleComponentModelService.GetExportedValue<ILoggerFactory>();
        Logger<OpenReleaseNotesNotificationAction> logger = new(loggerFactory);
        try
        {
            logger.LogInformation("navigating to software {softwareName} version {version}", SoftwareName, SoftwareVersion);
            ISoftwareDataServiceContract softwareDataService = simpleComponentModelService.GetExportedValue<ISoftwareDataServiceContract>();
            ISettingsServiceContract settingsService = simpleComponentModelService.GetExportedValue<ISettingsServiceContract>();
            ISuiteDialogServiceContract dialogService = simpleComponentModelService.GetExportedValue<ISuiteDialogServiceContract>();
            IUICursorService cursorService = simpleComponentModelService.GetExportedValue<IUICursorService>();
            // Name matching is case-sensitive under the invariant culture, and the version must be
            // equal. So "App" 2.0 matches neither "app" 2.0 nor "App" 2.0.1.
            ISoftware software = softwareDataService.SoftwareList.FirstOrDefault(software => string.Equals(software.Name, SoftwareName, StringComparison.InvariantCulture) && software.Version == SoftwareVersion);
            if (software is not null)
            {
                // The release notes are chosen by the settings culture; a null result for that
                // culture falls through to the information box below.
                ISoftwareReleaseNotes releaseNotes = software.ReleaseNotes[settingsService.Culture];
                if (releaseNotes is not null && releaseNotes.GetIsAccessible())
                {
	                try
	                {
		                // The finally block restores the arrow cursor whether OpenAsync completes
		                // or throws, so the hourglass is never left showing.
		                cursorService.ActiveCursor = EUICursors.Hourglass;
		                await releaseNotes.OpenAsync();
	                }
	                finally
	                {
		                cursorService.ActiveCursor = EUICursors.Arrow;
	                }
                }
                else
                {
                    string title = ResourcesLocalization.Localize(LocalizationKey.KeyRELEASE_NOTES, settingsService.CultureInfo);
                    string noReleaseNotesAvailableMessage = ResourcesLocalization.Localize(LocalizationKey.KeyNO_RELEASE_NOTES_AVAILABLE, settingsService.CultureInfo);
                    dialogService.ShowUIMessageBox(noReleaseNotesAvailableMessage, title, EUIMessageBoxButton.OK, EUIMessageBoxIcon.INFORMATION);
                    logger.LogWarning("Release notes of {softwareName} {version} not accessible", SoftwareName, SoftwareVersion);
                }
            }
            else
            {
                // When the software is not found, only a warning is logged; the user sees no
                // message box in this case.
                logger.LogWarning("Software {softwareName} version {version} not found", SoftwareName, SoftwareVersion);
            }
        }
        catch (Exception exception)
        {
            // log exception
            logger.LogError(exception, "Failed to navigate to software {softwareName} version {version}", SoftwareName, SoftwareVersion);
        }
    }
    #endregion

    #region Properties
	public string SoftwareName { get; init; }

    public Version SoftwareVersion { get; init; }
	#endregion
}
