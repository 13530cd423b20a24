/*
 * Provides the common entry point for saving data to a file. SerializeAsync builds a logger whose
 * category comes from the file name, rejects a blank path or null data with a localizable error,
 * and then hands off to the subclass's SerializeDataAsync. Errors are returned as values, and null
 * means success.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Resources;

namespace Zenlelio.WELVIREL.Suite.Data.DataSerializer;

/// <summary>
/// Data serializer component
/// </summary>
/// <typeparam name="TData">Type of data handled by this serializer</typeparam>
internal abstract class DataSerializer<TData> : IDataSerializer<TData>
    where TData : class, IData 
{
    private readonly ILoggerFactory _LoggerFactory;


    #region Utils

    protected DataSerializer(ILoggerFactory loggerFactory)
    {
        _LoggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
    }

    #endregion

    #region Api implementation

    /// <summary>
    /// Serialize the provided data
    /// </summary>
    /// <param name="data">Data to serialize</param>
    /// <param name="fullFilePath">Full file path to serialize at</param>        
    /// <returns></returns>
    public Task<ILocalizationData?> SerializeAsync(TData data, string fullFilePath)
    {
        // The logger is created before the input checks so that their error messages are logged
        // too. A null category from an override falls back to the runtime type name.
        var loggerCategory = GetLoggerCategory(fullFilePath) ?? GetType().ToString();
        var logger = _LoggerFactory.CreateLogger(loggerCategory);

        // The path is checked before the data, so a call where both are invalid reports only the
        // path.
        if (string.IsNullOrWhiteSpace(fullFilePath))
        {
            logger.LogError("Serialization of {type}: File path is empty, aborting serialization", 
                typeof(TData).Name);

            return Task.FromResult<ILocalizationData?>(new StringLocalizationData("Invalid input file path"));
        }

        if (data is null)
        {
            logger.LogError("Serialization of {type}: Null object cannot be serialized",
                typeof(TData).Name);

            return Task.FromResult<ILocalizationData?>(new StringLocalizationData("Invalid input data"));
        }

        return SerializeDataAsync(data, fullFilePath, logger);
    }

    #endregion

    #region Implementation details

    /// <summary>
    /// Returns logger category based on full filepath
    /// </summary>
    /// <param name="fileFullPath">Full filepath</param>
    /// <returns></returns>
    protected virtual string? GetLoggerCategory(string fileFullPath)
    {
        // For C:\out\software.json the file part is "software", which is paired with the runtime
        // type to form the category.
        var file = Path.GetFileNameWithoutExtension(fileFullPath);
        return LoggerCategoryHelper.GetLoggerCategoryFromFullTypePath(GetType(), file);
    }

    /// <summary>
    /// Called only with non-null data and a non-blank path. Implementations return null on success,
    /// or an error describing the failure.
    /// </summary>
    protected abstract Task<ILocalizationData?> SerializeDataAsync(TData data, string fileFullPath, ILogger logger);

    #endregion
}
