/*
 * Finds the assembly's embedded resources whose names contain a base path, and hands them on as
 * relative paths. SetupAsyncInt reads and checks that base path from the settings and stores it in
 * _EmbeddedResourceBasePath. TransformAsyncInt reads that field, so setup has to succeed before
 * transform is run. Transform keeps every incoming part and appends one
 * RelativePathDataProcessingPart that lists the matching resource names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Zenlelio.WELVIREL.Suite.Data;
using Zenlelio.WELVIREL.Suite.Resources;

namespace Zenlelio.WELVIREL.Suite.Data;

[Export(typeof(IEmbeddedResourceRelativePathDataProcessingStage))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal class EmbeddedResourceRelativePathDataProcessingStage : DataProcessingStage, IEmbeddedResourceRelativePathDataProcessingStage
{
	#region Fields

	/// <summary>
	/// Set only by SetupAsyncInt. It stays null until a valid setting has been read.
	/// </summary>
	private string _EmbeddedResourceBasePath = null!;

	#endregion

	#region Methods

	protected sealed override async Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<Zenlelio.WELVIREL.Suite.Base.ILocalizationData> errors)> SetupAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, CancellationToken cancellationToken)
	{
		InternalStatus = DataProcessingStatus.Initializing;

		// A null, empty or whitespace path fails the predicate. The stage then faults and returns
		// only that error, and base setup is not called.
		if (!GetSingleSettingValue<IEmbeddedResourceBasePathDataProcessingSetting, string>(settings, setting => setting.EmbeddedResourceBasePath, path => !string.IsNullOrWhiteSpace(path), out _EmbeddedResourceBasePath, out _, out var dataValidationError))
		{
			InternalStatus = DataProcessingStatus.Faulted;
			return (settings, [dataValidationError]);
		}

		// The base setup runs only after the path has been validated, and its result is passed
		// back unchanged.
		return await base.SetupAsyncInt(settings, cancellationToken).ConfigureAwait(false);
	}


	protected sealed override Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, IReadOnlyList<Zenlelio.WELVIREL.Suite.Base.ILocalizationData> errors)> TransformAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, CancellationToken cancellationToken)
	{
		InternalStatus = DataProcessingStatus.Running;

		List<Zenlelio.WELVIREL.Suite.Base.ILocalizationData> dataArray = [];

		// The match is a case-insensitive substring test, not a prefix test. For example, base
		// "Icons" matches both "App.Icons.a.png" and "App.MoreIcons.b.png".
		var resourcePaths = typeof(EmbeddedResourceRelativePathDataProcessingStage).Assembly
			.GetManifestResourceNames()
			.Where(s => s.Contains(_EmbeddedResourceBasePath, StringComparison.InvariantCultureIgnoreCase))
			.ToArray();

		if (resourcePaths.Length != 0)
		{
			InternalStatus = DataProcessingStatus.RanToCompletion;
		}
		else
		{
			// No match still appends a part (with empty arrays) next to this error.
			InternalStatus = DataProcessingStatus.Faulted;
			dataArray.Add(new StringLocalizationData("The given resource path is empty"));
		}


		// The three arrays are parallel and of equal length. Each name gets empty path parts and
		// is marked not optional.
		return Task.FromResult((settings, (IReadOnlyList<IDataProcessingPart>)[.. parts,
			new RelativePathDataProcessingPart(
				RelativePathArray: resourcePaths,
				RelativePathPartsArray: [.. resourcePaths.Select(_ => (string.Empty, string.Empty, string.Empty))],
				OptionalityFlagArray: [.. resourcePaths.Select(_ => false)])
		], (IReadOnlyList<Zenlelio.WELVIREL.Suite.Base.ILocalizationData>)dataArray));
	}

	#endregion
}
