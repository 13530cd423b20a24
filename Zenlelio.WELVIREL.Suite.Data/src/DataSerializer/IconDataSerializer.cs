/*
 * Writes IconDataSet objects through the DataFileSerializer base. Its only specialisation is
 * turning the icon's raw text content into the bytes to be written.
 */
using Microsoft.Extensions.Logging;

using System.Text;

using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Data.DataSerializer
{
    internal class IconDataSerializer(IDirectoryServiceContract directoryService, IFileServiceContract fileService, ILoggerFactory loggerFactory) : DataFileSerializer<IconDataSet>(directoryService, fileService, loggerFactory)
    {
        /// <summary>
        /// Encoding.Default depends on the runtime: it is UTF-8 on .NET Core and later, and the
        /// system ANSI code page on .NET Framework.
        /// </summary>
        protected override byte[] GetBytes(IconDataSet data) => Encoding.Default.GetBytes(data.RawContent);
    }
}
