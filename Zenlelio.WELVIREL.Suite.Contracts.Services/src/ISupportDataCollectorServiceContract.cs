using System.ComponentModel;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services;

/// <summary>
/// Provides support data collection functionality.
/// </summary>
/// <remarks>This service is used to collect and save support data files for a specified software, including
/// additional attachments and DxDiag reports. It tracks the collection status through the IsCollectingSupportData
/// property.</remarks>
public interface ISupportDataCollectorServiceContract : INotifyPropertyChanged
{
    /// <summary>
    /// IsCollectingSupportData is true while this runs, so avoid starting a second collection until
    /// the returned task completes.
    /// </summary>
    Task<String> CollectDataAsync(String filePath, String descriptionText, IReadOnlyList<String> additionalFilesToSave);

    /// <summary>
    /// Gets a value indicating whether the data collection is running.
    /// </summary>
    Boolean IsCollectingSupportData { get; }
}
