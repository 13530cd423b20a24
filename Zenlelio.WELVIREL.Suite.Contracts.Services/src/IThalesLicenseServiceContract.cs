using System.ComponentModel;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Represents the outcome of a license processing operation.
/// </summary>
/// <remarks>Use this enumeration to determine the result of license validation or application processes. The
/// values indicate whether the operation was successful, failed, or resulted in a mixed outcome. This enumeration can
/// be used to monitor product statuses via the product state broadcast event or to initiate different actions based on
/// the success, failure, or partial success of license processing.</remarks>
public enum LicenseProcessingResult
{
    /// <summary>
    /// PartiallyFailed means some items succeeded and some failed; treat it neither as full success
    /// nor as total failure.
    /// </summary>
    Succeeded,
    Failed,
    PartiallyFailed,
    PartiallySucceeded = PartiallyFailed
}

/// <summary>
/// Defines the available license types.
/// </summary>
public enum LicenseType
{
    /// <summary>
    /// License kinds on the licensing side. These are separate from SolutionLicenseType, which also
    /// has None, Viewer and Pro.
    /// </summary>
    Normal,
    Subscription,
    Trial,
    Free,

    /// <summary>
    /// License kinds of the software data; the license variants map them to SolutionLicenseType.
    /// </summary>
    Professional = Normal,
    Referenz = 5,
    Evaluation = Trial,
    Light = Free,
    Undefined = 8,
    Floating,
    Rental,
    SubscriptionTest,
    SubscriptionPro,
    SubscriptionProTest
}

/// <summary>
/// Per-job license state. Success and Warning both mean finished and only Error means failure.
/// Unknown is distinct from Pending.
/// </summary>
public enum LicenseJobState
{
    /// <summary>
    /// Job was not started yet.
    /// </summary>
    Pending,

    /// <summary>
    /// Job is running.
    /// </summary>
    Active,

    /// <summary>
    /// Job state unknown.
    /// </summary>
    Unknown,

    /// <summary>
    /// Job has been successfully finished.
    /// </summary>
    Success,

    /// <summary>
    /// Job has been successfully finished but with warnings.
    /// </summary>
    Warning,

    /// <summary>
    /// Job has been finished with an error.
    /// </summary>
    Error,
    /// <summary>
    /// Information on the running job.
    /// </summary>
    Information,
    Cancelled
}

/// <summary>
/// General job state. Done, DoneWithWarnings and DoneWithRebootWarning all mean success, and the
/// last one asks for a reboot. Canceled and NotSupported are distinct from Error.
/// </summary>
public enum JobState
{
    /// <summary>
    /// Job was not started yet.
    /// </summary>
    Pending,

    /// <summary>
    /// Job is running.
    /// </summary>
    Active,

    /// <summary>
    /// Job was canceled.
    /// </summary>
    Canceled,

    /// <summary>
    /// Operation is not supported.
    /// </summary>
    NotSupported,

    /// <summary>
    /// Error has occured.
    /// </summary>
    Error,

    /// <summary>
    /// Job has been successfully finished but with non-critical errors.
    /// </summary>
    DoneWithWarnings,

    /// <summary>
    /// Job has been successfully finished.
    /// </summary>
    Done,

    /// <summary>
    /// Job has successfully finished with the request to reboot.
    /// </summary>
    DoneWithRebootWarning,

    /// <summary>
    /// Names the jobs and installation stages use for the states above: a stage result of
    /// Continue, Warning or WarningAndRebootRequired lets the installation go on, Abort stops it.
    /// </summary>
    NotStarted = Pending,
    InProgress = Active,
    Canceling = Canceled,
    Abort = Canceled,
    Failed = Error,
    Warning = DoneWithWarnings,
    SuccessfulWithWarnings = DoneWithWarnings,
    Completed = Done,
    Finished = Done,
    Successful = Done,
    Success = Done,
    Continue = Done,
    RebootRequired = DoneWithRebootWarning,
    Rebooting = DoneWithRebootWarning,
    WarningAndRebootRequired = DoneWithRebootWarning,
    PartialSuccess = DoneWithRebootWarning,

    /// <summary>
    /// Download and copy failures are failures like any other, so DownloadStage reads them as Failed.
    /// </summary>
    ErrorConnection = Error,
    ValidationError = Error,

    /// <summary>
    /// Outcomes of their own: nothing to do, a missing file, a refused or still computing request.
    /// </summary>
    Skipped = 8,
    Error404 = 10,
    Rejected = 13,
    Computing = 14
}

/// <summary>
/// Tells whether an activatable id is an entitlement id or a product id.
/// </summary>
public enum LicenseActivatableIdType
{
    EntitlementId,
    ProductId
}

