using System.Collections.ObjectModel;
using System.Diagnostics;

using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.Data;

#region Classes

#region PipelineDataProcessingStage

/// <summary>
/// Represents a specialized type of data processing stage that operates within a pipeline. 
/// This class serves as a base for creating data processing stages that can be chained together in a sequence 
/// to process data step by step. It provides common functionality for managing stages within a pipeline 
/// and defines the structure for performing data transformations across multiple stages.
/// </summary>
[DebuggerDisplay("Name = {GetType().Name}, Status = {Status}, Stages.Count = {Stages.Count}, OutputParts.Count = {((IDataProcessingStage)this).OutputParts?.Count}")]
abstract class PipelineDataProcessingStage : DataProcessingStage
{
  #region Properties
  #region Properties Stages
  /// <summary>
  /// Gets the stages of the pipeline data processing stage.
  /// </summary>
  public IReadOnlyList<IDataProcessingStage> Stages { get; }
  #endregion
  #endregion

  #region Fields
  /// <summary>
  /// Stores all data processing stages.
  /// </summary>
  private readonly List<IDataProcessingStage> _Stages = new();
  #endregion

  #region Constructors
  /// <summary>
  /// Initializes a new instance of the PipelineDataProcessingStage class.
  /// </summary>
  protected PipelineDataProcessingStage()
  {
    // The read-only view wraps the same list, so stages added later through Add show up in Stages
    // without rebuilding it.
    Stages = new ReadOnlyCollection<IDataProcessingStage>(_Stages);
  }

  #endregion

  #region Methods

  /// <inheritdoc/>
  public override async ValueTask DisposeAsync()
  {
    // The base stage is disposed first, then every sub-stage is disposed concurrently; sub-stages
    // must not depend on each other being disposed in order.
    await base.DisposeAsync().ConfigureAwait(false);
    await Parallel.ForEachAsync(Stages, (stage, _) => stage.DisposeAsync()).ConfigureAwait(false);
  }
  #region Methods Stages
  /// <summary>
  /// Runs the stages of the pipeline with the given settings and parts.
  /// </summary>
  protected abstract Task RunPipelineAsync(
    IReadOnlyList<IDataProcessingSetting> settings,
    IReadOnlyList<IDataProcessingPart> parts,
    CancellationToken cancellationToken);

  /// <summary>
  /// Gets the output settings of the pipeline.
  /// </summary>
  protected abstract Task<IReadOnlyList<IDataProcessingSetting>> GetOutputSettingsAsync();

  /// <summary>
  /// Gets the output parts of the pipeline.
  /// </summary>
  protected abstract Task<IReadOnlyList<IDataProcessingPart>> GetOutputPartsAsync();

  /// <summary>
  /// Adds one or more data processing stages to the <see cref="Stages"/> collection.
  /// </summary>
  protected void Add(params IDataProcessingStage[] stages)
  {
    // Rejects a null array, an empty array and any null element before adding, so either all
    // stages are added or none is.
    _ = stages ?? throw new ArgumentNullException(nameof(stages));
    ArgumentOutOfRangeException.ThrowIfZero(stages.Length);
    if (stages.Any(stage => stage == null))
    {
      throw new ArgumentException("Attempting to add a null stage", nameof(stages));
    }

    _Stages.AddRange(stages);
  }

  /// <summary>
  /// Asynchronously processes the internal transformation of the data processing stage.
  /// </summary>
  /// <returns>
  /// A task that represents the asynchronous operation, containing the result of the setup,
  /// including the input settings, input parts, output localization data.
  /// </returns>
  protected sealed override async Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, IReadOnlyList<ILocalizationData> errors)> TransformAsyncInt(
    IReadOnlyList<IDataProcessingSetting> settings,
    IReadOnlyList<IDataProcessingPart> parts,
    CancellationToken cancellationToken)
  {
    // Marks the pipeline as running before the sub-stages run, so Status reflects the whole
    // pipeline while it works.
    var status = DataProcessingStatus.Running;
    InternalStatus = status;

    await RunPipelineAsync(settings, parts, cancellationToken).ConfigureAwait(false);
    var outputSettings = await GetOutputSettingsAsync().ConfigureAwait(false);
    // When a pipeline reports no output settings, the input settings pass through unchanged; the
    // same rule applies to parts below.
    outputSettings ??= ((IDataProcessingStage)this).InputSettings;
    var outputParts = await GetOutputPartsAsync().ConfigureAwait(false);
    outputParts ??= ((IDataProcessingStage)this).InputParts;

    // Errors are gathered from every sub-stage in the order they were added; a stage with null
    // Errors adds nothing.
    var errors = Stages.SelectMany(stage => stage.Errors ?? Array.Empty<ILocalizationData>()).ToList();
    return (outputSettings, outputParts, errors);
  }
  #endregion
  #endregion
}

#endregion

#endregion
