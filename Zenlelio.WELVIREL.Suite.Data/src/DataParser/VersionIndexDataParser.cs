/*
 * Ties the base class's file parsing to the version-index schema and to VersionIndexData, and
 * offers it both typed and through IFileDataParser.
 */
using Microsoft.Extensions.Logging;

using System;
using System.Threading.Tasks;

using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.Data.DataParser
{
    internal class VersionIndexDataParser : FileDataParser, IFileDataParser
    {
        private const string _JSON_SCHEMA = "Zenlelio.WELVIREL.Suite.Data.Resources.JsonSchemas.schemas.version-index_schema.json";

        public VersionIndexDataParser(IFileStreamProvider fileStreamProvider, ILoggerFactory loggerFactory)
            : base(fileStreamProvider, loggerFactory, _JSON_SCHEMA)
        {
        }

        /// <summary>
        /// Hands all of the work to the base class's ParseIntAsync, typed to VersionIndexData.
        /// </summary>
        public Task<(VersionIndexData? Data, ILocalizationData? Exception)> ParseAsync(string fileRelativePath)
        {
            return base.ParseIntAsync<VersionIndexData>(fileRelativePath);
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
