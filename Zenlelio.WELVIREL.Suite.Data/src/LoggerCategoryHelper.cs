using System;

namespace Zenlelio.WELVIREL.Suite.Data
{
    /// <summary>
    /// Builds the logger category of a parser or serializer from its full type name and the file it
    /// works on, e.g. "Zenlelio.WELVIREL.Suite.Data.DataParser.FileDataParser.software-index".
    /// </summary>
    internal static class LoggerCategoryHelper
    {
        public static string? GetLoggerCategoryFromFullTypePath(Type type, string? fileName)
        {
            ArgumentNullException.ThrowIfNull(type);

            return string.IsNullOrWhiteSpace(fileName) ? type.FullName : $"{type.FullName}.{fileName}";
        }
    }
}
