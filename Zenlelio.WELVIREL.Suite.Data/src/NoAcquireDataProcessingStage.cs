/*
 * Resolves relative paths against a local base path without downloading anything and reports which
 * files exist there. Setup reads the base path setting and, unlike the download stage, never
 * faults on it. Transform needs the relative-path part from the incoming parts and appends an
 * AcquireDataProcessingPart whose absolute entries are null for files that are not found.
 */
#region using directives

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common.Services;

#endregion

namespace Zenlelio.WELVIREL.Suite.Data;

/// <summary>
/// No acquire data processing stage.
/// </summary>
[Export( typeof( INoAcquireDataProcessingStage ) )]
[PartCreationPolicy( CreationPolicy.NonShared )]
class NoAcquireDataProcessingStage : DataProcessingStage, INoAcquireDataProcessingStage
{
  /// <summary>
  /// File service.
  /// </summary>
  readonly IFileServiceContract _FileService;

  /// <summary>
  /// Logger.
  /// </summary>
  readonly ILogger<NoAcquireDataProcessingStage> _Logger;

  #region fields

  /// <summary>
  /// Base path setting.
  /// </summary>
  string _BasePath;
  #endregion

  /// <summary>
  /// Initializes a new instance of the <see cref="NoAcquireDataProcessingStage"/> class.
  /// </summary>
  [ImportingConstructor]
  public NoAcquireDataProcessingStage( [Import] IFileServiceContract fileService, [Import] ILoggerFactory loggerFactory )
  {
    _FileService = fileService;
    _Logger = new Logger<NoAcquireDataProcessingStage>( loggerFactory );
  }

  /// <inheritdoc/>
  protected sealed override async Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<ILocalizationData> errors)> SetupAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, CancellationToken cancellationToken)
  {
    InternalStatus = DataProcessingStatus.Initializing;

    // A missing or null base path is not an error here. The error output is discarded and "." is
    // used instead.
    if( !GetSingleSettingValue( settings, static ( IBasePathDataProcessingSetting setting ) => setting.BasePath, type => type is not null, out _BasePath, out _, out _ ) )
    {
      _BasePath = ".";
    }

    return await base.SetupAsyncInt( settings, cancellationToken ).ConfigureAwait( false );
  }

  /// <inheritdoc/>
  protected sealed override Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, IReadOnlyList<ILocalizationData> errors)> TransformAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, CancellationToken cancellationToken)
  {
    InternalStatus = DataProcessingStatus.Running;

    if( !GetSinglePartValue( parts, static ( IRelativePathDataProcessingPart part ) => part.RelativePathArray, pathArray => pathArray is not null, out IReadOnlyList<string> relativePathArray, out var relativePathPart, out var error ) )
    {
      // Without a usable relative-path part, the stage faults and returns that single error with
      // the inputs unchanged.
      InternalStatus = DataProcessingStatus.Faulted;
      return Task.FromResult<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, IReadOnlyList<ILocalizationData> errors)>( (settings, parts, new[] { error }) );
    }

    // Each path is turned into a full path under the base and then made relative to the base
    // again, which collapses segments such as "." and "..". For example, base "." and "a\..\b.txt"
    // give "b.txt". Blank entries become null.
    relativePathArray = relativePathArray.Select( p => string.IsNullOrWhiteSpace( p ) ? null : Path.GetRelativePath( _BasePath, Path.GetFullPath( _BasePath + "\\" + p ) ) ).ToArray();
    // Index i of both arrays refers to the same entry. An entry keeps its joined path only if the
    // file service reports that the file exists.
    var absolutePathArray = relativePathArray.Select( p => _BasePath + "\\" + p ).Select( p => _FileService.Exists( p ) ? p : null ).ToArray();
    _Logger.LogDebug( "In the '{basePath}' following files are found : {absolutePathArray}", _BasePath, absolutePathArray.Where( static p => !string.IsNullOrWhiteSpace( p ) ).Aggregate( string.Empty, static ( acc, p ) => acc + p + ";" ) );

    // The stage completes even when no file was found, because absent files only show up as null
    // entries.
    InternalStatus = DataProcessingStatus.RanToCompletion;
    return Task.FromResult<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, IReadOnlyList<ILocalizationData> errors)>( (settings: settings, [.. parts.Concat( new IDataProcessingPart[] { new AcquireDataProcessingPart( relativePathArray, absolutePathArray ) } )], Array.Empty<ILocalizationData>()) );
  }
}
