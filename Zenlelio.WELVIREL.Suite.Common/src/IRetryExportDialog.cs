using System.Diagnostics.CodeAnalysis;

using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.Common;

/// <summary>
/// Dialog to ask the user for retrying an export.
/// Shows a warning to the user and allows him to change the export destination.
/// </summary>
[ExcludeFromUIContracts]
public interface IRetryExportDialog : ISuiteModalDialog<bool>
{
    /// <summary>
    /// Gets the currently set export directory.
    /// </summary>
    string ExportDirectory { get; }

    /// <summary>
    /// The message to be displayed below the export directory selection.
    /// Used to inform the user about the invalid directory and the failed export.
    /// </summary>
    IUILocalizationData InvalidDirectoryMessage { get; }
}
