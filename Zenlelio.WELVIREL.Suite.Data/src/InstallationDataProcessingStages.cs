/*
 * Provides two stages that both emit an installation-files part. The file-based stage wraps one
 * parametrized child, appends a parser-type setting and a default relative-path setting, and after
 * completion turns the child's parsed data into installation-files data placed after any input
 * part's data. The other stage needs no child. It expands a version-index part into one relative
 * path per listed version and pairs each path with an empty installation-files record.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using System.ComponentModel.Composition;
using System.Collections;
using System.Diagnostics;
using System;
using System.Collections.Generic;

using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.Data
{
    [Export(typeof(IFileInstallationFilesDataProcessingStage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [DebuggerDisplay("Name = {GetType().Name}, Status = {Status}, " +
                                    "Stages.Count = {Stages.Count}, " +
              "OutputParts[0].RelativePathArray.Count = {((IInstallationFilesDataProcessingPart)((IDataProcessingStage)this).OutputParts?[0]).RelativePathArray.Count}")]
    sealed class FileInstallationFilesDataProcessingStage : SequentialPipelineDataProcessingStage, IFileInstallationFilesDataProcessingStage
    {
        private readonly ISimpleComponentModelServiceContract _SimpleComponentModelService;

        [ImportingConstructor]
        public FileInstallationFilesDataProcessingStage([Import] ISimpleComponentModelServiceContract simpleComponentModelService)
        {
            _SimpleComponentModelService = simpleComponentModelService;
        }

        protected override Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<ILocalizationData> errors)> SetupAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, CancellationToken cancellationToken)
        {
            InternalStatus = DataProcessingStatus.Initializing;
            // The single child is added before the base setup. It becomes Stages[0], which
            // GetOutputPartsAsync reads.
            Add(_SimpleComponentModelService.GetExportedValue<IParametrizedDataProcessingStage>());

            // The parser stage type is always appended, so the child parses its data as
            // installation files.
            var settings_ = settings.Concat(new IDataProcessingSetting[] { new ParserStageTypeDataProcessingSetting(typeof(IInstallationFilesParserDataProcessingStage)) })
                                .ToList();

            // As with the parser, a default is added, but only when the caller supplied no
            // relative-path stage type.
            if (!settings_.OfType<IRelativePathStageTypeDataProcessingSetting>().Any())
            {
                settings_.Add(new RelativePathStageTypeDataProcessingSetting(typeof(IInstallationFilesRelativePathDataProcessingStage)));
            }

            return base.SetupAsyncInt(settings_, cancellationToken);
        }

        protected override Task<IReadOnlyList<IDataProcessingSetting>> GetOutputSettingsAsync()
        {
            return Task.FromResult(InputSettings);
        }

        protected override Task<IReadOnlyList<IDataProcessingPart>> GetOutputPartsAsync()
        {
            // Any failed condition, whether the run is incomplete, there is no parsed part, either
            // array is empty, or the counts differ, yields null instead of an empty part.
            if (Status != DataProcessingStatus.RanToCompletion
                || Stages[0].OutputParts?.FirstOrDefault() is not IParsedDataProcessingPart data
                || !(data.RelativePathArray?.Count > 0)
                || !(data.DataArray?.Count > 0)
                || data.RelativePathArray.Count != data.DataArray.Count)
            {
                return Task.FromResult<IReadOnlyList<IDataProcessingPart>>(null);
            }

            var inputData = InputParts.OfType<IInstallationFilesDataProcessingPart>().FirstOrDefault();
            // The `as` cast turns elements that are not InstallationFilesData into null entries,
            // so the count still matches the paths.
            IEnumerable<InstallationFilesData> installationFiles = data.DataArray.Select(data => data as InstallationFilesData).ToArray();
            return Task.FromResult<IReadOnlyList<IDataProcessingPart>>(new IDataProcessingPart[]
            {
                new InstallationFilesDataProcessingPart(
                    (inputData?.RelativePathArray.Concat(data.RelativePathArray))?.ToArray() ?? data.RelativePathArray, 
                    (inputData?.RelativePathPartsArray.Concat(data.RelativePathPartsArray))?.ToArray() ?? data.RelativePathPartsArray, 
                    (inputData?.DataArray.Concat(installationFiles))?.ToArray() ?? installationFiles.ToArray())
            });
        }
    }

    [Export(typeof(INoInstallationFilesDataProcessingStage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [DebuggerDisplay("Name = {GetType().Name}, Status = {Status}, " +
                     "OutputParts[0].RelativePathArray.Count = {((IInstallationFilesDataProcessingPart)((IDataProcessingStage)this).OutputParts?[0]).RelativePathArray.Count}")]
    sealed class NoInstallationFilesDataProcessingStage : DataProcessingStage, INoInstallationFilesDataProcessingStage
    {
        /// <summary>
        /// Maps a path-parts triple, with its version, to an installation-files relative path.
        /// </summary>
        private readonly UpdateSourceRelativePathProvider _RelativePathProvider = new UpdateSourceRelativePathProvider();

        protected override Task<(IReadOnlyList<IDataProcessingSetting> settings, 
                                 IReadOnlyList<IDataProcessingPart> parts, 
                                 IReadOnlyList<ILocalizationData> errors)> TransformAsyncInt(
            IReadOnlyList<IDataProcessingSetting> settings, 
            IReadOnlyList<IDataProcessingPart> parts, 
            CancellationToken cancellationToken)
        {
            InternalStatus = DataProcessingStatus.Running;
            // Exactly one usable version-index part with a non-null DataArray is required. On
            // failure the stage is faulted and returns its inputs unchanged together with the
            // error.
            if (!GetSinglePartValue(
                parts, part => part.DataArray, data => data != null,
                out IReadOnlyList<VersionIndexData> versionIndexData, 
                out IVersionIndexDataProcessingPart versionIndexPart, out var failureData)) 
            {
                InternalStatus = DataProcessingStatus.Faulted;
                return Task.FromResult((settings, parts, (IReadOnlyList<ILocalizationData>)new[] { failureData }));
            }

            var relativePathPartsArray = versionIndexPart.RelativePathPartsArray;
            // Zip pairs path tuples with version entries by position and stops at the shorter
            // list. Each entry expands into one tuple per Index item, with Item3 replaced by that
            // item's Version or by an empty string. For example, (a, b, x) with versions "1" and
            // "2" gives (a, b, "1") and (a, b, "2"). Entries with a null Index are dropped, as are
            // blank paths. A null parts array yields an empty list.
            var installationFilesDataParts =
                relativePathPartsArray?
                    .Zip(versionIndexData, (first, second) => second?.Index?.Select(index => first with { Item3 = index?.Version ?? string.Empty }))
                    .Where(enumerable => enumerable != null)
                    .SelectMany(enumerable => enumerable)
                    .Select(tuple => (relativePath: _RelativePathProvider.GetInstallationFilesPath(tuple.Item1, tuple.Item2, tuple.Item3), relativePathParts: tuple))
                    .Where(tuple => !string.IsNullOrWhiteSpace(tuple.relativePath))
                    .ToList()
                ?? new List<(string relativePath, (string, string, string) relativePathParts)>();

            // The stage completes even when no paths result, and then produces an empty part.
            InternalStatus = DataProcessingStatus.RanToCompletion;
            // All three lists have the same length. Each data slot gets its own new record with
            // empty installation files.
            return Task.FromResult((settings, 
                (IReadOnlyList<IDataProcessingPart>)new IDataProcessingPart[]
                {
                    new InstallationFilesDataProcessingPart(
                        installationFilesDataParts.Select(tuple => tuple.relativePath).ToList(),
                        installationFilesDataParts.Select(tuple => tuple.relativePathParts).ToList(),
                        installationFilesDataParts.Select(_ => new InstallationFilesData {InstallationFiles = new InstallationFilesDataInstallationFiles()}).ToList())
                }, 
                (IReadOnlyList<ILocalizationData>)Array.Empty<ILocalizationData>())
            );
        }
    }
}
