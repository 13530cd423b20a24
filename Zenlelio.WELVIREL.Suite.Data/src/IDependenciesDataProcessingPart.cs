/*
 * Processing part that exposes dependencies data alongside a list of relative paths and a list of
 * folder, folder version and folder sub-version triples.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.Data;

internal interface IDependenciesDataProcessingPart : IDataProcessingPart
{
    IReadOnlyList<String> RelativePathArray { get; }
    IReadOnlyList<(String Folder, String FolderVersion, String FolderSubVersion)> RelativePathPartsArray { get; }
    IReadOnlyList<DependenciesData> DataArray { get; }
}
