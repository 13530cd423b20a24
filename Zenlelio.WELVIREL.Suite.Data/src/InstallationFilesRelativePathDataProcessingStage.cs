/*
 * Builds installation file paths from the version index part. It pairs each relative-path-parts
 * tuple with the matching index data by position. Each index entry becomes a tuple whose third
 * element is its version, which _RelativePathProvider then resolves to a path. The version index
 * part is replaced by a RelativePathDataProcessingPart whose entries are not optional.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Zenlelio.WELVIREL.Suite.Data;

namespace Zenlelio.WELVIREL.Suite.Data;

[Export(typeof(IInstallationFilesRelativePathDataProcessingStage))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal class InstallationFilesRelativePathDataProcessingStage : BaseRelativePathDataProcessingStage, IInstallationFilesRelativePathDataProcessingStage
{
	#region Methods

	protected sealed override Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, IReadOnlyList<Zenlelio.WELVIREL.Suite.Base.ILocalizationData> errors)> TransformAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, CancellationToken cancellationToken)
	{
		InternalStatus = DataProcessingStatus.Running;

		if (!GetSinglePartValue<IVersionIndexDataProcessingPart, IReadOnlyList<VersionIndexData>>(parts, part => part.DataArray, d => d is not null, out var dataArray, out var versionIndexDataProcessingPart, out var dataValidationError))
		{
			InternalStatus = DataProcessingStatus.Faulted;
			// On lookup failure the incoming parts are returned untouched, with a single error.
			return Task.FromResult((settings, parts, (IReadOnlyList<Zenlelio.WELVIREL.Suite.Base.ILocalizationData>)[dataValidationError]));
		}

		// Zip stops at the shorter sequence, so three path-parts tuples against two data entries
		// give two pairs. A null entry or Index gives null, which is filtered out. For example,
		// ("App","2","") with versions "2.0" and "2.1" expands to ("App","2","2.0") and
		// ("App","2","2.1"), and a null version becomes "".
		var relativePaths = versionIndexDataProcessingPart.RelativePathPartsArray
			.Zip(dataArray, (first, second) => second?.Index is { } list ? list.Select(index => first with { Item3 = index?.Version ?? string.Empty }) : null)
			.Where(enumerable => enumerable is not null)
			.SelectMany(enumerable => enumerable!)
			.Select(tuple => (path: _RelativePathProvider.GetInstallationFilesPath(tuple.Item1, tuple.Item2, tuple.Item3), tuple))
			.Where(tuple => !string.IsNullOrWhiteSpace(tuple.path))
			.ToList();

		InternalStatus = DataProcessingStatus.RanToCompletion;
		// The version index part is consumed. Item1 becomes the path and Item2 keeps the
		// version-filled parts.
		return Task.FromResult((settings, (IReadOnlyList<IDataProcessingPart>)
		[.. parts.Except([versionIndexDataProcessingPart!]),
			new RelativePathDataProcessingPart(
				RelativePathArray: [.. relativePaths.Select(tuple => tuple.Item1)],
				RelativePathPartsArray: [.. relativePaths.Select(tuple => tuple.Item2)],
				OptionalityFlagArray: [.. relativePaths.Select(_ => false)])
		], (IReadOnlyList<Zenlelio.WELVIREL.Suite.Base.ILocalizationData>)[]));
	}

	#endregion
}
