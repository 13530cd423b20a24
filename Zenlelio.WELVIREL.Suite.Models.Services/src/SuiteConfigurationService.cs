namespace Zenlelio.WELVIREL.Suite.Models.Services
{
    using System.ComponentModel.Composition;

    using Microsoft.Extensions.Logging;

    using Zenlelio.WELVIREL.Suite.Common;
    using Zenlelio.WELVIREL.Suite.Common.Services;
    using Zenlelio.WELVIREL.Suite.Contracts.Services;

    /// <summary>
    /// This class handles the configuration values for the application.
    /// </summary>
    [Export(typeof(ISuiteConfigurationServiceContract))]
    internal class SuiteConfigurationService : ISuiteConfigurationServiceContract
    {
        private readonly IEnvironmentServiceContract _EnvironmentService;
        private readonly ILogger<SuiteConfigurationService> _Logger;
        private readonly ICommandLineOptionsServiceContract _CommandLineOptionsService;

        /// <summary>
        /// Production and Staging use ticket site 42776; every other environment uses 42776-dev.
        /// For example, Production gives this base plus "42776", and the gateway URL is that base
        /// plus "/gateways/". The ticket file follows the same split: LicenseTickets.dat versus
        /// LicenseTickets-dev.dat in the suite app directory.
        /// </summary>
        private const string _LICENSE_CENTER_BASE_URL = "https://lc.codemeter.com/";

        /// <summary>
        /// MEF builds this service through the constructor marked here, so all three imports must
        /// be exported for composition to succeed.
        /// </summary>
        [ImportingConstructor]
        public SuiteConfigurationService([Import] IEnvironmentServiceContract environmentService,
            [Import] ICommandLineOptionsServiceContract commandLineOptionsService,
            [Import] ILoggerFactory loggerFactory)
        {
            _Logger = new Logger<SuiteConfigurationService>(loggerFactory);
            _EnvironmentService = environmentService;
            // Environment is read again on every property access, so the URLs and the ticket path
            // always follow its current value.
            _CommandLineOptionsService = commandLineOptionsService;
            _Logger.LogTrace("Service is started");
        }

        /// <summary>
        /// Gets the code meter gateway url.
        /// </summary>
        public string CodeMeterGatewayUrl => $"{CodeMeterTicketBaseUrl}/gateways/";

        /// <summary>
        /// Gets the code meter ticket base url.
        /// </summary>
        /// <value>The code meter ticket base url.</value>
        public string CodeMeterTicketBaseUrl => _CommandLineOptionsService.Environment switch
        {
            ApplicationEnvironment.Production or ApplicationEnvironment.Staging => $"{_LICENSE_CENTER_BASE_URL}42776",
            _ => $"{_LICENSE_CENTER_BASE_URL}42776-dev",
        };

        /// <summary>
        /// Gets the code meter ticket file.
        /// </summary>
        /// <value>The code meter ticket file.</value>
        public string CodeMeterTicketFile => _CommandLineOptionsService.Environment switch
        {
            ApplicationEnvironment.Production or ApplicationEnvironment.Staging => $"{_EnvironmentService.DalnetroSuiteAppDirectory}\\LicenseTickets.dat",
            _ => $"{_EnvironmentService.DalnetroSuiteAppDirectory}\\LicenseTickets-dev.dat",
        };
    }
}
