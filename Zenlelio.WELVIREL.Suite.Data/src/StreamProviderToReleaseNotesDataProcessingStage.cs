/*
 * Reads the whole content of each file behind the stream-provider part and replaces that part with
 * a release-notes part holding paths, path parts and bytes. Entries are walked in order, and the
 * three output lists are filled together, so one index points to the same file in each list.
 * Problems with a single file become localized errors instead of stopping the run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;

namespace Zenlelio.WELVIREL.Suite.Data;

[Export(typeof(IStreamProviderToReleaseNotesDataProcessingStage))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal class StreamProviderToReleaseNotesDataProcessingStage : DataProcessingStage, IStreamProviderToReleaseNotesDataProcessingStage
{
	protected override async Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, IReadOnlyList<ILocalizationData> errors)> TransformAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, CancellationToken cancellationToken)
	{
		InternalStatus = DataProcessingStatus.Running;

		if (!GetSinglePart<IStreamProviderDataProcessingPart>(parts, out var streamProviderPart, out var message))
		{
			InternalStatus = DataProcessingStatus.Faulted;
			return (settings, parts, [message]);
		}

		// Zip stops at the shortest of the three arrays, so extra entries in a longer array are
		// ignored.
		var releaseNotesStreamProviderAndRelativePaths = streamProviderPart.StreamProvidersArray
			.Zip(streamProviderPart.RelativePathArray, streamProviderPart.RelativePathPartsArray)
			.Select(tuple => (StreamProvider: tuple.First, RelativePath: tuple.Second, RelativePathParts: tuple.Third))
			.ToList();

		var releaseNotesRelativePathList = new List<string>();
		var releaseNotesRelativePathPartsList = new List<(string? Dir, string Name, string Ext)>();
		var releaseNotesContentList = new List<byte[]>();

		var errors = new List<ILocalizationData>();

		foreach (var (streamProvider, relativePath, relativePathParts) in releaseNotesStreamProviderAndRelativePaths)
		{
			// A null provider still yields an entry, with empty content and no error.
			if (streamProvider is null)
			{
				releaseNotesRelativePathList.Add(relativePath);
				releaseNotesRelativePathPartsList.Add(relativePathParts);
				releaseNotesContentList.Add(Array.Empty<byte>());

				continue;
			}

			// The bare catch turns any exception, including cancellation through the token, into
			// an access error for this path and then moves on to the next entry.
			try
			{
				await using var stream = await streamProvider.GetStreamAsync(relativePath, true).ConfigureAwait(false);
				if (stream is not null)
				{
					var content = await stream.ReadAllBytesAsync(cancellationToken).ConfigureAwait(false);
					// An empty file is reported and dropped, so content read from a real stream
					// reaches the output only when it is non-empty.
					if (content.Length > 0)
					{
						releaseNotesRelativePathList.Add(relativePath);
						releaseNotesRelativePathPartsList.Add(relativePathParts);
						releaseNotesContentList.Add(content);
					}
					else
					{
						errors.Add(new StringLocalizationData("File {0} is empty", () => relativePath));
					}
				}
				else
				{
					errors.Add(new StringLocalizationData("Can not get stream of {0}", () => relativePath));
				}
			}
			catch
			{
				errors.Add(new StringLocalizationData("Can not get access to {0}", () => relativePath));
			}
		}

		// Null-provider entries count here: [null, emptyFile] gives one entry, RanToCompletion and
		// one error, while a run where every read fails gives Failed.
		InternalStatus = releaseNotesRelativePathList.Count > 0 ? DataProcessingStatus.RanToCompletion : DataProcessingStatus.Failed;
		return (
			settings,
			parts.Except([streamProviderPart]).Concat([new ReleaseNotesDataProcessingPart(releaseNotesRelativePathList.ToArray(), releaseNotesRelativePathPartsList.ToArray(), releaseNotesContentList.ToArray())]).ToList(),
			errors.ToArray());
	}
}
