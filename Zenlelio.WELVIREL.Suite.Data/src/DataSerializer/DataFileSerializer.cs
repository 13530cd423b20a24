/*
 * Writes a data object to disk as raw bytes. The subclass supplies the bytes through GetBytes, and
 * SerializeDataAsync creates the target folder and then writes the whole file through the injected
 * file service. Failures come back as localizable errors rather than exceptions, and an
 * access-denied failure is reported separately from all other errors.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;

namespace Zenlelio.WELVIREL.Suite.Data.DataSerializer;

internal abstract class DataFileSerializer<TData> : DataSerializer<TData>
    where TData : class, IData
{
    private readonly IDirectoryServiceContract _DirectoryService;
    private readonly IFileServiceContract _FileService;

    #region Utils

    protected DataFileSerializer(IDirectoryServiceContract directoryService, IFileServiceContract fileService, ILoggerFactory loggerFactory)
        : base(loggerFactory)
    {
        _DirectoryService = directoryService ?? throw new ArgumentNullException(nameof(directoryService));
        _FileService = fileService ?? throw new ArgumentNullException(nameof(fileService));
    }

    #endregion

    #region Implementation details

    /// <summary>
    /// Called only after the destination folder has been created. An UnauthorizedAccessException
    /// thrown here is reported the same way as one thrown by the write.
    /// </summary>
    protected abstract byte[] GetBytes(TData data);

    protected override Task<ILocalizationData?> SerializeDataAsync(TData data, string fileFullPath, ILogger logger)
    {
        try
        {
            var typeName = data.GetType().Name;

            logger.LogTrace("Serialization of {type}: Creating directory {fileFullPath}", typeName, fileFullPath);

            // For a path like C:\out\data.bin the folder is C:\out. It is created before writing
            // so that a missing folder does not make the write fail.
            var destination = Path.GetDirectoryName(fileFullPath);
            _DirectoryService.CreateDirectory(destination);

            logger.LogTrace("Serialization of {type}: Created directory at {destination}", typeName, destination);

            try
            {
                logger.LogTrace("Serialization of {type}: Accessing data to serialize", typeName);

                var contents = GetBytes(data);

                logger.LogTrace("Serialization of {type}: Writing bytes to {fileFullPath}", typeName, fileFullPath);

                _FileService.WriteAllBytes(fileFullPath, contents);
                logger.LogDebug("Stored successfully {type} related data in file {fileFullPath}",
                    data.GetType().Name, fileFullPath);
            }
            catch (UnauthorizedAccessException)
            {
                // Only access errors from building or writing the bytes land here. Directory
                // creation sits outside this inner try, so its failures reach the outer catch.
                logger.LogDebug("Serialization of {type}: User is not authorized to open the release notes  {fileFullPath}",
                    typeName, fileFullPath);

                return Task.FromResult<ILocalizationData?>(new StringLocalizationData("User is not authorized to open the release notes"));
            }
        }
        catch (Exception ex)
        {
            // Any other exception, including a non-access failure during the write, is logged
            // together with the exception and returned as a generic error.
            logger.LogError(ex, "Serialization of {type}: Failed to serialize data to file {fileRelativePath}",
                typeof(TData).Name, fileFullPath);

            return Task.FromResult<ILocalizationData?>(new StringLocalizationData("Failed to serialize data to file"));
        }

        return Task.FromResult<ILocalizationData?>(null);
    }

    #endregion
}
