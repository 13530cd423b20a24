/*
 * Serializes VersionIndexData with the inherited DataJsonSerializer behaviour: it writes stored
 * raw content when present, and otherwise writes camel-cased, indented JSON without nulls.
 */
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Data.DataSerializer;

internal class VersionIndexDataSerializer : DataJsonSerializer<VersionIndexData>
{
    #region Utils

    public VersionIndexDataSerializer(IDirectoryServiceContract directoryService, IFileServiceContract fileService,
        ILoggerFactory loggerFactory)
        : base(directoryService, fileService, loggerFactory)
    {
    }

    #endregion
}
