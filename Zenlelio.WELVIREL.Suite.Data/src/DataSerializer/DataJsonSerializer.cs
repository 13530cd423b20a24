/*
 * Saves a file-backed data object as JSON. SerializeDataAsync creates the target folder and then
 * takes one of two paths. If the object's RawContent text is present, it writes that text
 * unchanged; if the text is null or blank, it serializes the object with a JsonSerializer shaped
 * by ConfigureSerializer. Any exception ends in a localizable error result instead of propagating.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;

namespace Zenlelio.WELVIREL.Suite.Data.DataSerializer;

internal abstract class DataJsonSerializer<TData> : DataSerializer<TData>
    where TData : class, IFileDataExt
{
    private readonly IDirectoryServiceContract _DirectoryService;
    private readonly IFileServiceContract _FileService;

    #region Utils

    protected DataJsonSerializer(IDirectoryServiceContract directoryService, IFileServiceContract fileService, 
        ILoggerFactory loggerFactory)
        : base(loggerFactory)
    {
        _DirectoryService = directoryService ?? throw new ArgumentNullException(nameof(directoryService));
        _FileService = fileService ?? throw new ArgumentNullException(nameof(fileService));
    }

    #endregion

    #region Configuration

    /// <summary>
    /// Subclasses can override this to change the output. By default, null properties are omitted,
    /// output is indented, and names are camel-cased, so a property named RawContent is written as
    /// rawContent.
    /// </summary>
    protected virtual void ConfigureSerializer(JsonSerializer serializer)
    {
        serializer.NullValueHandling = NullValueHandling.Ignore;
        serializer.Formatting = Formatting.Indented;
        serializer.ContractResolver = new CamelCasePropertyNamesContractResolver();
    }

    #endregion

    #region Implementation details

    protected override Task<ILocalizationData?> SerializeDataAsync(TData data, string fileFullPath, ILogger logger)
    {
        try
        {
            var typeName = data.GetType().Name;

            logger.LogTrace("Serialization of {type}: Creating directory {fileFullPath}", typeName, fileFullPath);

            var destination = Path.GetDirectoryName(fileFullPath);
            _DirectoryService.CreateDirectory(destination);

            logger.LogTrace("Created directory at {destination}", destination);

            // RawContent is the text captured by FileDataParser on load, so a parsed file is
            // written back as the same text. This keeps comments and formatting that reserializing
            // the object would lose.
            if (!string.IsNullOrWhiteSpace(data.RawContent))
            {
                logger.LogTrace("Serialization of {type}: Writing raw content to {destination}", typeName, fileFullPath);
                _FileService.WriteAllText(fileFullPath, data.RawContent);
                logger.LogTrace("Serialization of {type}: Successfully wrote raw content to {destination}", typeName, fileFullPath);
            }
            else
            {
                var serializer = new JsonSerializer();
                logger.LogTrace("Serialization of {type}: Configuration json serializer", typeName);
                ConfigureSerializer(serializer);

                // This branch opens the file with a StreamWriter directly instead of going through
                // the file service, creating or overwriting it. Both writers are disposed before
                // the method returns, which flushes the JSON to disk.
                using (var streamWriter = new StreamWriter(fileFullPath))
                using (JsonWriter writer = new JsonTextWriter(streamWriter))
                {
                    logger.LogTrace("Serialization of {type}: Beginning serialization to {destination}", typeName, fileFullPath);
                    serializer.Serialize(writer, data);
                    logger.LogTrace("Serialization of {type}: Successfully serialized data to {destination}", typeName, fileFullPath);
                }
            }
        }
        catch (Exception ex)
        {
            // Folder creation, raw writes and serialization all share this catch, so a caller can
            // tell them apart only through the log.
            logger.LogError(ex, "Serialization of {type}: Failed to serialize dat to {destination}",
                typeof(TData).Name, fileFullPath);

            return Task.FromResult<ILocalizationData?>(new StringLocalizationData("Failed to serialize data"));
        }

        return Task.FromResult<ILocalizationData?>(null);
    }

    #endregion
}
