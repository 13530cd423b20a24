/*
 * Ties the base class's file parsing to the project file association schema and to
 * ProjectFileAssociationData, and offers it both typed and through IFileDataParser.
 */
using Microsoft.Extensions.Logging;

using System;
using System.Threading.Tasks;

using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.Data.DataParser
{
    internal class ProjectFileAssociationDataParser : FileDataParser, IFileDataParser
    {
        private const string _JSON_SCHEMA = "Zenlelio.WELVIREL.Suite.Data.Resources.JsonSchemas.schemas.project_file_association_schema.json";

        public ProjectFileAssociationDataParser(IFileStreamProvider fileStreamProvider, ILoggerFactory loggerFactory)
            : base(fileStreamProvider, loggerFactory, _JSON_SCHEMA)
        {
        }

        /// <summary>
        /// All of the work is left to the base class's ParseIntAsync. The second member, Data2,
        /// carries the error and not data.
        /// </summary>
        public Task<(ProjectFileAssociationData? Data, ILocalizationData? Data2)> ParseAsync(string fileRelativePath)
        {
            return base.ParseIntAsync<ProjectFileAssociationData>(fileRelativePath);
        }

        /// <summary>
        /// Widens the typed data to IFileData for callers that hold only IFileDataParser, and
        /// passes the error through unchanged.
        /// </summary>
        async Task<(IFileData? Data, ILocalizationData? Error)> IFileDataParser.ParseAsync(string fileRelativePath)
        {
            var (data, data2) = await ParseAsync(fileRelativePath).ConfigureAwait(false);

            return (data, data2);
        }
    }
}
