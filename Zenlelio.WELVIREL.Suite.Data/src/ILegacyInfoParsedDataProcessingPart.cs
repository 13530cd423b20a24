/*
 * Extends IDataProcessingPart with relative paths, Parent, Name and Revision tuples, and a list of
 * LegacyData records nested in the interface.
 */
using System;
using System.Collections.Generic;

namespace Zenlelio.WELVIREL.Suite.Data
{
    internal interface ILegacyInfoParsedDataProcessingPart : IDataProcessingPart
    {
        IReadOnlyList<string> RelativePathArray { get; }
        IReadOnlyList<(string Parent, string Name, string Revision)> RelativePathPartsArray { get; }
        IReadOnlyList<LegacyData> DataArray { get; }

        /// <summary>
        /// Because this is a record, two instances are equal when every member is equal, but the
        /// list members compare by reference and not by content.
        /// </summary>
        internal record LegacyData(string MajorVersion, string Version, string ReleaseNotesPath, IReadOnlyList<(string FileName, string Hash, bool IsLegacyThirdPartyDriver)> InstallationFiles, string InstallationFile, IReadOnlyList<(string Path, string Prerequisite, string Install)> Dependencies)
        {
        }
    }

}
