using Microsoft.Extensions.Logging;

using System.ComponentModel.Composition;

using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Resources;

namespace Zenlelio.WELVIREL.Suite.Data;

#region Classes

#region ProjectRelativePathDataProcessingStage

/// <summary>
/// Represents a stage in the project data processing pipeline that manages relative path data processing parts.
/// </summary>
[Export(typeof(IArchiveRelativePathDataProcessingStage))]
[PartCreationPolicy(CreationPolicy.NonShared)]
class ArchiveRelativePathDataProcessingStage : BaseRelativePathDataProcessingStage, IArchiveRelativePathDataProcessingStage
{
  #region Methods

  /// <summary>
  /// Asynchronously transforms the data processing stage by resolving the archive path of the
  /// zip source of the software index part with the relative path provider previously set from setup
  /// and replacing that part with a new data processing part containing the archive path.
  /// </summary>
  /// <returns>
  /// A task representing the asynchronous operation, containing the result of the transformation,
  /// including the new data processing part containing the archive path, the remaining input parts
  /// and output localization data.
  /// </returns>
  protected sealed override Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, IReadOnlyList<ILocalizationData> errors)> TransformAsyncInt(
    IReadOnlyList<IDataProcessingSetting> settings,
    IReadOnlyList<IDataProcessingPart> parts,
    CancellationToken cancellationToken)
  {
    var status = DataProcessingStatus.Running;
    InternalStatus = status;

    // Exactly one software index part with a non-blank zip source is required; otherwise the stage
    // faults and returns the settings and parts unchanged with the single error.
    if (!GetSinglePartValue<ISoftwareIndexDataProcessingPart, string>(parts, part => part.Data?.ZipSource, 
      zipSourceFromData => !string.IsNullOrWhiteSpace(zipSourceFromData), 
      out var projectFilePath, out var part, out var error))
    {
      status = DataProcessingStatus.Faulted;
      InternalStatus = status;
      return Task.FromResult((settings, parts, (IReadOnlyList<ILocalizationData>)new[] { error }));
    }

    // The provider is set during setup; this line assumes setup succeeded, since a faulted setup
    // leaves it unset.
    var paths = new[] { _RelativePathProvider.GetArchivePath(projectFilePath) };
    status = DataProcessingStatus.RanToCompletion;
    InternalStatus = status;
    // Return the modified project parts.
    return Task.FromResult((settings, (IReadOnlyList<IDataProcessingPart>)parts
      .Except(new[] { part }).Concat(new IDataProcessingPart[] 
      { 
        new RelativePathDataProcessingPart(paths, paths.Select(_ => (string.Empty, string.Empty, string.Empty)).ToArray(), paths.Select(_ => false).ToArray())})
      .ToList(), (IReadOnlyList<ILocalizationData>)Array.Empty<ILocalizationData>()));
  }
  #endregion
}

#endregion

#endregion
