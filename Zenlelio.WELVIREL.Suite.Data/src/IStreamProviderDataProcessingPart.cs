/*
 * Processing part that exposes IFileStreamProvider instances alongside a list of relative paths
 * and a list of folder, folder version and sub-version triples. Each provider opens streams by
 * relative path.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Buffers;
using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.Data;

internal interface IStreamProviderDataProcessingPart : IDataProcessingPart
{
    IReadOnlyList<String> RelativePathArray { get; }
    IReadOnlyList<(String Folder, String FolderVersion, String FolderSubVersion)> RelativePathPartsArray { get; }
    IReadOnlyList<IFileStreamProvider> StreamProvidersArray { get; }
}
