/*
 * Produces a software index that lists the JSON files found under a configured base folder. Setup
 * reads the base path from the settings, checks that it names an existing directory and stores it
 * in a field that the transform reads later, so setup must succeed before the transform runs. The
 * transform lists the JSON files, leaves out the index file itself, and emits one software index
 * part at the index file's relative path. No errors are reported on success.
 */
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Contracts;
using Zenlelio.WELVIREL.Suite.Resources;

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Zenlelio.WELVIREL.Suite.Data {

    [Export(typeof(ILocalFolderSoftwareIndexDataProcessingStage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class LocalFolderSoftwareIndexDataProcessingStage : DataProcessingStage, ILocalFolderSoftwareIndexDataProcessingStage {

        private readonly Contracts.Services.IDirectoryServiceContract _DirectoryService;

        /// <summary>
        /// Supplies the index file's relative path, which is used both to name the output part and
        /// to exclude that same file from the listing.
        /// </summary>
        private readonly UpdateSourceRelativePathProvider _RelativePathProvider = new UpdateSourceRelativePathProvider();

        /// <summary>
        /// Set during setup and read in the transform. Until setup has passed, it is unset or
        /// unchecked.
        /// </summary>
        private string _BasePath;

        [ImportingConstructor]
        public LocalFolderSoftwareIndexDataProcessingStage([Import] Contracts.Services.IDirectoryServiceContract directoryService) {
            _DirectoryService = directoryService;
         }

        protected override Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<ILocalizationData> errors)> SetupAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, CancellationToken cancellationToken) {
            InternalStatus = DataProcessingStatus.Initializing;
            // A missing or unusable base path setting faults the stage here. The helper's own
            // error is returned instead of the path message below.
            if (!GetSingleSettingValue(settings, (IBasePathDataProcessingSetting setting) => setting.BasePath, (string type) => type != null, out _BasePath, out _, out var localizationData)) {
                InternalStatus = DataProcessingStatus.Faulted;
                return Task.FromResult((settings, (IReadOnlyList<ILocalizationData>) new[] { localizationData }));
            }
            // An empty, whitespace-only or nonexistent path faults the stage. The message is
            // formatted lazily and shows "null" when no path was read.
            if ((string.IsNullOrWhiteSpace(_BasePath) || !_DirectoryService.Exists(_BasePath))) {
                InternalStatus = DataProcessingStatus.Faulted;
                return Task.FromResult((settings, (IReadOnlyList<ILocalizationData>) new[] { new StringLocalizationData("Base path is erroneous : {0}", () => _BasePath ?? "null") }));
            }
            return base.SetupAsyncInt(settings, cancellationToken);
        }

        protected override Task<(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, IReadOnlyList<ILocalizationData> errors)> TransformAsyncInt(IReadOnlyList<IDataProcessingSetting> settings, IReadOnlyList<IDataProcessingPart> parts, CancellationToken cancellationToken) {
            InternalStatus = DataProcessingStatus.Running;
            var relativePath = _RelativePathProvider.GetSoftwareIndexFilePath();
            // Any path containing the index file's relative path, ignoring case, is skipped so
            // that the index never lists itself. Only the file name is kept, so files with the
            // same name in different folders give identical entries. No matching files give an
            // empty index.
            var data = new SoftwareIndexData {
                Index = new ListData<SoftwareIndexDataIndex>(_DirectoryService.GetFiles(_BasePath, "*.json", true, false, false)
                    .Where(name => !name.Contains(relativePath, System.StringComparison.InvariantCultureIgnoreCase))
                    .Select(path => new SoftwareIndexDataIndex { FileName = Path.GetFileName(path) }))
            };
            InternalStatus = DataProcessingStatus.RanToCompletion;
            return Task.FromResult((settings, (IReadOnlyList<IDataProcessingPart>) new IDataProcessingPart[] { new SoftwareIndexDataProcessingPart(relativePath, data) }, (IReadOnlyList<ILocalizationData>) Array.Empty<ILocalizationData>()));
        }
    }
}
