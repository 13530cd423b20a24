namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Specifies the type and architecture of a computer system.
/// </summary>
public enum ComputerSystemType
{
    /// <summary>
    /// MaxValue is numbered above every named system type, after PerformanceServer.
    /// </summary>
    Unspecified = 0,
    Desktop = 1,
    MobileDevice = 2,
    Workstation = 3,
    EnterpriseServer = 4,
    SmallServer = 5,
    Appliance = 6,
    PerformanceServer = 7,
    MaxValue = 8,
}
