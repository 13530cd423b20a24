using Zenlelio.WELVIREL.Suite.Common.Helpers;

namespace Zenlelio.WELVIREL.Suite.Common;

/// <summary>
/// Dialog that creates or edits a configuration of an installed application.
/// </summary>
[ExcludeFromUIContracts]
public interface IConfigurationDialog : ISuiteModalDialog<bool>
{
}
