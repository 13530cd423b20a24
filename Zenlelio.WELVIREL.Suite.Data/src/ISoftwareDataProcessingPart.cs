/*
 * Processing part that exposes software data alongside a list of relative paths and a list of
 * folder, folder version and sub-version triples.
 */
using System;
using System.Collections.Generic;
using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.Data;

internal interface ISoftwareDataProcessingPart : IDataProcessingPart
{
    IReadOnlyList<String> RelativePathArray { get; }
    IReadOnlyList<(String Folder, String FolderVersion, String FolderSubVersion)> RelativePathPartsArray { get; }
    IReadOnlyList<SoftwareData> DataArray { get; }
}
