using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.Data.DataParser;

/// <summary>
/// Parser of <see cref="ConfigurationData"/>.
/// </summary>
/// <seealso cref="FileDataParser" />
/// <seealso cref="IFileDataParser" />
/// <seealso cref="ConfigurationData" />
/// <seealso cref="IConfigurationData" />
internal class ConfigurationDataParser : FileDataParser, IFileDataParser
{
    /// <summary>
    /// Embedded resource name passed to the base; the base only requires it to be non-blank.
    /// </summary>
    private const string _JSON_SCHEMA = "Zenlelio.WELVIREL.Suite.Data.Resources.JsonSchemas.schemas.configuration_schema.json";

    #region Utils

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigurationDataParser"/> class.
    /// </summary>
    /// <param name="fileStreamProvider">The file stream provider.</param>
    /// <param name="loggerFactory">The logger factory.</param>
    public ConfigurationDataParser(IFileStreamProvider fileStreamProvider, ILoggerFactory loggerFactory) 
        : base(fileStreamProvider, loggerFactory, _JSON_SCHEMA)
    {
    }

    #endregion

    #region Implementation details

    /// <summary>
    /// Parses data from the underlying file
    /// </summary>
    /// <param name="fileRelativePath">Parsed file relative location</param>        
    /// <returns></returns>
    public Task<(ConfigurationData Data, ILocalizationData? Error)> ParseAsync(string fileRelativePath)
    {
        return ParseIntAsync<ConfigurationData>(fileRelativePath);
    }

    /// <summary>
    /// Parses data from the underlying file
    /// </summary>
    /// <param name="fileRelativePath">Parsed file relative location</param>        
    /// <returns></returns>
    async Task<(IFileData Data, ILocalizationData? Error)> IFileDataParser.ParseAsync(string fileRelativePath)
    {
        var result = await ParseAsync(fileRelativePath).ConfigureAwait(false);
        return (result.Data, result.Error);
    }

    #endregion
}
