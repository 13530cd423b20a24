/*
 * Binds InstallationFilesData to the DataJsonSerializer base unchanged.
 * SoftwareSerializationService uses it only when an entry has installation files.
 */
using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Data.DataSerializer
{
    internal class InstallationFilesDataSerializer(IDirectoryServiceContract directoryService, IFileServiceContract fileService, ILoggerFactory loggerFactory) : DataJsonSerializer<InstallationFilesData>(directoryService, fileService, loggerFactory) { }
}
