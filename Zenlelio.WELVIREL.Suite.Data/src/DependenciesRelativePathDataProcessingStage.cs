using Microsoft.Extensions.Logging;

using System.ComponentModel.Composition;

using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Resources;

namespace Zenlelio.WELVIREL.Suite.Data;

#region Classes

#region DependenciesRelativePathDataProcessingStage

/// <summary>
/// Represents a stage in the project data processing pipeline that manages relative path data processing parts.
/// </summary>
[Export(typeof(IDependenciesRelativePathDataProcessingStage))]
[PartCreationPolicy(CreationPolicy.NonShared)]
class DependenciesRelativePathDataProcessingStage : BaseRelativePathDataProcessingStage, IDependenciesRelativePathDataProcessingStage
{
  #region Methods

  /// <summary>
  /// Asynchronously transforms the data processing stage by resolving, with the relative path provider
  /// previously set from setup, the dependency file paths of every version listed in the version index
  /// part and replacing that part with a new data processing part containing these paths.
  /// </summary>
  /// <returns>
  /// A task representing the asynchronous operation, containing the result of the transformation,
  /// including the new data processing part containing the dependency file paths, the remaining input
  /// parts and output localization data.
  /// </returns>
  protected sealed override Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, IReadOnlyList<ILocalizationData> errors)> TransformAsyncInt(
    IReadOnlyList<IDataProcessingSetting> settings,
    IReadOnlyList<IDataProcessingPart> parts,
    CancellationToken cancellationToken)
  {
    var status = DataProcessingStatus.Running;
    InternalStatus = status;

    // Exactly one version index part with a non-null data array is required; otherwise the stage
    // faults and returns the parts unchanged.
    if (!GetSinglePartValue<IVersionIndexDataProcessingPart, IReadOnlyList<VersionIndexData>>(parts, part => part.DataArray, 
      data => data != null,
      out var dataArray, out var part, out var error))
    {
      status = DataProcessingStatus.Faulted;
      InternalStatus = status;
      return Task.FromResult((settings, parts, (IReadOnlyList<ILocalizationData>)new[] { error }));
    }

    // Extract relative paths
    var relativePathTuples = part.RelativePathPartsArray
      .Zip(dataArray, (first, second) => second?.Index?.Select(index => (Archive: first.Folder, Dependencies: first.FolderVersion, Version: index?.Version ?? string.Empty))).Where(enumerable => enumerable != null)
      .SelectMany(enumerable => enumerable)
      .Select(tuple => (FilePath: _RelativePathProvider!.GetDependenciesFilePath(tuple.Archive, tuple.Item2, tuple.Version), RelativePathTuple: tuple))
      .Where(tuple => !string.IsNullOrWhiteSpace(tuple.FilePath)).ToList();
    // The version index part is replaced by a part appended at the end, and every path in it is
    // flagged true as a users relative path.
    status = DataProcessingStatus.RanToCompletion;
    InternalStatus = status;
    // Return the modified project parts.
    return Task.FromResult((settings, (IReadOnlyList<IDataProcessingPart>)parts.Except(new[] { part })
      .Concat(new IDataProcessingPart[] { new RelativePathDataProcessingPart(relativePathTuples.Select(tuple => tuple.FilePath).ToArray(), 
        relativePathTuples.Select(tuple => tuple.RelativePathTuple).ToArray(), 
        relativePathTuples.Select(_ => true).ToArray()) })
      .ToList(), (IReadOnlyList<ILocalizationData>)Array.Empty<ILocalizationData>()));
  }
  #endregion
}

#endregion

#endregion
