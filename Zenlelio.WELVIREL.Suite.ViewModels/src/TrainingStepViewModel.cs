/*
 * Configures the training step as an external-link step. The base class receives the title key,
 * name, icon, group and services. This class supplies only the online training URL, taken from the
 * Azure AD configuration in the settings service, and the relative path of a local offline
 * training page.
 */
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.ViewModels
{
    [ViewModelExport(typeof(ITrainingStepUiContract))]
    internal class TrainingStepViewModel : ExternalLinkBaseStepViewModel, ITrainingStepUiContract
    {
        private readonly ISettingsServiceContract _SettingsService;
        [System.ComponentModel.Composition.ImportingConstructor]
        public TrainingStepViewModel(
            [System.ComponentModel.Composition.Import] ISettingsServiceContract settingsService,
            [System.ComponentModel.Composition.Import] IUIWeakEventListenerService weakEventListenerService,
            [System.ComponentModel.Composition.Import] ILoggerFactory loggerFactory,
            [System.ComponentModel.Composition.Import] ITelemetryLoggerFactory telemetryLoggerFactory,
            [System.ComponentModel.Composition.Import] IDefaultApplicationLauncherServiceContract defaultApplicationLauncherService,
            [System.ComponentModel.Composition.Import] IMainThreadServiceContract mainThreadService,
            [System.ComponentModel.Composition.Import] INetworkStateServiceContract networkStateService,
            [System.ComponentModel.Composition.Import] IEnvironmentServiceContract environmentService,
            [System.ComponentModel.Composition.Import] IFileServiceContract fileService)
            : base(LocalizationKey.PC_APP_TRAINING_LINK,
                "Training",
                SuiteIcons.Training,
                StepGroup.Support,
                settingsService,
                weakEventListenerService,
                loggerFactory,
                telemetryLoggerFactory,
                defaultApplicationLauncherService,
                mainThreadService,
                networkStateService,
                environmentService,
                fileService)
        {
            _SettingsService = settingsService;
            // Index 330 lies between the support step's 320 and the TechGuide step's 350.
            Index = 330;
        }

        /// <summary>
        /// Returns null when there is no Azure AD configuration or its TrainingUrl is null, empty
        /// or whitespace, so a blank value is not returned as a URL. Otherwise the stored URL is
        /// returned unchanged.
        /// </summary>
        protected override string ResolveUrl()
        {
            return string.IsNullOrWhiteSpace(_SettingsService.AzureAdConfig?.TrainingUrl)
                ? null
                : _SettingsService.AzureAdConfig.TrainingUrl;
        }

        protected override string ResolveOfflinePagePath()
        {
            // A fixed relative path with backslash separators, returned the same on every call.
            return @"Resources\FallbackPages\training.html";
        }
    }
}
