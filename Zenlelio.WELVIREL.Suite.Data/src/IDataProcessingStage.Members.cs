/*
 * Contract for an asynchronously disposable processing stage with two kinds of work: setup from
 * settings and transformation of parts. SetupAsync and TransformAsync each have one overload that
 * takes an explicit list and one that does not. The stage exposes input and output lists for both
 * settings and parts, a status, and a list of localized errors.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.Data;

internal interface IDataProcessingStage : IAsyncDisposable
{
    Task SetupAsync(CancellationToken cancellationToken);
    Task SetupAsync(IReadOnlyList<IDataProcessingSetting> settings, CancellationToken cancellationToken = default);

    Task TransformAsync(CancellationToken cancellationToken = default);
    Task TransformAsync(IReadOnlyList<IDataProcessingPart> parts, CancellationToken cancellationToken = default);

    DataProcessingStatus Status { get; }

    IReadOnlyList<IDataProcessingSetting> InputSettings { get; }
    IReadOnlyList<IDataProcessingSetting> OutputSettings { get; }

    IReadOnlyList<IDataProcessingPart> InputParts { get; }
    IReadOnlyList<IDataProcessingPart> OutputParts { get; }

    IReadOnlyList<ILocalizationData> Errors { get; }

}
