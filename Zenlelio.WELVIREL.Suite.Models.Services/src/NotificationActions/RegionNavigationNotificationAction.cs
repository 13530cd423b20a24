/*
 * Base class for notification actions that navigate to a fixed region path supplied by the derived
 * class. Execute resolves the logger and the region navigation service, then starts activating
 * that path without waiting for the returned task. As a result, only exceptions raised before
 * ActivateAsync returns reach the catch and are logged.
 */
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Models.Services.NotificationActions;

internal abstract class RegionNavigationNotificationAction
	: NotificationAction
{
	#region Constructors
	/// <inheritdoc />
	protected RegionNavigationNotificationAction(string regionPath)
	{
		_RegionPath = regionPath;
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
			logger.LogInformation("Navigating to {region}", _RegionPath);
			IRegionNavigationServiceContract regionNavigationService = simpleComponentModelService.GetExportedValue<IRegionNavigationServiceContract>();
			regionNavigationService.ActivateAsync(_RegionPath);
		}
		catch (Exception exception)
		{
			// log exception
			logger.LogError(exception, "Failed to navigate to {region}", _RegionPath);
		}
	}
	#endregion

	#region Fields
	private string _RegionPath;
	#endregion
}
