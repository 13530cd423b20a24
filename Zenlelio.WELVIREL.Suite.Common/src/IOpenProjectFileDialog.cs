using Zenlelio.WELVIREL.Suite.Common.Helpers;

namespace Zenlelio.WELVIREL.Suite.Common;

/// <summary>
/// Open project file dialog: associates a project file with an installed application.
/// </summary>
[ExcludeFromUIContracts]
public interface IOpenProjectFileDialog : ISuiteModalDialog<bool>
{
}
