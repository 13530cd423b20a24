/*
 * A pass-through stage: each transform completes at once and returns the given settings and parts
 * unchanged with an empty error list. It performs no compaction or update work of its own.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;

using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.Data
{
    [Export(typeof(INoCompactUpdateSourceDataProcessingStage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class NoCompactUpdateSourceDataProcessingStage : DataProcessingStage, INoCompactUpdateSourceDataProcessingStage
    {
        /// <summary>
        /// Sealed, so derived classes cannot change the pass-through behaviour.
        /// </summary>
        protected sealed override Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, IReadOnlyList<ILocalizationData> errors)> TransformAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, CancellationToken cancellationToken)
        {
            // Marked complete before returning, since there is no work that could fail.
            InternalStatus = DataProcessingStatus.RanToCompletion;

            return Task.FromResult((settings, parts, localizationData: (IReadOnlyList<ILocalizationData>)Array.Empty<ILocalizationData>()));
        }
    }
}
