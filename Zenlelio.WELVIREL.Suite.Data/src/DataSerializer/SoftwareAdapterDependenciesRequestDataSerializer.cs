/*
 * Serializes SoftwareAdapterDependenciesData using the inherited DataJsonSerializer behaviour
 * unchanged: it writes stored raw content when present, and otherwise writes camel-cased, indented
 * JSON without nulls.
 */
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Data.DataSerializer;

internal class SoftwareAdapterDependenciesRequestDataSerializer : DataJsonSerializer<SoftwareAdapterDependenciesData>
{
    public SoftwareAdapterDependenciesRequestDataSerializer(IDirectoryServiceContract directoryService,
        IFileServiceContract fileService, ILoggerFactory loggerFactory)
        : base(directoryService, fileService, loggerFactory)
    {
    }
}
