/*
 * Binds ConfigurationData to the shared DataJsonSerializer base. It passes the directory, file and
 * logger services straight through and adds no members of its own.
 */
using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Data.DataSerializer
{
    internal class ConfigurationDataSerializer(IDirectoryServiceContract directoryService, IFileServiceContract fileService, ILoggerFactory loggerFactory) : DataJsonSerializer<ConfigurationData>(directoryService, fileService, loggerFactory) { }
}
