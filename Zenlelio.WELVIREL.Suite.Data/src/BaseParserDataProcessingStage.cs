/*
 * Turns the stream-provider part of a processing pipeline into a parser part by building one
 * TParser per stream provider. TransformAsyncInt is sealed, so derived stages only choose the
 * parser type and pass in a logger factory. The constructor keeps that factory for every parser
 * the stage creates. The output keeps the incoming settings and all other parts, and swaps only
 * the stream-provider part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Data.DataParser;

namespace Zenlelio.WELVIREL.Suite.Data;

internal abstract class BaseParserDataProcessingStage<TParser> : DataProcessingStage, IParserDataProcessingStage
	where TParser : class, IFileDataParser
{
	private readonly ILoggerFactory _LoggerFactory;

	protected BaseParserDataProcessingStage(ILoggerFactory loggerFactory)
	{
		_LoggerFactory = loggerFactory;
	}

	protected sealed override Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, IReadOnlyList<ILocalizationData> errors)> TransformAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, CancellationToken cancellationToken)
	{
		InternalStatus = DataProcessingStatus.Running;

		// When the lookup fails, for instance on a null or empty provider list, the stage is
		// Faulted and returns the inputs unchanged with that one error.
		if (!GetSinglePartValue<IStreamProviderDataProcessingPart, IReadOnlyList<IFileStreamProvider>>(parts,
			part => part.StreamProvidersArray,
			providersArray => providersArray is not null && providersArray.Count > 0,
			out var streamProviders, out var streamProviderPart, out var errorMessage))
		{
			InternalStatus = DataProcessingStatus.Faulted;
			return Task.FromResult<(IReadOnlyList<IDataProcessingSetting> Settings, IReadOnlyList<IDataProcessingPart> Parts, IReadOnlyList<ILocalizationData> Messages)>((settings, parts, [errorMessage!]));
		}

		// A null provider maps to a null parser, so indexes stay aligned with the relative paths.
		// Activator throws if TParser has no constructor that accepts a provider and the logger
		// factory.
		var parsers = streamProviders!.Select(provider => provider is not null ? (TParser)Activator.CreateInstance(typeof(TParser), provider, _LoggerFactory)! : null!)
			.ToArray();

		// Providers [A, null, B] give RanToCompletion, while [null] alone gives Failed.
		InternalStatus = parsers.Any(p => p is not null)
			? DataProcessingStatus.RanToCompletion
			: DataProcessingStatus.Failed;

		return Task.FromResult<(IReadOnlyList<IDataProcessingSetting> Settings, IReadOnlyList<IDataProcessingPart> Parts, IReadOnlyList<ILocalizationData> Messages)>((
			settings,
			parts.Except([streamProviderPart]).Concat([new ParserDataProcessingPart(streamProviderPart!.RelativePathArray, streamProviderPart.RelativePathPartsArray, parsers)]).ToList(),
			Array.Empty<ILocalizationData>()
		));
	}
}
