/*
 * Creates placeholder version indexes for software records. For each record it derives a version
 * index file path and builds one index entry whose version is an empty string. The path, path-part
 * and data lists are built from the same sequence in the same order, so position i in each refers
 * to the same software record.
 */
using Zenlelio.WELVIREL.Suite.Base;

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Zenlelio.WELVIREL.Suite.Data {

    [Export(typeof(INoVersionIndexDataProcessingStage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [DebuggerDisplay(@"Name = {GetType().Name}, Status = {Status}, OutputParts[0].RelativePathArray.Count = {((IVersionIndexDataProcessingPart)((IDataProcessingStage)this).OutputParts?[0]).RelativePathArray.Count}")]
    internal sealed class NoVersionIndexDataProcessingStage : DataProcessingStage, INoVersionIndexDataProcessingStage {

        private readonly UpdateSourceRelativePathProvider _RelativePathProvider = new UpdateSourceRelativePathProvider();

        protected override Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, IReadOnlyList<ILocalizationData> errors)> TransformAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, CancellationToken cancellationToken) {
            InternalStatus = DataProcessingStatus.Running;
            // The stage faults unless the helper finds a software part with a non-null data array.
            // The helper's error is returned, and the incoming parts are left unchanged.
            if (!GetSinglePartValue(parts, (ISoftwareDataProcessingPart part) => part.DataArray!, (IReadOnlyList<SoftwareData>? data) => data != null, out var dataArray, out _, out var localizationData)) {
                InternalStatus = DataProcessingStatus.Faulted;
                return Task.FromResult((settings, parts, (IReadOnlyList<ILocalizationData>) new[] { localizationData }));
            }
            var pathList = dataArray.Select(data => {
                // A missing name or major version falls back to an empty string. A null record
                // still gets a tuple but a null path, so it keeps its slot. For example, [A with
                // version 2, null] gives paths [path for A and 2, null] and tuples [(A, 2, ""),
                // ("", "", "")].
                var relativeTuple = (data?.Software?.Name ?? string.Empty, data?.Software?.MajorVersion ?? string.Empty, string.Empty);
                return (data != null ? _RelativePathProvider.GetVersionIndexFilePath(relativeTuple.Item1, relativeTuple.Item2) : null, relativeTuple);
            }).ToList();
            // One data item is built per path entry, including null-path ones, so all three lists
            // stay the same length.
            var dataList = pathList.Select(_ => new VersionIndexData { Index = new ListData<VersionIndexDataIndex>([new VersionIndexDataIndex { Version = string.Empty }]) }).ToList();
            InternalStatus = DataProcessingStatus.RanToCompletion;
            return Task.FromResult((settings, (IReadOnlyList<IDataProcessingPart>) new IDataProcessingPart[] { new VersionIndexDataProcessingPart(
                RelativePathArray: pathList.Select(static tuple => tuple.Item1).ToList(),
                RelativePathPartsArray: pathList.Select(static tuple => tuple.Item2).ToList(),
                DataArray: dataList
            ) }
            , (IReadOnlyList<ILocalizationData>) Array.Empty<ILocalizationData>()));
        }
    }
}
