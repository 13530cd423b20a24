/*
 * Turns the software part's data into icon file paths. It reads the single
 * ISoftwareDataProcessingPart and collects the distinct, non-blank icon names from each entry's
 * solutions. Each icon is resolved through _RelativePathProvider using the software name and major
 * version. The software part is then replaced by a RelativePathDataProcessingPart whose entries
 * are all marked optional.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Zenlelio.WELVIREL.Suite.Data;

namespace Zenlelio.WELVIREL.Suite.Data;

[Export(typeof(IIconRelativePathDataProcessingStage))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal class IconRelativePathDataProcessingStage : BaseRelativePathDataProcessingStage, IIconRelativePathDataProcessingStage
{
	#region Methods

	protected sealed override Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, IReadOnlyList<Zenlelio.WELVIREL.Suite.Base.ILocalizationData> errors)> TransformAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, CancellationToken cancellationToken)
	{
		InternalStatus = DataProcessingStatus.Running;

		// If the part lookup fails, for example because the predicate rejects a null DataArray,
		// the stage faults and returns the parts unchanged along with the error.
		if (!GetSinglePartValue<ISoftwareDataProcessingPart, IReadOnlyList<SoftwareData>>(parts, part => part.DataArray, d => d is not null, out var dataArray, out var softwareDataProcessingPart, out var dataValidationError))
		{
			InternalStatus = DataProcessingStatus.Faulted;
			return Task.FromResult((settings, parts, (IReadOnlyList<Zenlelio.WELVIREL.Suite.Base.ILocalizationData>)[dataValidationError]));
		}

		var relativePaths = dataArray
			.Select(data =>
			{
				// A null entry, software, name or version becomes an empty string. The third path
				// part is always empty here.
				var relativePathParts = (data?.Software?.Name ?? string.Empty, data?.Software?.MajorVersion ?? string.Empty, string.Empty);
				// ToHashSet removes duplicate icons only within one entry: two solutions that
				// share "app.ico" give one path. A null Solutions list yields an empty list.
				return data?.Software?.Solutions?
					.Select(solution => solution.Icon)
					.Where(icon => !string.IsNullOrWhiteSpace(icon))
					.ToHashSet()
					.Select(icon => (_RelativePathProvider.GetIconFilePath(icon, relativePathParts.Item1, relativePathParts.Item2), relativePathParts))
					.ToList() ?? new List<(string, (string, string, string))>();
			})
			.SelectMany(list => list)
			.Where(p => !string.IsNullOrWhiteSpace(p.Item1))
			.ToList();

		// The stage completes with no errors even when no icon paths are found.
		InternalStatus = DataProcessingStatus.RanToCompletion;
		return Task.FromResult((settings, (IReadOnlyList<IDataProcessingPart>)
			[.. parts.Except([softwareDataProcessingPart!]),
			new RelativePathDataProcessingPart(
				RelativePathArray: [.. relativePaths.Select(tuple => tuple.Item1)],
				RelativePathPartsArray: [.. relativePaths.Select(tuple => tuple.Item2)],
				OptionalityFlagArray: [.. relativePaths.Select(_ => true)])
		], (IReadOnlyList<Zenlelio.WELVIREL.Suite.Base.ILocalizationData>)[]));
	}

	#endregion
}
