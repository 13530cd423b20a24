/*
 * Contract that parses a file named by a relative path into file data, with a localized error that
 * may be null.
 */
using System;
using System.Threading.Tasks;
using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.Data.DataParser
{
    internal interface IFileDataParser
    {
        Task<(IFileData Data, ILocalizationData? Error)> ParseAsync(String fileRelativePath);
    }
}
