using Zenlelio.WELVIREL.Suite.Common.Helpers;

namespace Zenlelio.WELVIREL.Suite.Common;

/// <summary>
/// Dialog that creates a desktop shortcut for an application.
/// </summary>
[ExcludeFromUIContracts]
public interface ICreateShortcutDialog : ISuiteModalDialog<bool>
{
}
