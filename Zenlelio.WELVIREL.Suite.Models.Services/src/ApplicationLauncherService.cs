/*
 * Starts solution and configuration processes after a certificate check, and publishes which ones
 * were started in the last ten seconds. Each start method takes the shared semaphore and builds
 * the process. It asks the user to confirm when the metadata or executable signature check fails,
 * then records an (id, major version) entry and arms a one-shot timer. It then waits for the
 * environment variable refresh and launches the process. The timer later takes the same semaphore
 * to remove the entry, so both lists change only under the lock, and each change raises a property
 * change for its read-only view.
 */
using System.ComponentModel.Composition;
using System.Timers;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Models.Resources;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.Models.Services
{
    [Export(typeof(IApplicationLauncherServiceContract))]
    internal class ApplicationLauncherService : NotifyPropertyChanged, IApplicationLauncherServiceContract
    {
        /// <summary>
        /// Ten seconds expressed in milliseconds (10000.0), the unit System.Timers.Timer takes; it
        /// is how long an entry stays in the starting lists.
        /// </summary>
        private static readonly double _ApplicationStartupBlockingTime = TimeSpan.FromSeconds(10).TotalMilliseconds;
        private readonly IEnvironmentServiceContract _EnvironmentService;
        private readonly ISuiteMessageBoxDialogServiceContract _MessageBoxDialogService;
        private readonly ILogger<ApplicationLauncherService> _Logger;
        /// <summary>
        /// An initial and maximum count of 1 makes this a mutual exclusion lock shared by both
        /// start methods and the timer callback. It is held across the confirmation dialog and the
        /// environment refresh wait, so a second start queues until the first has launched its
        /// process.
        /// </summary>
        private readonly SemaphoreSlim _Semaphore = new(1, 1);
        /// <summary>
        /// Mutable backing lists, changed only while the semaphore is held; outside code sees them
        /// only through the read-only wrappers.
        /// </summary>
        private readonly List<(string solutionId, string majorVersion)> _StartingSolutions = new();
        private readonly List<(string configurationId, string majorVersion)> _StartingConfigurations = new();

        [ImportingConstructor]
        public ApplicationLauncherService([Import] IEnvironmentServiceContract environmentService, [Import] ISuiteMessageBoxDialogServiceContract messageBoxDialogService, [Import] ILoggerFactory loggerFactory)
        {
            _EnvironmentService = environmentService;
            _MessageBoxDialogService = messageBoxDialogService;
            // AsReadOnly wraps the lists rather than copying them, so the public properties
            // reflect later adds and removals without being reassigned.
            StartingSolutions = _StartingSolutions.AsReadOnly();
            StartingConfigurations = _StartingConfigurations.AsReadOnly();

            _Logger = loggerFactory.CreateLogger<ApplicationLauncherService>();
            _Logger.LogTrace("Service is started");
        }

        public async Task StartSolutionAsync(ISolution solution, string? projectPath = null)
        {
            try
            {
                await WaitForSemaphoreAsync().ConfigureAwait(false);

                // The process is created before validation so CanExecuteFile can check its
                // certificate and show its file name and arguments in the dialog.
                var process = solution.CreateStartProcess(projectPath);
                var (isSigned, isValid) = await solution.Software.ValidateMetadataAsync().ConfigureAwait(false);

                // Only signed metadata that fails validation counts as a failure; the user is then
                // asked whether to start anyway.
                if (!CanExecuteFile(solution.Name, process, isSigned && !isValid))
                {
                    // Returning here still runs the finally block, so a declined start releases
                    // the semaphore and leaves no entry in the list.
                    return;
                }

                // Recorded before the process starts, so the entry also covers the environment
                // refresh wait. Starting the same solution twice adds two equal tuples, and each
                // timer removes one.
                _StartingSolutions.Add((solution.Id, solution.Software.MajorVersion));
                OnPropertyChanged(nameof(StartingSolutions));
                // One timer per start. AutoReset false makes it fire once, and the handler
                // disposes it. Example: an entry added at t=0 is removed at about t=10 s, or later
                // if the semaphore is busy then.
                var isStartingTimer = new System.Timers.Timer(_ApplicationStartupBlockingTime);
                isStartingTimer.Elapsed += (_, _) =>
                {
                    isStartingTimer.Dispose();

                    // Runs on a thread pool thread; the removal waits for the semaphore, so it
                    // cannot interleave with a start in progress.
                    OnTimerElapsed(_StartingSolutions, (solution.Id, solution.Software.MajorVersion), nameof(StartingSolutions));
                };
                isStartingTimer.AutoReset = false;
                isStartingTimer.Start();

                // Awaited before launching so the new process starts with the refreshed
                // environment variables.
                await _EnvironmentService.WaitForEnvironmentVariablesRefreshAsync().ConfigureAwait(false);

                _Logger.LogInformation("Starting solution {solutionId}. Executable: {fileName}, Arguments: {arguments}", solution.Id, process.StartInfo.FileName, process.StartInfo.Arguments);

                // If launching throws, the entry already added is still removed by its timer, and
                // the finally block releases the semaphore.
                process.StartUnsafe();
            }
            finally
            {
                ReleaseSemaphore();
            }
        }

        /// <summary>
        /// Same sequence as StartSolutionAsync, applied to the configuration list; the log entry
        /// also records configuration.SolutionId.
        /// </summary>
        public async Task StartConfigurationAsync(ISolutionConfiguration configuration, string? projectPath = null)
        {
            try
            {
                await WaitForSemaphoreAsync().ConfigureAwait(false);

                var process = configuration.CreateStartProcess(projectPath);
                var (isSigned, isValid) = await configuration.Software.ValidateMetadataAsync().ConfigureAwait(false);

                if (!CanExecuteFile(configuration.DisplayName, process, isSigned && !isValid))
                {
                    return;
                }

                _StartingConfigurations.Add((configuration.Id, configuration.Software.MajorVersion));
                OnPropertyChanged(nameof(StartingConfigurations));
                var isStartingTimer = new System.Timers.Timer(_ApplicationStartupBlockingTime);
                isStartingTimer.Elapsed += (_, _) =>
                {
                    isStartingTimer.Dispose();

                    OnTimerElapsed(_StartingConfigurations, (configuration.Id, configuration.Software.MajorVersion), nameof(StartingConfigurations));
                };
                isStartingTimer.AutoReset = false;
                isStartingTimer.Start();

                await _EnvironmentService.WaitForEnvironmentVariablesRefreshAsync().ConfigureAwait(false);

                _Logger.LogInformation("Starting configuration {configurationId} of solution {solutionId}. Executable: {fileName}, Arguments: {arguments}", configuration.Id, configuration.SolutionId, process.StartInfo.FileName, process.StartInfo.Arguments);

                process.StartUnsafe();
            }
            finally
            {
                ReleaseSemaphore();
            }
        }

        /// <summary>
        /// Live view of (id, major version) pairs started within the last ten seconds; a
        /// PropertyChanged notification with this name follows each add and removal.
        /// </summary>
        public IReadOnlyCollection<(string SolutionId, string Version)> StartingSolutions { get; }

        public IReadOnlyCollection<(string ConfigurationId, string Version)> StartingConfigurations { get; }

        /// <summary>
        /// Returns true when the signature checks pass or the user chose Yes; No, or closing the
        /// dialog any other way, blocks the start.
        /// </summary>
        private bool CanExecuteFile(string applicationName, ISuiteProcess process, bool isSignedAndNotValid)
        {
            // The || short-circuits: when the metadata check already failed, ValidateCertificate
            // is not called and the dialog is shown directly.
            if (isSignedAndNotValid || !process.ValidateCertificate())
            {
                _Logger.LogWarning("Certificate validation failed for {applicationName}, with executable: {fileName} and {arguments}", applicationName, process.StartInfo.FileName, process.StartInfo.Arguments);

                var messageBoxDialog = _MessageBoxDialogService.CreateUIMessageBox();

                messageBoxDialog.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.YES));
                messageBoxDialog.Buttons.Add(new UIMessageBoxButton(EUIMessageBoxButton.NO));

                messageBoxDialog.QuestionText = ApplicationLauncherHelperResources.CertificateValidationException_QuestionText.Localize();
                messageBoxDialog.Text = ApplicationLauncherHelperResources.CertificateValidationException_Text.Localize();
                messageBoxDialog.Instruction = ApplicationLauncherHelperResources.CertificateValidationException_Instruction.Localize();
                messageBoxDialog.Icon = EUIMessageBoxIcon.WARNING;

                // The executable path is always listed in the details; arguments are added only
                // when non-empty, and the details start expanded.
                messageBoxDialog.DetailsExpandedTexts.Add(process.StartInfo.FileName);

                if (!string.IsNullOrEmpty(process.StartInfo.Arguments))
                {
                    messageBoxDialog.DetailsExpandedTexts.Add(process.StartInfo.Arguments);
                }

                messageBoxDialog.DetailsExpandedLabel = ApplicationLauncherHelperResources.CertificateValidationException_DetailsExpandedLabel.Localize();
                messageBoxDialog.DetailsCollapsedLabel = ApplicationLauncherHelperResources.CertificateValidationException_DetailsCollapsedLabel.Localize();
                messageBoxDialog.IsDetailsExpanded = true;

                // ShowDialog blocks until the dialog closes, and the calling start method holds
                // the semaphore meanwhile, so other starts and timer removals wait.
                messageBoxDialog.ShowDialog();

                if (messageBoxDialog.Result != EUIMessageBoxResult.YES)
                {
                    _Logger.LogInformation("Execution for {applicationName} declined by user", applicationName);

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// async void because it is called from the timer's event handler. List.Remove compares
        /// tuples by value and removes only the first match; with no match nothing changes, but the
        /// property change is still raised.
        /// </summary>
        private async void OnTimerElapsed(List<(string id, string majorVersion)> items, (string id, string majorVersion) itemToRemove, string propertyName)
        {
            try
            {
                await WaitForSemaphoreAsync().ConfigureAwait(false);

                items.Remove(itemToRemove);
                OnPropertyChanged(propertyName);
            }
            finally
            {
                ReleaseSemaphore();
            }
        }

        private void ReleaseSemaphore()
        {
            _Semaphore.Release();
        }

        /// <summary>
        /// Waits with no timeout or cancellation token, so a caller stays here until the current
        /// holder releases.
        /// </summary>
        private async Task WaitForSemaphoreAsync()
        {
            await _Semaphore.WaitAsync().ConfigureAwait(false);
        }
    }
}
