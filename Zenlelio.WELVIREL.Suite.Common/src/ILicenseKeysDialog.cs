using Zenlelio.WELVIREL.Suite.Common.Helpers;

namespace Zenlelio.WELVIREL.Suite.Common;

/// <summary>
/// Dialog that lists the licence keys.
/// </summary>
[ExcludeFromUIContracts]
public interface ILicenseKeysDialog : ISuiteModalDialog<bool>
{
}
