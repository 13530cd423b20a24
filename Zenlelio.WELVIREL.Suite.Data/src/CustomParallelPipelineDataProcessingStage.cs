/*
 * Groups child stages into a parallel pipeline stage. Its output settings are its own input
 * settings. Once the whole stage has completed, its output parts are the combined parts of the
 * children that completed.
 */
#region using directives

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

#endregion

namespace Zenlelio.WELVIREL.Suite.Data;

/// <summary>
/// Parallel pipeline acquire data processing stage.
/// </summary>
sealed class CustomParallelPipelineDataProcessingStage : ParallelPipelineDataProcessingStage
{
  /// <summary>
  /// Initializes a new instance of the <see cref="CustomParallelPipelineDataProcessingStage"/> class.
  /// </summary>
  /// <param name="stages">The stages.</param>
  public CustomParallelPipelineDataProcessingStage( params IDataProcessingStage[] stages )
  {
    Add( stages );
  }

  /// <inheritdoc/>
  protected override Task<IReadOnlyList<IDataProcessingSetting>> GetOutputSettingsAsync()
  {
    // The stage adds no settings of its own. The interface cast reads the input settings this
    // stage received and hands them on unchanged.
    return Task.FromResult<IReadOnlyList<IDataProcessingSetting>>(((IDataProcessingStage)this).InputSettings);
  }

  /// <inheritdoc/>
  protected override Task<IReadOnlyList<IDataProcessingPart>> GetOutputPartsAsync()
  {
    if( Status is DataProcessingStatus.RanToCompletion )
    {
      // Children that did not reach RanToCompletion contribute nothing. The parts are joined in
      // the order of Stages, so two completed children with 2 and 3 parts give 5 parts.
      return Task.FromResult<IReadOnlyList<IDataProcessingPart>>(Stages.Where( static stage => stage.Status is DataProcessingStatus.RanToCompletion ).SelectMany( static stage => stage.OutputParts ).ToList()); ;
    }
    // Any other status yields null, not an empty list, so callers can tell "not finished" apart
    // from "finished with no parts".
    return Task.FromResult<IReadOnlyList<IDataProcessingPart>>(null);
  }
}
