namespace Zenlelio.WELVIREL.Suite.Common;

/// <summary>
/// Enum used to specify a configuration dialog mode.
/// </summary>
public enum ConfigurationDialogMode
{
    /// <summary>
    /// New opens an empty configuration, Edit changes an existing one, and DuplicateAndEdit edits a
    /// copy.
    /// </summary>
    New,
    Edit,
    DuplicateAndEdit
}
