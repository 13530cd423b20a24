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
        Abort
    }
}
