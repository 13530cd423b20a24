using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.Data;

/// <summary>
/// Runs all sub-stages concurrently on the same settings and parts.
/// </summary>
internal abstract class ParallelPipelineDataProcessingStage : PipelineDataProcessingStage
{
	protected override async Task RunPipelineAsync(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, CancellationToken cancellationToken)
	{
		var statuses = await Task.WhenAll(Stages.Select(stage => SetupAndTransformStage(stage, settings, parts, cancellationToken)).ToArray()).ConfigureAwait(false);

		// Keeps the lowest status at or above WaitingToRun; e.g. Failed and RanToCompletion give
		// RanToCompletion, as failures order after it. Min throws when no status qualifies.
		InternalStatus = statuses.Where(status => status >= DataProcessingStatus.WaitingToRun).Min();
	}

	private static async Task<DataProcessingStatus> SetupAndTransformStage(IDataProcessingStage stage, IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, CancellationToken cancellationToken)
	{
		// Each stage must be set up before its transform.
		await stage.SetupAsync(settings, cancellationToken).ConfigureAwait(false);
		await stage.TransformAsync(parts, cancellationToken).ConfigureAwait(false);

		return stage.Status;
	}
}
