// Stand-in for the enumerations of WixToolset.BootstrapperApplicationApi (the installer engine's
// bootstrapper application API), which no registry serves. Only the members callers use.
namespace WixToolset.BootstrapperApplicationApi
{
    public enum LaunchAction { Unknown, Help, Uninstall, Install, Repair }

    public enum Display { Unknown, Embedded, None, Full }

    public enum BundleScope { Default, PerMachine }

    public enum LogLevel { None, Standard, Error }

    public enum RegistrationType { None, Full }

    public enum RelationType { None, Upgrade }

    public enum ResumeType { None }

    public enum PackageState { Unknown, Absent, Present }

    public enum ActionState { None, Uninstall, Install, Repair }

    public enum ApplyRestart { None, RestartRequired }

    public enum ErrorType { Elevate, HttpServerAuthentication, HttpProxyAuthentication }

    public enum InstallMessage { Info = 0x04000000 }

    public enum BOOTSTRAPPER_EXECUTEPACKAGECOMPLETE_ACTION { None }

    public enum BOOTSTRAPPER_SHUTDOWN_ACTION { None }

    /// <summary>
    /// Answers to engine messages; the values are those of the Win32 dialog results.
    /// </summary>
    public enum Result
    {
        None = 0,
        Ok = 1,
        Cancel = 2,
        Abort = 3,
        Retry = 4,
        Ignore = 5,
        Yes = 6,
        No = 7,
        TryAgain = 10,
    }
}
