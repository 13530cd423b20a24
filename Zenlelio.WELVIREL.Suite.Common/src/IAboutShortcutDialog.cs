using Zenlelio.WELVIREL.Suite.Common.Helpers;

namespace Zenlelio.WELVIREL.Suite.Common;

/// <summary>
/// Dialog that explains the shortcuts.
/// </summary>
[ExcludeFromUIContracts]
public interface IAboutShortcutDialog : ISuiteModalDialog<bool>
{
}
