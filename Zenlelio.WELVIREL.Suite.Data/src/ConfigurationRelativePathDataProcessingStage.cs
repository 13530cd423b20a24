using Microsoft.Extensions.Logging;

using System.ComponentModel.Composition;

using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;

namespace Zenlelio.WELVIREL.Suite.Data;

#region Classes

#region ConfigurationRelativePathDataProcessingStage

/// <summary>
/// Specialized data processing stage that collects the configuration files found below the base path
/// and adds their relative paths, together with the archive and dependencies parts derived from those
/// paths, as a new data processing part.
/// </summary>
[Export(typeof(IConfigurationRelativePathDataProcessingStage))]
[PartCreationPolicy(CreationPolicy.NonShared)]
sealed class ConfigurationRelativePathDataProcessingStage : DataProcessingStage, IConfigurationRelativePathDataProcessingStage
{
  #region Constants
  /// <summary>
  /// The pattern used to identify configuration files based on their extension.
  /// </summary>
  private const string _CONFIGURATION_FILE_NAMES_PATTERN = "*.json";
  #endregion

  #region Fields

  /// <summary>
  /// Service for directory operations.
  /// </summary>
  private readonly IDirectoryServiceContract _DirectoryService;

  private string? _BasePath;

  #endregion

  #region Constructors

  /// <param name="directoryService">
  /// Service to work with directories.
  /// </param>
  [ImportingConstructor]
  public ConfigurationRelativePathDataProcessingStage([Import] IDirectoryServiceContract directoryService)
  {
    _DirectoryService = directoryService;
  }

#endregion

#region Methods

  /// <inheritdoc/>
  protected sealed override Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<ILocalizationData> errors)> SetupAsyncInt(
    IReadOnlyList<IDataProcessingSetting> settings,
    CancellationToken cancellationToken)
  {
    // Setup fails early with a localized error when the base path setting is absent, duplicated or
    // empty, or when the directory does not exist.
    var status = DataProcessingStatus.Initializing;
    InternalStatus = status;

    // Retrieve project directory path from settings
    if (!GetSingleSettingValue<IBasePathDataProcessingSetting, string>(settings,
      setting => setting.BasePath,
      type => type != null,
      out _BasePath, out _, out var error))
    {
      status = DataProcessingStatus.Faulted;
      InternalStatus = status;
      return Task.FromResult((settings, (IReadOnlyList<ILocalizationData>)new[] { error }));
    }

    // The setting lookup only rejects null, so blank paths and missing directories are caught here
    // before any file listing.
    if (string.IsNullOrWhiteSpace(_BasePath) || !_DirectoryService.Exists(_BasePath))
    {
      status = DataProcessingStatus.Faulted;
      InternalStatus = status;
      // The message shows "null" when no base path was read.
      return Task.FromResult((settings, (IReadOnlyList<ILocalizationData>) new[] { new StringLocalizationData("Base path is erroneous : {0}", () => _BasePath ?? "null") }));
    }

    return base.SetupAsyncInt(settings, cancellationToken);
  }

  /// <summary>
  /// Asynchronously transforms the data processing stage by adding a new data processing part
  /// containing the relative paths of the configuration files below the base path.
  /// </summary>
  /// <returns>
  /// A task representing the asynchronous operation, containing the result of the transformation,
  /// including the input parts followed by the new part with the relative paths.
  /// </returns>
  protected override Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, IReadOnlyList<ILocalizationData> errors)> TransformAsyncInt(
    IReadOnlyList<IDataProcessingSetting> settings,
    IReadOnlyList<IDataProcessingPart> parts,
    CancellationToken cancellationToken)
  {
    // Relies on setup having set _BasePath; the transform is not guarded against a missing base
    // path.
    InternalStatus = DataProcessingStatus.Running;

    // Lists files matching *.json below the base path, with the flags passed as given to the
    // directory service.
    var tuples = _DirectoryService.GetFiles(_BasePath!, _CONFIGURATION_FILE_NAMES_PATTERN, true, true, false)
      .Select(fullPath =>
      {
        var relativePath = Path.GetRelativePath(_BasePath!, fullPath);
        // Only paths that split into exactly three segments on a backslash yield archive and
        // dependencies. For example "A\B\c.json" gives Archive "A" and Dependencies "B", while
        // "c.json" or "A\c.json" give empty strings. Version is always empty.
        var splits = relativePath.Split("\\", StringSplitOptions.None);
        var tuple = (Archive: splits.Length == 3 ? splits[0] : string.Empty,
          Dependencies: splits.Length == 3 ? splits[1] : string.Empty,
          Version: string.Empty);

        return (RelativePath: relativePath, Tuple: tuple);
      })
      .ToList();

    // The input parts are kept and the new part is appended after them. All users flags are false.
    // When no file matches, the new part is empty.
    InternalStatus = DataProcessingStatus.RanToCompletion;
    // Return the modified project parts.
    return Task.FromResult((settings,
      (IReadOnlyList<IDataProcessingPart>)parts.Concat([new RelativePathDataProcessingPart(
        tuples.Select(tuple => tuple.RelativePath).ToArray(),
        tuples.Select(tuple => tuple.Tuple).ToArray(), tuples.Select(_ => false).ToArray())]).ToList(),
      (IReadOnlyList<ILocalizationData>)Array.Empty<ILocalizationData>()));
  }

  #endregion
}


#endregion

#endregion
