/*
 * Builds process monitors from the services the container injects into this factory. The
 * constructor only stores those services and creates a logger. CreateProcessMonitor then hands all
 * of them, plus the current log level, to a new ProcessMonitor on each call.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Models.Services
{
    /// <summary>
    /// Exports an instance of type <see cref="IProcessMonitorFactoryServiceContract"/> to the container.
    /// </summary>
    [Export(typeof(IProcessMonitorFactoryServiceContract))]
    [ExcludeFromCodeCoverage]
    internal class ProcessMonitorFactoryService : IProcessMonitorFactoryServiceContract
    {
        /// <summary>
        /// Read on every CreateProcessMonitor call for its LogLevel, so each monitor gets the level
        /// that is current when it is created.
        /// </summary>
        private readonly ICommandLineOptionsServiceContract _CommandLineOptionsService;
        private readonly IWmiServiceContract _WmiService;
        private readonly IProcessServiceContract _ProcessService;
        private readonly IElevatedJobFactoryServiceContract _ElevatedJobFactory;
        private readonly INamedPipeServiceContract _NamedPipeService;
        private readonly IFileVerificationServiceContract _FileVerificationService;
        private readonly ILoggerFactory _LoggerFactory;
        private readonly Logger<ProcessMonitorFactoryService> _Logger;

        /// <summary>
        /// Create a new instance of type <see cref="ProcessMonitorFactoryService"/>.
        /// </summary>
        [ImportingConstructor]
        public ProcessMonitorFactoryService([Import] ICommandLineOptionsServiceContract commandLineOptionsService,
            [Import] IWmiServiceContract wmiService,
            [Import] IProcessServiceContract processService,
            [Import] IElevatedJobFactoryServiceContract elevatedJobFactory,
            [Import] INamedPipeServiceContract namedPipeService,
            [Import] IFileVerificationServiceContract fileVerificationService,
            [Import] ILoggerFactory loggerFactory)
        {
            // None of the imports is checked for null here; each is passed unchanged to every
            // monitor created.
            this._CommandLineOptionsService = commandLineOptionsService;
            this._WmiService = wmiService;
            this._ProcessService = processService;
            this._ElevatedJobFactory = elevatedJobFactory;
            this._NamedPipeService = namedPipeService;
            this._FileVerificationService = fileVerificationService;
            this._LoggerFactory = loggerFactory;
            this._Logger = new Logger<ProcessMonitorFactoryService>(loggerFactory);
            this._Logger.LogTrace("Service is started");
        }

        /// <inheritdoc/>
        public IProcessMonitor CreateProcessMonitor()
        {
            // Nothing is cached: each call returns a separate ProcessMonitor, and every monitor
            // receives the same service references held by this factory.
            this._Logger.LogInformation("Create process monitor");
            return new ProcessMonitor(this._LoggerFactory, this._CommandLineOptionsService.LogLevel, this._WmiService, this._ProcessService, this._ElevatedJobFactory, this._NamedPipeService, this._FileVerificationService);
        }
    }
}
