/*
 * Opens each file behind the stream-provider part and wraps its stream in a zip stream provider.
 * It then replaces that part with a zip part listing the opened paths, their path parts and the
 * providers. The created providers are kept in _Providers, which each transform starts anew.
 * DisposeAsync releases that list, so disposing the stage also disposes the providers handed out
 * in the output part.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;

namespace Zenlelio.WELVIREL.Suite.Data;

[Export(typeof(IStreamProviderToZipFileStreamProviderDataProcessingStage))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal class StreamProviderToZipFileStreamProviderDataProcessingStage : DataProcessingStage, IStreamProviderToZipFileStreamProviderDataProcessingStage
{
	private readonly Logger<StreamProviderToZipFileStreamProviderDataProcessingStage> _Logger;
	private readonly IZipFileServiceContract _ZipFileService;
	/// <summary>
	/// Null until the first transform runs, and null again after disposal.
	/// </summary>
	private List<ZipFileStreamProvider>? _Providers;

	[ImportingConstructor]
	public StreamProviderToZipFileStreamProviderDataProcessingStage([Import] IZipFileServiceContract zipFileService, [Import] ILoggerFactory loggerFactory)
	{
		_ZipFileService = zipFileService;
		_Logger = new(loggerFactory);
	}

	public override async ValueTask DisposeAsync()
	{
		// Base disposal and provider disposal both run only when the list holds at least one
		// provider. Resetting the list to null makes a second call do nothing.
		if ((_Providers?.Count ?? 0) > 0)
		{
			await base.DisposeAsync().ConfigureAwait(false);

			foreach (var provider in _Providers!)
			{
				provider.Dispose();
			}

			_Providers = null;
		}
	}

	protected override async Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, IReadOnlyList<ILocalizationData> errors)> TransformAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, CancellationToken cancellationToken)
	{
		InternalStatus = DataProcessingStatus.Running;

		if (!GetSinglePart<IStreamProviderDataProcessingPart>(parts, out var streamProviderPart, out var message))
		{
			InternalStatus = DataProcessingStatus.Faulted;
			return (settings, parts, [message]);
		}

		// A null provider array gives no entries instead of throwing, and Zip stops at the
		// shortest array.
		var streamProviderAndRelativePaths = streamProviderPart.StreamProvidersArray
			?.Zip(streamProviderPart.RelativePathArray, streamProviderPart.RelativePathPartsArray)
			.Select(tuple => (tuple.First, tuple.Second, tuple.Third))
			.ToList() ?? [];

		var relativePathList = new List<string>();
		var relativePathPartsList = new List<(string? Dir, string Name, string Ext)>();

		_Providers = [];

		var errors = new List<ILocalizationData>();

		foreach (var (streamProvider, relativePath, relativePathParts) in streamProviderAndRelativePaths)
		{
			// Null providers are skipped with no entry and no error, unlike in the release-notes
			// stage.
			if (streamProvider is not null)
			{
				try
				{
					await using var stream = await streamProvider.GetStreamAsync(relativePath, true).ConfigureAwait(false);
					if (stream is not null)
					{
						_Providers.Add(new ZipFileStreamProvider(stream, _ZipFileService, true));
						relativePathList.Add(relativePath);
						relativePathPartsList.Add(relativePathParts);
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
		}

		// The status is RanToCompletion even when nothing could be opened. For example, [A, null,
		// B throwing] yields one provider for A, one access error for B and no trace of the null.
		InternalStatus = DataProcessingStatus.RanToCompletion;
		if (relativePathList.Count == 0)
		{
			_Logger.LogDebug("No streams found to read from");
		}
		return (
			settings,
			parts.Except([streamProviderPart]).Concat([new ZipFileStreamProviderDataProcessingPart(relativePathList.ToArray(), relativePathPartsList.ToArray(), _Providers.ToArray())]).ToList(),
			errors.ToArray());
	}
}
