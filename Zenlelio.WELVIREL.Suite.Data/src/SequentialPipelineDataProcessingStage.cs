/*
 * Runs child stages one after another, feeding each stage the settings and parts produced by the
 * stage before it. The run stops at the first stage that does not finish with RanToCompletion. The
 * pipeline's own status is then derived from the statuses of all stages, and only a full pass
 * marks the pipeline complete.
 */
namespace Zenlelio.WELVIREL.Suite.Data
{
    internal abstract class SequentialPipelineDataProcessingStage : PipelineDataProcessingStage
    {
        protected override async Task RunPipelineAsync(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, CancellationToken cancellationToken)
        {
            var currentSettings = settings;
            var currentParts = parts;
            int stageIndex;

            for (stageIndex = 0; stageIndex < Stages.Count; stageIndex++)
            {
                // The first stage has no predecessor, so it receives the pipeline's own inputs.
                var prevStage = (stageIndex == 0) ? default : Stages[stageIndex - 1];
                var stage = Stages[stageIndex];

                currentSettings = GetNextStageSettings(prevStage, currentSettings, stage);
                currentParts = GetNextStageParts(prevStage, currentParts, stage);

                // Setup is awaited before Transform because stages store setting values in Setup
                // that their Transform then reads.
                await stage.SetupAsync(currentSettings, cancellationToken).ConfigureAwait(false);
                await stage.TransformAsync(currentParts, cancellationToken).ConfigureAwait(false);

                if (stage.Status != DataProcessingStatus.RanToCompletion)
                {
                    // Picks the lowest status value ranked above RanToCompletion across all
                    // stages, so the order of the status enum decides which failure state the
                    // pipeline reports.
                    InternalStatus = Stages.Select(s => s.Status).Where(status => status > DataProcessingStatus.RanToCompletion).Min();

                    break;
                }
            }

            // This holds only when no break occurred. With zero stages the loop is skipped, and
            // the pipeline still reports RanToCompletion.
            if (stageIndex == Stages.Count) InternalStatus = DataProcessingStatus.RanToCompletion;
        }

        protected virtual IReadOnlyList<IDataProcessingSetting> GetNextStageSettings(IDataProcessingStage? prevStage, IReadOnlyList<IDataProcessingSetting> prevStageInputSettings, IDataProcessingStage nextStage)
        {
            IReadOnlyList<IDataProcessingSetting>? newSettings;

            // A predecessor that did not complete passes on its own inputs instead of its outputs.
            // With no predecessor, the inputs given to the pipeline are used.
            if ((prevStage == null) || (prevStage.Status != DataProcessingStatus.RanToCompletion)) newSettings = prevStage?.InputSettings ?? prevStageInputSettings;
            else newSettings = prevStage.OutputSettings;

            return newSettings;
        }

        protected virtual IReadOnlyList<IDataProcessingPart> GetNextStageParts(IDataProcessingStage? prevStage, IReadOnlyList<IDataProcessingPart> prevStageInputParts, IDataProcessingStage nextStage)
        {
            IReadOnlyList<IDataProcessingPart>? newParts;

            // Uses the same rule as the settings: outputs of a completed predecessor, otherwise
            // its inputs or the pipeline's inputs.
            if ((prevStage == null) || (prevStage.Status != DataProcessingStatus.RanToCompletion)) newParts = prevStage?.InputParts ?? prevStageInputParts;
            else newParts = prevStage.OutputParts;

            return newParts;
        }
    }
}
