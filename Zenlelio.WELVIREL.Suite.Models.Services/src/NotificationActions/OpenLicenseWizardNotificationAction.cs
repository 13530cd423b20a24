/*
 * Notification action that opens the license dialog in online activation mode when executed. The
 * logger and dialog service are resolved from the component model at execution time. Any failure
 * while resolving the dialog service or showing the dialog is logged rather than rethrown.
 */
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Resources;

namespace Zenlelio.WELVIREL.Suite.Models.Services.NotificationActions;

internal sealed class OpenLicenseWizardNotificationAction
	: NotificationAction
{
	#region Constructors
	/// <inheritdoc />
	public OpenLicenseWizardNotificationAction()
	{
		Instruction = new ResourcesSerializableLocalizationData(LocalizationKey.KeyOPEN_REGISTER_LICENCE);
	}
	#endregion

	#region Overrides of NotificationAction

	/// <inheritdoc />
	protected override void Execute(ISimpleComponentModelServiceContract simpleComponentModelService)
	{
		ArgumentNullException.ThrowIfNull(simpleComponentModelService);

		// Resolved before the try, so a failure to get the logger factory propagates to the
		// caller.
		ILogger logger = simpleComponentModelService.GetExportedValue<ILoggerFactory>().CreateLogger(GetType());
		try
		{
			logger.LogInformation("Open wizard");
			ISuiteDialogServiceContract suiteDialogService = simpleComponentModelService.GetExportedValue<ISuiteDialogServiceContract>();
			suiteDialogService.CreateLicenseDialog(LicenseWizardMode.OnlineActivation).ShowDialog();
		}
		catch (Exception exception)
		{
			logger.LogError(exception, "Failed to open license wizard");
		}
	}
	#endregion
}
