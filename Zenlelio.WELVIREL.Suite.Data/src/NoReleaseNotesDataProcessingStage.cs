/*
 * Produces a release notes part without reading any notes. The paths come from the incoming
 * dependencies part: each root triple there is paired by index with one dependencies data item.
 * Each distinct release notes URL in that item becomes a relative file path under that root, and
 * every path gets an empty byte array as its notes. Transform faults only when no dependencies
 * part with a non-null data array is found. A missing root array simply yields an empty release
 * notes part.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.Data
{
    [Export(typeof (INoReleaseNotesDataProcessingStage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [DebuggerDisplay("Name = {GetType().Name}, Status = {Status}, OutputParts[0].RelativePathArray.Count = {((IInstallationFilesDataProcessingPart)((IDataProcessingStage)this).OutputParts?[0]).RelativePathArray.Count}")]
    internal sealed class NoReleaseNotesDataProcessingStage : DataProcessingStage, INoReleaseNotesDataProcessingStage, IReleaseNotesDataProcessingStage, IDataProcessingStage, IAsyncDisposable
    {
        /// <summary>
        /// Maps a release notes URL plus the three root components to a relative file path. Each
        /// stage instance has its own provider.
        /// </summary>
        private readonly UpdateSourceRelativePathProvider _RelativePathProvider = new UpdateSourceRelativePathProvider();

        public NoReleaseNotesDataProcessingStage()
        {
        }

        protected override Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, IReadOnlyList<ILocalizationData> errors)> TransformAsyncInt(
          IReadOnlyList<IDataProcessingSetting> settings,
          IReadOnlyList<IDataProcessingPart> parts,
          CancellationToken cancellationToken)
        {
            this.InternalStatus = DataProcessingStatus.Running;
            IReadOnlyList<DependenciesData> dependenciesDataArray;
            IDependenciesDataProcessingPart dependenciesPart;
            ILocalizationData error;
            // On failure, the stage returns the input settings and parts unchanged together with
            // the single error.
            if (!DataProcessingStage.GetSinglePartValue<IDependenciesDataProcessingPart, IReadOnlyList<DependenciesData>>(parts, part => part.DataArray, d => d != null, out dependenciesDataArray, out dependenciesPart, out error))
            {
                this.InternalStatus = DataProcessingStatus.Faulted;
                return Task.FromResult<(IReadOnlyList<IDataProcessingSetting>, IReadOnlyList<IDataProcessingPart>, IReadOnlyList<ILocalizationData>)>((settings, parts, new ILocalizationData[1]
                {
          error
                }));
            }
            // Entry i of this array is the root for dependencies data item i.
            IReadOnlyList<(string, string, string)> relativePathPartsArray = dependenciesPart.RelativePathPartsArray;
            List<(string relativePath, (string, string, string) root)> relativePathsWithRoots;
            if (relativePathPartsArray == null)
            {
                relativePathsWithRoots = null;
            }
            else
            {
                // Zip pairs roots with data items by index and stops at the shorter list, so 3
                // roots and 2 data items give 2 pairs. Each pair's path list is flattened, and
                // blank or whitespace-only paths are dropped.
                relativePathsWithRoots = relativePathPartsArray.Zip<(string, string, string), DependenciesData, List<(string relativePath, (string, string, string) root)>>(dependenciesDataArray, this.GetReleaseNotesRelativePaths).SelectMany<List<(string relativePath, (string, string, string) root)>, (string relativePath, (string, string, string) root)>(list => list).Where<(string relativePath, (string, string, string) root)>(tuple => !string.IsNullOrWhiteSpace(tuple.relativePath)).ToList<(string relativePath, (string, string, string) root)>();
            }
            // Covers a null root array, so the part below is always built from a list.
            if (relativePathsWithRoots == null)
                relativePathsWithRoots = new List<(string relativePath, (string, string, string) root)>();
            // One empty byte array per path keeps the notes count equal to the path count.
            List<byte[]> emptyReleaseNotesArray = relativePathsWithRoots.Select<(string relativePath, (string, string, string) root), byte[]>(_ => Array.Empty<byte>()).ToList<byte[]>();
            this.InternalStatus = DataProcessingStatus.RanToCompletion;
            // The part is built from three parallel lists taken in the same order: paths, their
            // roots and the empty notes.
            return Task.FromResult<(IReadOnlyList<IDataProcessingSetting>, IReadOnlyList<IDataProcessingPart>, IReadOnlyList<ILocalizationData>)>((settings, new IDataProcessingPart[1]
            {
        new ReleaseNotesDataProcessingPart(relativePathsWithRoots.Select<(string relativePath, (string, string, string) root), string>(tuple => tuple.relativePath).ToList<string>(), relativePathsWithRoots.Select<(string relativePath, (string, string, string) root), (string, string, string)>(tuple => tuple.root).ToList<(string, string, string)>(), emptyReleaseNotesArray)
            }, Array.Empty<ILocalizationData>()));
        }

        /// <summary>
        /// Returns one entry per distinct release notes URL value, each paired with the given root.
        /// If the data, its dependencies or its release notes are null, it returns an empty list.
        /// </summary>
        private List<(string relativePath, (string, string, string) root)> GetReleaseNotesRelativePaths((string, string, string) root, DependenciesData dependenciesData)
        {
            DependenciesDataReleaseNotes releaseNotes = dependenciesData?.Dependencies?.ReleaseNotes;
            // ToHashSet merges duplicate URLs, so two keys that map to the same URL produce a
            // single path.
            List<(string relativePath, (string, string, string) root)> relativePaths = releaseNotes == null ? null : releaseNotes.Url.Select<KeyValuePair<string, string>, string>(pair => pair.Value).ToHashSet<string>().Select<string, (string relativePath, (string, string, string) root)>(url => (this._RelativePathProvider.GetReleaseNotesFilePath(url, root.Item1, root.Item2, root.Item3), root)).ToList<(string relativePath, (string, string, string) root)>();
            return relativePaths ?? new List<(string relativePath, (string, string, string) root)>();
        }
    }
}
