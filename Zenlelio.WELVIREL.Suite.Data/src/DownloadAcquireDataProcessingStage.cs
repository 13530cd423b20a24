/*
 * Fetches a list of files from an update source into a local base path and reports which ones
 * ended up available. Setup stores the update source and base path settings and faults if either
 * is missing, so transform must run after a successful setup. Transform reads paths from the
 * relative-path part and pairs each path with a remote and a local location. It runs a download
 * job that checks JSON and ZIP files by reading them through, then appends an
 * AcquireDataProcessingPart whose absolute paths are null where a file is unavailable. The job is
 * kept in a field so that later checks can ask which remote files are still pending transfer.
 */
#region using directives

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

#endregion

namespace Zenlelio.WELVIREL.Suite.Data;

/// <summary>
/// Download acquire data processing stage.
/// </summary>
[Export( typeof( IDownloadAcquireDataProcessingStage ) )]
[PartCreationPolicy( CreationPolicy.NonShared )]
class DownloadAcquireDataProcessingStage : DataProcessingStage, IDownloadAcquireDataProcessingStage
{
  /// <summary>
  /// The file service
  /// </summary>
  readonly IFileServiceContract _FileService;

  /// <summary>
  /// The zip file service
  /// </summary>
  readonly IZipFileServiceContract _ZipFileService;

  /// <summary>
  /// The download job service
  /// </summary>
  readonly IDownloadJobServiceContract _DownloadJobService;

  /// <summary>
  /// Logger.
  /// </summary>
  readonly ILogger<DownloadAcquireDataProcessingStage> _Logger;

  #region fields

  /// <summary>
  /// Update source setting.
  /// </summary>
  string _UpdateSource;

  /// <summary>
  /// Base path setting.
  /// </summary>
  string _BasePath;

  /// <summary>
  /// Download job for <see cref="IUpdateSourceDataProcessingSetting.UpdateSource"/>.
  /// </summary>
  IDownloadJob _Job;
  #endregion

  /// <summary>
  /// Initializes a new instance of the <see cref="DownloadAcquireDataProcessingStage"/> class.
  /// </summary>
  /// <param name="fileService">The file service.</param>
  /// <param name="zipService">The zip service.</param>
  /// <param name="downloadJobService">The download job service</param>
  [ImportingConstructor]
  public DownloadAcquireDataProcessingStage( [Import] IFileServiceContract fileService, [Import] IZipFileServiceContract zipService, [Import] IDownloadJobServiceContract downloadJobService, [Import] ILoggerFactory loggerFactory )
  {

    _FileService = fileService;
    _ZipFileService = zipService;
    _DownloadJobService = downloadJobService;
    _Logger = new Logger<DownloadAcquireDataProcessingStage>( loggerFactory );
  }

