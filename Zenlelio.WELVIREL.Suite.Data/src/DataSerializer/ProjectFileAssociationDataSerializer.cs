/*
 * Binds ProjectFileAssociationData to the DataJsonSerializer base. It passes its constructor
 * services through and defines no members of its own.
 */
using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Data.DataSerializer
{
    internal class ProjectFileAssociationDataSerializer(IDirectoryServiceContract directoryService, IFileServiceContract fileService, ILoggerFactory loggerFactory) : DataJsonSerializer<ProjectFileAssociationData>(directoryService, fileService, loggerFactory) { }
}
