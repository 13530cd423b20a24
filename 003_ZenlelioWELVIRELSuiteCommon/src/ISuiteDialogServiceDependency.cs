namespace Zenlelio.WELVIREL.Suite.Common;

/// <summary>
/// Marks a view model that the suite dialog service creates and hands to its view; the dialog
/// service looks the implementing types up by this interface.
/// </summary>
public interface ISuiteDialogServiceDependency
{
}
