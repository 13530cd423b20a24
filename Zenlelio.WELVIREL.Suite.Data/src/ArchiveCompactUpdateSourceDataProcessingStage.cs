/*
 * Builds a four-stage sequential pipeline that locates, acquires and opens an archive, then turns
 * a successful result into settings that point later processing at the opened archive. Setup adds
 * a default relative-path stage type when none is given and requires acquire and stream-provider
 * stage types in the settings. It resolves those stages through the component model service and
 * appends a zip-conversion stage last. After the run, the output settings come from the last
 * stage's zip part. When that part is missing or unusable, the stage logs which step fell short
 * and returns null. It never produces output parts.
 */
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

namespace Zenlelio.WELVIREL.Suite.Data
{
    [Export(typeof(IArchiveCompactUpdateSourceDataProcessingStage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class ArchiveCompactUpdateSourceDataProcessingStage : SequentialPipelineDataProcessingStage, IArchiveCompactUpdateSourceDataProcessingStage
    {
        /// <summary>
        /// Used only during setup, to resolve the sub-stages by contract and by the stage types
        /// named in the settings.
        /// </summary>
        private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;
        private readonly ILogger<ArchiveCompactUpdateSourceDataProcessingStage> _Logger;

        [ImportingConstructor]
        public ArchiveCompactUpdateSourceDataProcessingStage([Import] ISimpleComponentModelServiceContract simpleComponentModelService, [Import] ILoggerFactory loggerFactory)
        {
            _SimpleComponentModelService = simpleComponentModelService;
            // The logger is built here from the imported factory.
            _Logger = new Logger<ArchiveCompactUpdateSourceDataProcessingStage>(loggerFactory);
        }

        protected override Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<ILocalizationData> errors)> SetupAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, CancellationToken cancellationToken)
        {
            // Set before validation so that a failed lookup below can move the status on to
            // Faulted.
            InternalStatus = DataProcessingStatus.Initializing;
            // A copy, so defaults can be added without touching the caller's list; the failure
            // paths return the original settings, not this copy.
            var list = settings.ToList();

            // The archive relative-path stage is only a default: a relative-path stage type from
            // the caller wins.
            if (!list.OfType<IRelativePathStageTypeDataProcessingSetting>().Any())
            {
                list.Add(new RelativePathStageTypeDataProcessingSetting(typeof(IArchiveRelativePathDataProcessingStage)));
            }

            // Each of the three lookups must yield a non-null Type; the first one that fails
            // faults the stage and returns its single localization error, so the later lookups
            // never run.
            if (!GetSingleSettingValue<IRelativePathStageTypeDataProcessingSetting, Type>(list, setting => setting.Type, type => type is not null, out var relativePathStageType, out var _, out var localizationData))
            {
                InternalStatus = DataProcessingStatus.Faulted;
                return Task.FromResult((settings, localizationData: (IReadOnlyList<ILocalizationData>)new[] { localizationData }));
            }

            // Unlike the relative-path type, the acquire and stream-provider types get no default
            // here, so leaving either out of the settings faults setup.
            if (!GetSingleSettingValue<IAcquireStageTypeDataProcessingSetting, Type>(list, setting => setting.Type, type => type is not null, out var acquireStageType, out var _, out localizationData))
            {
                InternalStatus = DataProcessingStatus.Faulted;
                return Task.FromResult((settings, localizationData: (IReadOnlyList<ILocalizationData>)new[] { localizationData }));
            }

            if (!GetSingleSettingValue<IStreamProviderStageTypeDataProcessingSetting, Type>(list, setting => setting.Type, type => type is not null, out var streamProviderStageType, out var _, out localizationData))
            {
                InternalStatus = DataProcessingStatus.Faulted;
                return Task.FromResult((settings, localizationData: (IReadOnlyList<ILocalizationData>)new[] { localizationData }));
            }

            // The order of Add is the run order: relative path, acquire, stream provider, then zip
            // conversion. GetOutputSettingsAsync reads Stages[^1] and relies on the zip stage
            // being added last.
            Add(_SimpleComponentModelService.GetExportedValue<IRelativePathDataProcessingStage>(relativePathStageType),
                _SimpleComponentModelService.GetExportedValue<IAcquireDataProcessingStage>(acquireStageType),
                _SimpleComponentModelService.GetExportedValue<IStreamProviderDataProcessingStage>(streamProviderStageType),
                _SimpleComponentModelService.GetExportedValue<IStreamProviderToZipFileStreamProviderDataProcessingStage>());

            // The base receives the augmented list, including any default added above.
            return base.SetupAsyncInt(list, cancellationToken);
        }

        protected override async Task RunPipelineAsync(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, CancellationToken cancellationToken)
        {
            await base.RunPipelineAsync(settings, parts, cancellationToken).ConfigureAwait(false);

            // Reached only when the base run returns without throwing, so Status is
            // RanToCompletion only after a full pass.
            InternalStatus = DataProcessingStatus.RanToCompletion;
        }

        protected override Task<IReadOnlyList<IDataProcessingSetting>?> GetOutputSettingsAsync()
        {
            var lastStage = Stages[^1];
            // Takes the last zip part of the zip-conversion stage, or null when there is none.
            var lastOutputPart = lastStage.OutputParts?.OfType<IZipFileStreamProviderDataProcessingPart>().LastOrDefault();

            // Accepts only a completed run whose part pairs exactly one relative path with exactly
            // one stream provider. For example, two paths with two providers is still rejected.
            if (Status != DataProcessingStatus.RanToCompletion || lastOutputPart is null ||
                !(lastOutputPart.RelativePathArray?.Count > 0) || !(lastOutputPart.StreamProvidersArray?.Count > 0) ||
                lastOutputPart.RelativePathArray.Count != lastOutputPart.StreamProvidersArray.Count ||
                lastOutputPart.RelativePathArray.Count != 1)
            {
                // Walks the stages in pipeline order to report the first one that did not
                // complete; no relative path counts as "not specified" and is logged as
                // information, not as an error.
                var firstStage = Stages.OfType<IRelativePathDataProcessingStage>().SingleOrDefault();

                if (firstStage?.Status != DataProcessingStatus.RanToCompletion)
                {
                    _Logger.LogInformation("The archive is not specified");
                }
                else
                {
                    // Reached only when the relative-path stage completed, so an incomplete
                    // acquire stage means the archive was found but could not be fetched.
                    var secondStage = Stages.OfType<IAcquireDataProcessingStage>().SingleOrDefault();

                    if (secondStage?.Status != DataProcessingStatus.RanToCompletion)
                    {
                        _Logger.LogError("The archive is specified but can not be acquired");
                    }
                    else
                    {
                        _Logger.LogError("The archive can not be opened and will be ignored");
                    }
                }

                // Null tells the caller there are no settings to pass on.
                return Task.FromResult((IReadOnlyList<IDataProcessingSetting>?)null);
            }

            var inMemoryStreamProvider = lastOutputPart.StreamProvidersArray![0];
            // Blocks on the provider's list of entry paths, because this method itself is not
            // async.
            var paths = inMemoryStreamProvider.GetRelativePathsAsync().Result.ToList();

            // The archive must hold at least one .json entry at its root, with name and extension
            // compared case-insensitively. An entry "sub/a.json" has the file name "a.json", which
            // differs from its normalized path, so it does not count.
            if (!paths.Any(path => string.Equals(PathHelpers.NormalizeRelativePath(path, false), Path.GetFileName(path), StringComparison.InvariantCultureIgnoreCase) && string.Equals(Path.GetExtension(path), ".json", StringComparison.InvariantCultureIgnoreCase)))
            {
                _Logger.LogError("The archive is specified but has an erroneous structure and will be ignored");
                return Task.FromResult((IReadOnlyList<IDataProcessingSetting>?)null);
            }

            // Drops the caller's acquire and stream-provider stage types and replaces them with
            // no-acquire, the zip stream provider and the opened provider itself, so a later stage
            // reads from this archive. Filtering first avoids a second setting of either type; all
            // other input settings pass through.
            return Task.FromResult(InputSettings
                .Where(setting => setting is not IAcquireStageTypeDataProcessingSetting && setting is not IStreamProviderStageTypeDataProcessingSetting)
                .Concat(new IDataProcessingSetting[]
                {
                    new AcquireStageTypeDataProcessingSetting(typeof(INoAcquireDataProcessingStage)),
                    new StreamProviderStageTypeDataProcessingSetting(typeof(IZipFileStreamProviderDataProcessingStage)),
                    new FileStreamProviderDataProcessingSetting(inMemoryStreamProvider)
                })
                .ToArray() as IReadOnlyList<IDataProcessingSetting>);
        }

        /// <summary>
        /// The stage contributes settings only.
        /// </summary>
        protected override Task<IReadOnlyList<IDataProcessingPart>?> GetOutputPartsAsync()
        {
            return Task.FromResult<IReadOnlyList<IDataProcessingPart>?>(null);
        }
    }
}
