/*
 * Binds DependenciesData to the DataJsonSerializer base with no added behaviour.
 * SoftwareSerializationService creates one of these per software entry to write its dependencies
 * file.
 */
using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Data.DataSerializer
{
    internal class DependenciesDataSerializer(IDirectoryServiceContract directoryService, IFileServiceContract fileService, ILoggerFactory loggerFactory) : DataJsonSerializer<DependenciesData>(directoryService, fileService, loggerFactory) { }
}
