/*
 * Writes LocalReleaseNotesDataSet objects through the DataFileSerializer base. Unlike the icon
 * serializer, it hands over the stored raw content as the byte payload without any text-encoding
 * step.
 */
using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Data.DataSerializer
{
    internal class ReleaseNotesDataSerializer(IDirectoryServiceContract directoryService, IFileServiceContract fileService, ILoggerFactory loggerFactory) : DataFileSerializer<LocalReleaseNotesDataSet>(directoryService, fileService, loggerFactory)
    {
        protected override byte[] GetBytes(LocalReleaseNotesDataSet data) => data.RawContent.ToArray();
    }
}
