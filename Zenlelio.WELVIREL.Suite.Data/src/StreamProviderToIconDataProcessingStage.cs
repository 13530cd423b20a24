/*
 * Turns one stream provider part into an icon part by reading every provided file as text.
 * TransformAsyncInt walks the providers, relative paths and path parts in step, keeps the
 * non-blank contents in three parallel lists, and records a localized error for each file that is
 * empty, yields no stream or throws. The stage ends RanToCompletion if at least one icon was read
 * and Failed otherwise; in both cases the stream provider part is replaced by an icon part built
 * from the lists, and the settings pass through unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Resources;

namespace Zenlelio.WELVIREL.Suite.Data;

/// <summary>
/// Reads each provided icon file as text and replaces the stream provider part with an icon part,
/// like its release-notes sibling.
/// </summary>
[Export(typeof(IStreamProviderToIconDataProcessingStage))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal class StreamProviderToIconDataProcessingStage : DataProcessingStage, IStreamProviderToIconDataProcessingStage
{
	protected override async Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, IReadOnlyList<ILocalizationData> errors)> TransformAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, CancellationToken cancellationToken)
	{
		InternalStatus = DataProcessingStatus.Running;

		// If GetSinglePart does not deliver a stream provider part, the stage is Faulted and hands
		// back the input settings and parts untouched, with its message as the only error.
		if (!GetSinglePart<IStreamProviderDataProcessingPart>(parts, out var streamProviderPart, out var message))
		{
			InternalStatus = DataProcessingStatus.Faulted;
			return (settings, parts, [message]);
		}

		// The three lists are always added to together, so index i in each belongs to the same
		// file; the icon part depends on that alignment.
		var iconRelativePathList = new List<string>();
		var iconRelativePathPartsList = new List<(string, string, string)>();
		var iconList = new List<string>();
		var errors = new List<ILocalizationData>();

		// Zip stops at the shortest of the three arrays, so entries past its length are never
		// looked at.
		foreach (var (streamProvider, relativePath, relativePathParts) in streamProviderPart.StreamProvidersArray.Zip(streamProviderPart.RelativePathArray, streamProviderPart.RelativePathPartsArray))
		{
			// A null provider slot is skipped without an error.
			if (streamProvider is null)
			{
				continue;
			}

			try
			{
				// await using disposes the stream at the end of each iteration, after the reader
				// is done with it.
				await using var stream = await streamProvider.GetStreamAsync(relativePath, true).ConfigureAwait(false);
				if (stream is not null)
				{
					using var reader = new StreamReader(stream);
					var content = await reader.ReadToEndAsync(cancellationToken).ConfigureAwait(false);
					// Content made only of whitespace is treated like an empty file.
					if (!string.IsNullOrWhiteSpace(content))
					{
						iconRelativePathList.Add(relativePath);
						iconRelativePathPartsList.Add(relativePathParts);
						iconList.Add(content);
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
				// Any exception, including one from a cancelled ReadToEndAsync, becomes an access
				// error for this file, and the loop goes on with the next one.
				errors.Add(new StringLocalizationData("Can not get access to {0}", () => relativePath));
			}
		}

		// For example, three files of which one can be read give RanToCompletion together with two
		// errors.
		InternalStatus = iconRelativePathList.Count > 0 ? DataProcessingStatus.RanToCompletion : DataProcessingStatus.Failed;
		return (
			settings,
			parts.Except([streamProviderPart]).Concat([new IconDataProcessingPart(iconRelativePathList.ToArray(), iconRelativePathPartsList.ToArray(), iconList.ToArray())]).ToList(),
			errors.ToArray());
	}
}
