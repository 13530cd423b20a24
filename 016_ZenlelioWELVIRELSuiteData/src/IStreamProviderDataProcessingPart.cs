using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Buffers;
using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.Data;

/// <summary>
/// Lists are parallel by index: relative path, its split parts and the stream provider for it.
/// </summary>
internal interface IStreamProviderDataProcessingPart : IDataProcessingPart
{
    IReadOnlyList<String> RelativePathArray { get; }
    IReadOnlyList<(String FilesystemRootFullPath, String FilubeFileRelativePath, String FilubeFileType)> RelativePathPartsArray { get; }
    IReadOnlyList<IFileStreamProvider> StreamProvidersArray { get; }
}
