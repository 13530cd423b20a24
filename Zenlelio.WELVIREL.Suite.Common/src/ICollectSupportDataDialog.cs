using System.Diagnostics.CodeAnalysis;

using Zenlelio.WELVIREL.Suite.Common.Helpers;

namespace Zenlelio.WELVIREL.Suite.Common;

/// <summary>
/// Interface to a dialog to collect support data.
/// </summary>
[ExcludeFromUIContracts]
public interface ICollectSupportDataDialog : ISuiteModalDialog<bool>
{
    /// <summary>
    /// The path to the zip file where the support data will be saved.
    /// </summary>
    string FilePath { get; set;}

    /// <summary>
    /// The description describing the problem and the additional steps taken which result in the issue.
    /// </summary>
    string Description { get; set;}

    /// <summary>
    /// Additional files that shall be added to the support data.
    /// </summary>
    IReadOnlyObservableCollection<string> AdditionalFiles { get; }
}
