/*
 * Processing part with the same members as the stream provider part: IFileStreamProvider
 * instances, relative paths, and folder, version and sub-version triples.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.Data;

internal interface IZipFileStreamProviderDataProcessingPart : IDataProcessingPart
{
    IReadOnlyList<String> RelativePathArray { get; }
    IReadOnlyList<(String Folder, String FolderVersion, String FolderSubVersion)> RelativePathPartsArray { get; }
    IReadOnlyList<IFileStreamProvider> StreamProvidersArray { get; }
}
