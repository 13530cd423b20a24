/*
 * Ties the base class's file parsing to the software adapter dependencies schema and to
 * SoftwareAdapterDependenciesData, and offers it both typed and through IFileDataParser.
 */
using Microsoft.Extensions.Logging;

using System;
using System.Threading.Tasks;

using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.Data.DataParser
{
    internal class SoftwareAdapterDependenciesParser : FileDataParser, IFileDataParser
    {
        private const string _JSON_SCHEMA = "Zenlelio.WELVIREL.Suite.Data.Resources.JsonSchemas.schemas.software_adapter_dependencies_schema.json";

        public SoftwareAdapterDependenciesParser(IFileStreamProvider fileStreamProvider, ILoggerFactory loggerFactory)
            : base(fileStreamProvider, loggerFactory, _JSON_SCHEMA)
        {
        }

        /// <summary>
        /// Hands all of the work to the base class's ParseIntAsync, typed to
        /// SoftwareAdapterDependenciesData.
        /// </summary>
        public Task<(SoftwareAdapterDependenciesData? Data, ILocalizationData? Exception)> ParseAsync(string fileRelativePath)
        {
            return base.ParseIntAsync<SoftwareAdapterDependenciesData>(fileRelativePath);
        }

        /// <summary>
        /// Widens the typed data to IFileData for callers that hold only IFileDataParser, and
        /// passes the error through unchanged.
        /// </summary>
        async Task<(IFileData? Data, ILocalizationData? Error)> IFileDataParser.ParseAsync(string fileRelativePath)
        {
            var (data, exception) = await ParseAsync(fileRelativePath).ConfigureAwait(false);

            return (data, exception);
        }
    }
}