/// <summary>
/// Provides a contract for managing license operations, including activation, export, import, and revocation of
/// licenses for software products.
/// </summary>
/// <remarks>Implementations of this contract enable integration with a license management service, such as Thales
/// LDK, for tasks like activating and uninstalling licenses, exporting activation or revocation data, and handling
/// offline license workflows. All asynchronous methods return detailed results indicating success or failure, and
/// the availability of certain features (such as persistent licensing) may be restricted
/// depending on the current license server state.</remarks>
public interface IThalesLicenseServiceContract : INotifyPropertyChanged
{
    /// <summary>
    /// Marks a local license with no network server. Several server entries can be joined with
    /// LICENSE_SERVER_SEPARATOR, so split the string before comparing against this key.
    /// </summary>
    public const String LOCAL_LICENSE_KEY = "no-net";
    /// <summary>
    /// Joins several license server entries into one string; split on it before comparing
    /// individual entries.
    /// </summary>
    public const String LICENSE_SERVER_SEPARATOR = ";";

    /// <summary>
    /// Creates a new persistence instance and updates the license server property accordingly.
    /// </summary>
    Task<Boolean> CreatePersistenceAsync();

    /// <summary>
    /// Reconnects to the current license server using the default network name.
    /// </summary>
    Task ReconnectAsync();

    /// <summary>
    /// Asynchronously retrieves a collection of license products available in the current environment.
    /// </summary>
    Task<(IReadOnlyList<ILicenseProduct>, IReadOnlyList<String>)> GetProductsAsync();

    /// <summary>
    /// Resolves a button id
    /// </summary>
    Task<ActivatableIdResponse> ResolveActivatableIdAsync(String id, Boolean forceOffline);

    /// <summary>
    /// Installs local license
    /// </summary>
    /// <remarks>
    /// This method does not validate, if the license is applicable on the client's system.
    /// It only installs the license and updates its products and features states.
    /// </remarks>
    Task<LicenseProcessingResult> ActivateAndInstallAsync(IActivateAndInstallLicenseJobContext context, Double progressDeltaPerItem);

    /// <summary>
    /// Export the list of products to be removed with the revocation UI.
    /// </summary>
    Task<LicenseExportResponse> ExportRevocationInformationAndUninstallAsync(IExportRevocationInformationAndUninstallLicenseJobContext context);

    /// <summary>
    /// Exports the list of products to be activated with the revocation UI.
    /// </summary>
    Task<LicenseExportResponse> ExportActivationInformationAsync(IExportActivationInformationLicenseJobContext context);

    /// <summary>
    /// Imports the activated licenses file and affects the licenses on the file system.
    /// </summary>
    Task<LicenseProcessingResult> ImportActivatedInformationAndInstallAsync(IImportActivatedInformationAndInstallLicenseJobContext context, Double progressDeltaPerItem);

    /// <summary>
    /// Asynchronously revokes all items selected in the revocation list and uninstall all licenses by create an CLS file.
    /// </summary>
    Task<LicenseProcessingResult> RevokeAndUninstallAsync(IRevokeAndUninstallLicenseJobContext context, Double progressDeltaPerItem);

    /// <summary>
    /// Exports the activated information.
    /// </summary>
    /// <remarks>
    /// This method is currently used by the old revocation flow, which is not available in the current master version.
    /// </remarks>
    Task<LicenseExportResponse> ExportActivatedInformationAsync(IExportActivatedInformationLicenseJobContext context);

    /// <summary>
    /// Gets proposed activated file name
    /// </summary>
    String GetActivatedInformationFileName(IExportActivatedInformationLicenseJobContext context);

    /// <summary>
    /// Preserve the activation information to the local storage.
    /// </summary>
    Task PreserveActivatedInformationAsync();

    /// <summary>
    /// Adds a custom device.
    /// </summary>
    /// <param name="deviceId">The device identifier.</param>
    Task AddCustomDeviceAsync(String deviceId);

    /// <summary>
    /// Removes a custom device.
    /// </summary>
    /// <param name="deviceId">The device identifier.</param>
    Task RemoveCustomDeviceAsync(String deviceId);

    /// <summary>
    /// Gets a list of identified dongles.
    /// </summary>
    IReadOnlyList<String> Dongles { get; }

    /// <summary>
    /// Gets a value indicating whether the license service is online.
    /// </summary>
    Boolean IsOnline { get; }

    /// <summary>
    /// Gets a value indicating whether the licensing is persistent.
    /// </summary>
    Boolean IsPersistent { get; }
}
