using Zenlelio.WELVIREL.Suite.Common.Helpers;

namespace Zenlelio.WELVIREL.Suite.Common;

/// <summary>
/// Dialog that asks for the telemetry (data acquisition) consent; the result is true when accepted.
/// </summary>
[ExcludeFromUIContracts]
public interface IDataAcquisitionDialog : ISuiteModalDialog<bool>
{
}
