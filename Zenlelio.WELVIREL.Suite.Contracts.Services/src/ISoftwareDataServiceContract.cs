using System.ComponentModel;
using Zenlelio.WELVIREL.Suite.Common.Helpers;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Service for interacting with software and its features, including installation, activation, licensing, adaptation, validation, and updates.
/// </summary>
public interface ISoftwareDataServiceContract : INotifyPropertyChanged, IAsyncDisposable
{
    /// <summary>
    /// Refreshes the software library.
    /// </summary>
    /// <param name="forceRefresh">True to force refresh; otherwise, false. Defaults to false.</param>
    /// <param name="downloadUpdateSource">True to download the update source data, false to skip it. Defaults to true.</param>
    Task RefreshAsync(Boolean forceRefresh = false, Boolean downloadUpdateSource = true);

    /// <summary>
    /// Checks for security updates.
    /// </summary>
    void CheckForSecurityUpdates();

    /// <summary>
    /// Gets the solution/software and configuration by a ZQS or 
    /// </summary>
    /// <exception cref="ArgumentNullException">The file path cannot be null or whitespace.</exception>
    Task<IProjectFileAssociation?> GetProjectFileAssociationAsync(String projectFilePath);

    /// <summary>
    /// Saves a link from a project file to a software, its major version and an id. These are plain
    /// strings, so they must match the values GetProjectFileAssociationAsync compares against to be
    /// found again. Await the call before reading ProjectFileAssociationList.
    /// </summary>
    Task SaveProjectFileAssociationsAsync(String filePath, String softwareName, String majorVersion, String id, String displayName);

    /// <summary>
    /// Gets a value indicating whether the software data is being refreshed.
    /// </summary>
    Boolean IsRefreshing { get; }

    /// <summary>
    /// A task for refreshing (or synchronization).
    /// </summary>
    Task RefreshTask { get; }

    /// <summary>
    /// Gets a value indicating whether SolutionAdapter is running.
    /// </summary>
    Boolean IsAdapterRunning { get; }

    /// <summary>
    /// A list of available software.
    /// </summary>
    IReadOnlyObservableCollection<ISoftware> SoftwareList { get; }

    /// <summary>
    /// Gets the project file associations.
    /// </summary>
    IReadOnlyObservableCollection<IProjectFileAssociation> ProjectFileAssociationList { get; }
}
