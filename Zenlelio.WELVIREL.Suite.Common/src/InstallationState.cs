namespace Zenlelio.WELVIREL.Suite.Common
{
    /// <summary>
    /// Each stage lists its Pending value before its active value. Values are implicit, so
    /// inserting a member renumbers every later one.
    /// </summary>
    public enum InstallationState
    {
        // Initial
        Pending,

        // Download
        PendingDownload,
        Downloading,

        // Copy
        PendingCopy,
        Copying,

        // Validation
        PendingValidation,
        Validating,

        // Installation
        PendingInstallation,
        Installing,

        // Uninstallation
        PendingUninstall,
        Uninstalling,

        // Cleanup
        PendingCleanup,
        Cleanup,

        // Done
        Done,
        StageDone,
        Error,

        // Cancel
        Canceling,
        Canceled,

        // Abort
        Abort,

        // Names the installation and its stages use. Idle is the state before anything ran;
        // each stage starts in its own pending value (Download, Validate, Uninstall, Updating,
        // Cleanup, CopySuiteUpdater) and ends in its own result.
        Download,
        DownloadCancelling,
        DownloadCancelled,
        Validate,
        InstallationPending,
        InstallationNotNeeded,
        InstallationNotPossible,
        InstallationFailed,
        Installed,
        NotInstalled,
        Uninstall,
        Uninstalled,
        UninstallFailed,
        Updating,
        UpdatingSoftware,
        CleanupRunning,
        CleaningUp,
        CopySuiteUpdater,
        CopySuiteUpdaterRunning,
        Finished,
        Completed,
        CompletedCanled,
        Failed,
        WaitingForRestart,

        // Other names of the values above. They come last, as a member after an alias would
        // continue from the alias's value.
        Idle = Pending,
        Cancelling = Canceling,
        Cancling = Canceling,
        Verifying = Validating
    }
}
