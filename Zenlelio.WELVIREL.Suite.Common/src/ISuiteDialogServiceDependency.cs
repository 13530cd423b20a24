using Zenlelio.WELVIREL.Suite.Common.Helpers;

namespace Zenlelio.WELVIREL.Suite.Common;

/// <summary>
/// Marks a view model that the suite dialog service creates and hands to its view; the dialog
/// service looks the implementing types up by this interface. It has no view model of its own.
/// </summary>
[ExcludeFromUIContracts]
public interface ISuiteDialogServiceDependency
{
}
