namespace Zenlelio.WELVIREL.Suite.Models.Helpers;

/// <summary>
/// Exit codes from windows returned from elevated process.
/// </summary>
internal static class ExitCodes
{
    /// <summary>
    /// MSI exit codes.
    /// </summary>
    public static class MsiExitCodes
    {
        /// <summary>
        /// Msi call was successfull.
        /// </summary>
        public const uint ERROR_SUCCESS = 0;

        /// <summary>
        /// Msi call was canceled by the user.
        /// </summary>
        public const uint ERROR_INSTALL_USEREXIT = 1602;

        /// <summary>
        /// Msi call failed either with ERROR_INSTALL_FAILURE or with UI error.
        /// </summary>
        public const uint ERROR_INSTALL_FAILURE = 1603;
    }

    /// <summary>
    /// WIN32 exit codes.
    /// </summary>
    public static class Win32ErrorCodes
    {
        /// <summary>
        /// The operation was canceled.
        /// </summary>
        public const uint ERROR_CANCELED = 1223;

        /// <summary>
        /// A restart is required to complete the install.
        /// This does not include installs where the ForceReboot action is used.
        /// </summary>
        public const uint ERROR_SUCCESS_REBOOT_REQUIRED = 3010;

        /// <summary>
        /// An attempt was made to start a process that requires elevated permissions but the start was not performed with elevated permissions.
        /// </summary>
        public const uint ERROR_ELEVATION_REQUIRED = 740;
    }

    /// <summary>
    /// Error codes of the executable.
    /// </summary>
    public static class ElevatedClientCodes
    {
        /// <summary>
        /// Response if the app is invalid.
        /// </summary>
        public const string RESPONSE_APP_INVALID = "APPINVALID";

        /// <summary>
        /// Response if starting process fails.
        /// </summary>
        public const string RESPONSE_START_PROCESS_FAILED = "STARTPROCESSFAILED ";

        /// <summary>
        /// Response for successful execution.
        /// </summary>
        public const string RESPONSE_SUCCESS_EXIT_CODE = "0";
    }

    /// <summary>
    /// Gige SDK exit codes.
    /// </summary>
    public const uint GIGE_SUCCESS_UNINSTALL = 0xFFFFFF;

    /// <summary>
    /// Exit code to indicate that the user has aborted.
    /// </summary>
    public const uint GENERAL_ABORTED = 0xFFFFFFFF;

    /// <summary>
    /// Indicates, that the Pid of the process could not be resolved.
    /// </summary>
    public const int FAILED_TO_GET_PID = -1;

    /// <summary>
    /// Exit codes to ignore.
    /// </summary>
    public static readonly uint[] ExitCodesToIgnore = [GENERAL_ABORTED, GIGE_SUCCESS_UNINSTALL, MsiExitCodes.ERROR_SUCCESS, MsiExitCodes.ERROR_INSTALL_USEREXIT];
}
