/*
 * Notification action that brings the suite window forward and navigates to the page for one
 * software version. Execute looks the software up by exact name and version, then chooses a target
 * by software type. Suite apps go to the update source settings, applications go to their
 * available-software page, and drivers go to the driver tab of the newest installed software that
 * depends on them. Navigation calls are started without being awaited; the driver path chains
 * three activations through continuations that run on the main thread.
 */
using Microsoft.Extensions.Logging;
using System.Linq;
using System.Threading.Tasks;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;

namespace Zenlelio.WELVIREL.Suite.Models.Services.NotificationActions;

internal sealed class SoftwareNavigationNotificationAction
	: NotificationAction
{
    #region Constructors
    /// <inheritdoc />
    public SoftwareNavigationNotificationAction()
    {
        // Both constructors set the instruction text and mark the action as the system default,
        // because the two-argument constructor chains to this one.
        Instruction = new ResourcesSerializableLocalizationData(LocalizationKey.KeyNAVIGATE_TO_SOFTWARE);
        IsSystemDefault = true;
    }

	public SoftwareNavigationNotificationAction(string softwareName, Version version)
        : this()
    {
        // Only null is rejected here; an empty name is stored as given.
        SoftwareName = softwareName ?? throw new ArgumentNullException(nameof(softwareName));
        SoftwareVersion = version ?? throw new ArgumentNullException(nameof(version));
    }
    #endregion

    #region Overrides of NotificationAction

    /// <inheritdoc />
    protected override void Execute(ISimpleComponentModelServiceContract simpleComponentModelService)
    {
        ArgumentNullException.ThrowIfNull(simpleComponentModelService);

        ILoggerFactory loggerFactory = simpleComponentModelService.GetExportedValue<ILoggerFactory>();
        ILogger logger = loggerFactory.CreateLogger(GetType());
        try
        {
            logger.LogInformation("navigating to software {softwareName} version {version}", SoftwareName, SoftwareVersion);
            ISoftwareDataServiceContract softwareDataService = simpleComponentModelService.GetExportedValue<ISoftwareDataServiceContract>();
            IRegionNavigationServiceContract regionNavigationService = simpleComponentModelService.GetExportedValue<IRegionNavigationServiceContract>();
            ISoftware software = softwareDataService.SoftwareList.FirstOrDefault(software => string.Equals(software.Name, SoftwareName, StringComparison.InvariantCulture) && software.Version == SoftwareVersion);

            //Open the application in Suite
            IApplicationServiceContract applicationService = simpleComponentModelService.GetExportedValue<IApplicationServiceContract>();
            // The window is raised before navigating, whether or not the software was found.
            if (applicationService.GetIsInTray())
            {
                applicationService.BringToFront();
            }

            //Navigate to the selected software
            if (software is null)
            {
                logger.LogWarning("Software {softwareName} version {version} not found", SoftwareName, SoftwareVersion);
                // Unknown software falls back to the list of available applications instead of
                // failing.
                regionNavigationService.ActivateAsync(@"\AllApplications\AvailableApplications").ConfigureAwait(false);
            }
            else
            {
                IMainThreadServiceContract mainThreadService = simpleComponentModelService.GetExportedValue<IMainThreadServiceContract>();
                switch (software.Type)
                {
                    case SoftwareType.SuiteApp:
                        regionNavigationService.ActivateAsync(@"\Settings\UpdateSource").ConfigureAwait(false);
                        break;
                    case SoftwareType.Application:
                        // Applications are addressed by SoftwareName and the found software's
                        // major version, not by the full version.
                        regionNavigationService.ActivateSpecificAvailableSoftwareAsync(SoftwareName, software.MajorVersion).ConfigureAwait(false);
                        break;
                    case SoftwareType.Driver:
                        {
                            // Selects installed software that has a dependency named like the
                            // driver whose software list contains the driver's exact version.
                            // MaxBy then takes the highest Version: if hosts 3.1 and 4.0 both
                            // depend on driver 2.5, the 4.0 host is used.
                            ISoftware baseSoftware = softwareDataService.SoftwareList
                                .Where(s => s.IsInstalled == true && s.Dependencies.Where(driver => string.Equals(driver.Name, SoftwareName, StringComparison.InvariantCulture)).SelectMany(d => d.SoftwareList).Any(soft => soft.Version == SoftwareVersion))
                                .MaxBy(s => s.Version);

                            if (baseSoftware is null)
                            {
                                logger.LogWarning("No dependent software for driver {softwareName} version {version} found", SoftwareName, SoftwareVersion);
                                // When no dependent host is found, the user lands on the installed
                                // applications tab.
                                regionNavigationService.ActivateAsync(@"\AllApplications\MyApplications").ConfigureAwait(false);
                            }
                            // Navigate to the software's driver tab
                            else
                            {
                                // We need to navigate to the app tab first, because otherwise we might not be able to change tabs
                                regionNavigationService.ActivateAsync(@"\AllApplications\MyApplications").ContinueWith(a =>
                                {
                                    // Each step starts only after the previous activation task
                                    // completes, and is marshalled to the main thread at normal
                                    // priority before the next activation begins.
                                    return mainThreadService.InvokeAsync(() =>
                                    {
                                        // First navigate to the specified app
                                        string regionPath = RegionConstants.CreateInstalledSoftwarePath(baseSoftware.Name, baseSoftware.MajorVersion);
                                        regionNavigationService.ActivateAsync(regionPath).ContinueWith(_ =>
                                        {
                                            return mainThreadService.InvokeAsync(() =>
                                            {
                                                // Then navigate to the drivers tab of the app
                                                regionPath = RegionConstants.CreateInstalledDriverPath(baseSoftware.Name, baseSoftware.MajorVersion.Replace('.', '_'), SoftwareName);
                                                // The driver path uses the major version with dots
                                                // replaced by underscores, so "4.0" becomes "4_0";
                                                // the installed software path above passes the
                                                // version unchanged.
                                                regionNavigationService.ActivateAsync(regionPath);
                                            }, MainThreadPriority.Normal);
                                        });
                                    }, MainThreadPriority.Normal);
                                });
                            }
                        }
                        break;
                    default:
                        // Any other type throws here, and the surrounding catch logs it as a
                        // navigation failure.
                        throw new NotSupportedException("Type is not supported");
                }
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
