/*
 * Shows the forum as a system step that opens an external link. It overrides two hooks of its base
 * class: one reads the forum URL from the Azure AD section of the settings service when it is
 * called, and the other supplies a fixed local fallback page path.
 */
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;
namespace Zenlelio.WELVIREL.Suite.ViewModels
{
    [ViewModelExport(typeof(IForumStepUiContract))]
    internal class ForumStepViewModel : ExternalLinkBaseStepViewModel, IForumStepUiContract
    {
        /// <summary>
        /// Kept so that ResolveUrl reads the current configuration at call time rather than a value
        /// captured at construction.
        /// </summary>
        private readonly ISettingsServiceContract _SettingsService;

        [global::System.ComponentModel.Composition.ImportingConstructor]
        public ForumStepViewModel([global::System.ComponentModel.Composition.Import] ISettingsServiceContract settingsService, [global::System.ComponentModel.Composition.Import] IUIWeakEventListenerService weakEventListenerService, [global::System.ComponentModel.Composition.Import] ILoggerFactory loggerFactory, [global::System.ComponentModel.Composition.Import] ITelemetryLoggerFactory telemetryLoggerFactory, [global::System.ComponentModel.Composition.Import] IDefaultApplicationLauncherServiceContract defaultApplicationLauncherService, [global::System.ComponentModel.Composition.Import] IMainThreadServiceContract mainThreadService, [global::System.ComponentModel.Composition.Import] INetworkStateServiceContract networkStateService, [global::System.ComponentModel.Composition.Import] IEnvironmentServiceContract environmentService, [global::System.ComponentModel.Composition.Import] IFileServiceContract fileService)
          : base(Resources.LocalizationKey.Forum, RegionConstants.FORUM_NAME, SuiteIcons.Forum, StepGroup.System, settingsService, weakEventListenerService, loggerFactory, telemetryLoggerFactory, defaultApplicationLauncherService, mainThreadService, networkStateService, environmentService, fileService)
        {
            _SettingsService = settingsService;

            // Sets the inherited Index after base construction; the software store step in this
            // document uses 310.
            this.Index = 340;
        }

        protected override string ResolveUrl()
        {
            // The null-conditional covers a missing AzureAdConfig, so a null config, a null URL,
            // an empty URL or a URL such as "   " all return null and callers get a single "no
            // URL" value.
            if (string.IsNullOrWhiteSpace(_SettingsService.AzureAdConfig?.ForumUrl))
            {
                return null;
            }
            return _SettingsService.AzureAdConfig.ForumUrl;
        }

        protected override string ResolveOfflinePagePath()
        {
            // A verbatim relative path with a backslash separator, returned whatever the settings
            // hold.
            return @"Resources\FallbackPages\forum.html";
        }
    }
}
