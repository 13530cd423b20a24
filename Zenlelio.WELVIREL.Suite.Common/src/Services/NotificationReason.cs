/*
 * Notification reasons are numbered implicitly from Default = 0 to Popup = 33, so inserting a
 * member in the middle renumbers every later one.
 */
namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    public enum NotificationReason
    {
        Default,
        Failed,
        LicenseActivationBlocked,
        ProxyAuth,
        Available,
        NotAvailable,
        DownloadFailed,
        FailedWithExitCode, 
        FailedSoftware,
        /// <summary>
        /// LoginCancelled (9) and LoginCancel (24) are distinct values, as are Failed (1), Error
        /// (25) and ErrorOccurred (32), so a check for one does not catch the others.
        /// </summary>
        LoginCancelled,
        ProcessMonitorNotStarted,
        RebootRequired,
        ResumeInstallation,
        ValidationFailedChecksumDiffers,
        ValidationFailedChecksumEmpty,
        ValidationFailedUnexpectedly,
        CorruptedAddOn,
        InstallAddOnException,
        NotEnoughDiscSpace,
        TargetSoftwareNotAvailableAnymore,
        TargetVersionNotDetected,
        CorrectSystemFailed,
        RefreshFailed,
        NoInternet,
        LoginCancel,
        Error,
        FailedGenerateLegacyDalnetroSic,
        GetWmiFailed,
        SetupFailed,
        SecurityUpdateAvailable,
        LicenseActivationFailed,
        StateChanged,
        ErrorOccurred,
        Popup
    }
}
