/*
 * Base for types that map to a whole JSON file. It adds the $schema and file version fields,
 * ordered ahead of other properties, and holds the raw file text, which only code holding an
 * IFileDataExt reference can set.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace Zenlelio.WELVIREL.Suite.Data
{
    [ExcludeFromCodeCoverage]
    internal abstract class FileData : Data, IFileDataExt
    {
        [JsonProperty(PropertyName = "$schema", Order = -2)]
        public string Schema { get; set; }

        [JsonProperty(Order = -2)]
        public string FileVersion { get; set; }

        /// <summary>
        /// Ignored by JSON, so the raw text is never written out or read into this property.
        /// </summary>
        [JsonIgnore]
        public string RawContent => ((IFileDataExt)this).RawContent;

        [JsonIgnore]
        string IFileDataExt.RawContent { get; set; }
    }
}