  /// <inheritdoc/>
  protected sealed override async Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<ILocalizationData> errors)> SetupAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, CancellationToken cancellationToken)
  {
    InternalStatus = DataProcessingStatus.Initializing;

    // The update source must be found and non-null. Otherwise the stage faults and returns that
    // one error without running base setup.
    if( !GetSingleSettingValue( settings, static ( IUpdateSourceDataProcessingSetting setting ) => setting.UpdateSource, type => type is not null, out _UpdateSource, out _, out var error ) )
    {
      InternalStatus = DataProcessingStatus.Faulted;
      return (settings, new[] { error });
    }
    if( !GetSingleSettingValue( settings, static ( IBasePathDataProcessingSetting setting ) => setting.BasePath, type => type is not null, out _BasePath, out _, out error ) )
    {
      InternalStatus = DataProcessingStatus.Faulted;
      return (settings, new[] { error });
    }

    // Base setup runs only once both values are stored in their fields.
    return await base.SetupAsyncInt( settings, cancellationToken ).ConfigureAwait( false );
  }

  /// <inheritdoc/>
  protected sealed override async Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, IReadOnlyList<ILocalizationData> errors)> TransformAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, CancellationToken cancellationToken)
  {
    InternalStatus = DataProcessingStatus.Running;

    // The part itself is kept alongside the path list because its optionality flags are matched to
    // the paths below.
    if( !GetSinglePartValue( parts, static ( IRelativePathDataProcessingPart part ) => part.RelativePathArray, pathArray => pathArray is not null, out IReadOnlyList<string> relativePathArray, out var relativePathPart, out var error ) )
    {
      InternalStatus = DataProcessingStatus.Faulted;
      return (settings, parts, new[] { error });
    }

    // Each path becomes a pair of remote and local locations. With source S, base B and path p,
    // the pair is the normalized (S/p, B\p). A blank path gives (null, null), so indexes stay
    // aligned with relativePathArray and the optionality flags.
    var filePairs = relativePathArray
      .Select( p => string.IsNullOrWhiteSpace( p ) ? (null, null) : (PathHelpers.NormalizePathOrUrl( _UpdateSource + "/" + p ), PathHelpers.NormalizePathOrUrl( _BasePath + "\\" + p )) )
      .ToList();

    _Logger.LogDebug( "Try to download following files : {localFiles}", filePairs.Where( static pair => !string.IsNullOrWhiteSpace( pair.Item2 ) ).Aggregate( string.Empty, static ( acc, p ) => acc + p.Item2 + ";" ) );

    string[] absolutePathArray = [];
    JobState jobState = default;

    // An empty relative path list skips the job. In that case absolutePathArray stays empty and
    // jobState keeps its default.
    if( filePairs.Count > 0 )
    {
      // The callback judges a local file. It returns false when the file is missing, checks .json
      // and .zip files by reading them completely, and returns null for any other extension. Only
      // pairs whose paths are both non-blank are handed to the job.
      _Job = _DownloadJobService.CreateDownloadJob( "Software file", false, false,
        filePath =>
        {
          if( string.IsNullOrWhiteSpace( filePath ) || !_FileService.Exists( filePath ) )
          {
            return false;
          }

          var extension = Path.GetExtension( filePath );
          if( string.Equals( extension, ".json", StringComparison.InvariantCultureIgnoreCase ) )
          {
            return IsValidJsonFile( filePath );
          }

          if( string.Equals( extension, ".zip", StringComparison.InvariantCultureIgnoreCase ) )
          {
            return IsValidZipFile( filePath );
          }

          return null;
        },
        filePairs.Where( static tuple => !string.IsNullOrWhiteSpace( tuple.Item1 ) && !string.IsNullOrWhiteSpace( tuple.Item2 ) ).ToArray()
        );

      // A job that could not be created is treated as Rejected, which later leads to Faulted.
      if( _Job is not null )
      {
        jobState = await _Job.DownloadAsync().ConfigureAwait( false );
        _Logger.LogDebug( "Download job finished with {jobState} state", jobState );

        // Missing non-optional files are only logged here; they do not change the status. A file
        // counts as missing when its local copy is absent or its remote file is still pending
        // transfer. Zip matches pairs with flags by index and stops at the shorter list.
        if( jobState != JobState.Error )
        {
          var missingNonOptionalFiles = filePairs
            .Zip( relativePathPart.OptionalityFlagArray, static ( first, second ) => (LocalFile: first.Item2, RemoteFile: first.Item1, Optional: second) )
            .Where( tuple => !tuple.Optional && !string.IsNullOrWhiteSpace( tuple.LocalFile ) && (!_FileService.Exists( tuple.LocalFile ) || _Job.RemoteFilesToBeTransferred.Contains( tuple.RemoteFile, StringComparer.InvariantCultureIgnoreCase )) )
            .Select( tuple => tuple.LocalFile )
            .ToList();
          if( missingNonOptionalFiles.Count > 0 )
          {
            _Logger.LogError( "The following files can not be downloaded {missingNonOptionalFiles}", missingNonOptionalFiles );
          }
        }

        // An entry keeps its local path only if its remote file is not pending and the local file
        // exists. Otherwise it becomes null at the same index.
        absolutePathArray = filePairs.Select( tuple => _Job.RemoteFilesToBeTransferred.Contains( tuple.Item1, StringComparer.InvariantCultureIgnoreCase ) || !_FileService.Exists( tuple.Item2 ) ? null : tuple.Item2 ).ToArray();
        _Logger.LogDebug( "In the '{basePath}' following files are found : {absolutePathArray}", _BasePath, absolutePathArray.Where( static p => !string.IsNullOrWhiteSpace( p ) ).Aggregate( string.Empty, static ( acc, p ) => acc + p + ";" ) );
      }
      else
      {
        jobState = JobState.Rejected;
      }
    }

    // Because && binds tighter than ||, the stage fails when the job was rejected, or when there
    // were paths and none of them is available. A failure becomes Cancelled only if jobState is
    // Computing, and Faulted otherwise. For example, three paths that all end up null with
    // jobState Error give Faulted; any available file gives RanToCompletion.
    InternalStatus = jobState is JobState.Rejected || absolutePathArray.Length is not 0 && !absolutePathArray.Any( static p => p is not null ) ? jobState is not JobState.Computing ? DataProcessingStatus.Faulted : DataProcessingStatus.Cancelled : DataProcessingStatus.RanToCompletion;
    // No errors are reported from this point. The new part is appended after the incoming parts
    // and pairs the original relative paths with the absolute paths by index.
    return (settings, [.. parts.Concat(new IDataProcessingPart[] { new AcquireDataProcessingPart( relativePathArray, absolutePathArray ) })], Array.Empty<ILocalizationData>());
  }

  /// <summary>
  /// Determines whether [is valid json file] [the specified file path].
  /// </summary>
  /// <param name="filePath">The file path.</param>
  /// <returns></returns>
  private bool IsValidJsonFile(string filePath)
  {
    // Reading every token is the whole check. Malformed content raises JsonReaderException and
    // yields false, while other exceptions, such as a failure to open the file, are not caught
    // here.
    try
    {
      using var file = _FileService.OpenText( filePath );
      using var reader = new JsonTextReader( file );

      while( reader.Read() ) { }

      return true;
    }
    catch( JsonReaderException e)
    {
      _Logger.LogWarning( e, "Invalid JSON file detected: {filePath}", filePath );
      return false;
    }
  }

  /// <summary>
  /// Determines whether [is valid zip file] [the specified file path].
  /// </summary>
  /// <param name="filePath">The file path.</param>
  /// <returns></returns>
  private bool IsValidZipFile(string filePath)
  {
    try
    {
      using var zipArchive = _ZipFileService.OpenRead( filePath );
      // One 819,200-byte buffer (100 × 8192) is reused for all entries. The data is discarded;
      // reading each entry to the end makes corrupt content surface as an exception.
      var buffer = new byte[ 100 * 8192 ];
      foreach( var entryName in zipArchive.Entries )
      {
        // Entries with empty names, and entries that open as null, are skipped rather than treated
        // as invalid.
        if( string.IsNullOrEmpty( entryName ) )
        {
          continue;
        }

        using var fileStream = zipArchive.OpenEntry( entryName );
        if( fileStream is null )
        {
          continue;
        }

        while( fileStream.Read( buffer, 0, buffer.Length ) > 0 ) { }
      }

      return true;
    }
    catch( Exception e )
    {
      // Any exception while opening or reading marks the archive as invalid.
      _Logger.LogWarning( e, "Invalid ZIP file detected: {filePath}", filePath );
      return false;
    }
  }
}
