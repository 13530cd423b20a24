/*
 * Turns the streams of a single stream-provider input part into parsed legacy info data. The
 * provider, relative path and path-parts arrays are walked in step. Each stream is read fully as
 * text, and non-blank text goes through one parser created per transform. The result replaces the
 * stream-provider part with a parsed part whose three arrays stay index-aligned. Problems with
 * individual files are collected as errors rather than stopping the loop.
 */
using Microsoft.Extensions.Logging;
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
/// Exports a <see cref="IStreamProviderToLegacyInfoParsedDataProcessingStage" />
/// </summary>
/// <seealso cref="DataProcessingStage" />
/// <seealso cref="IStreamProviderToLegacyInfoParsedDataProcessingStage" />
[Export(typeof(IStreamProviderToLegacyInfoParsedDataProcessingStage))]
[PartCreationPolicy(CreationPolicy.NonShared)]
internal class StreamProviderToLegacyInfoParsedDataProcessingStage : DataProcessingStage, IStreamProviderToLegacyInfoParsedDataProcessingStage
{
    /// <summary>
    /// Passed to the parser that is created on each transform.
    /// </summary>
    private readonly ILoggerFactory _LoggerFactory;

    [ImportingConstructor]
    public StreamProviderToLegacyInfoParsedDataProcessingStage([Import] ILoggerFactory loggerFactory)
    {
        _LoggerFactory = loggerFactory;
    }

    /// <inheritdoc />
    protected override async Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, IReadOnlyList<ILocalizationData> errors)> TransformAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, CancellationToken cancellationToken)
    {
        InternalStatus = DataProcessingStatus.Running;
        // If no single stream-provider part is found, the stage faults and returns the lookup's
        // error with the parts untouched.
        if (!GetSinglePart<IStreamProviderDataProcessingPart>(parts, out var streamProviderPart, out var error))
        {
            InternalStatus = DataProcessingStatus.Faulted;
            return (settings, parts, new[] { error });
        }
        // The three-way Zip stops at the shortest array, so extra entries in a longer array are
        // dropped.
        var relativePathWithProvider = streamProviderPart.StreamProvidersArray.Zip(
            streamProviderPart.RelativePathArray,
            streamProviderPart.RelativePathPartsArray
        )
            .Select(tuple => (
                FileStreamProvider: tuple.First,
                RelativePath: tuple.Second,
                RelativePathParts: tuple.Third
            )).
        ToList();
        var relativePathList = new List<string>();
        var relativePathPartsList = new List<(string part1, string part2, string part3)>();
        var data = new List<ILegacyInfoParsedDataProcessingPart.LegacyData>();
        var errors = new List<ILocalizationData>();
        var parser = new LegacyIndexInfoParser(_LoggerFactory);
        // Entries with a null provider are skipped without an error. The three output lists are
        // only added to together, which keeps them aligned.
        foreach (var (fileStreamProvider, relativePath, relativePathParts) in relativePathWithProvider)
        {
            if (fileStreamProvider is not null)
            {
                try
                {
                    await using var stream = await fileStreamProvider.GetStreamAsync(relativePath, true).ConfigureAwait(false);
                    if (stream is not null)
                    {
                        using var reader = new StreamReader(stream);
                        var versionFileContent = await reader.ReadToEndAsync().ConfigureAwait(false);
                        // Whitespace-only content counts as empty and is reported as an error
                        // instead of being parsed.
                        if (!string.IsNullOrWhiteSpace(versionFileContent))
                        {
                            relativePathList.Add(relativePath);
                            relativePathPartsList.Add(relativePathParts);
                            data.Add(parser.Parse(versionFileContent));
                        }
                        else
                        {
                            // The lambda captures this iteration's relativePath, so each message
                            // names its own file.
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
                    // Any exception from getting, reading or parsing is reported as an access
                    // error for that path, and the loop moves on.
                    errors.Add(new StringLocalizationData("Can not get access to {0}", () => relativePath));
                }
            }
        }

        // One parsed file is enough for RanToCompletion. With none, including an empty input, the
        // stage is Refused, and the errors are still returned.
        InternalStatus = data.Count > 0 ? DataProcessingStatus.RanToCompletion : DataProcessingStatus.Refused;
        // Except removes the consumed stream-provider part and also drops duplicate entries from
        // the remaining parts. The new parsed part is appended at the end.
        return (settings, parts.Except(new[] {streamProviderPart}).Concat(new IDataProcessingPart[] {new LegacyInfoParsedDataProcessingPart(relativePathList.ToArray(), relativePathPartsList.ToArray(), data.ToArray())}).ToList(), errors.ToArray());
    }
}
