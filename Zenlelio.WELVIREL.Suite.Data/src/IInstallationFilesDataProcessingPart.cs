/*
 * Processing part that exposes installation files data alongside a list of relative paths and a
 * list of folder, folder version and folder sub-version triples.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Buffers;
using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.Data;

internal interface IInstallationFilesDataProcessingPart : IDataProcessingPart
{
    IReadOnlyList<String> RelativePathArray { get; }
    IReadOnlyList<(String Folder, String FolderVersion, String FolderSubVersion)> RelativePathPartsArray { get; }
    IReadOnlyList<InstallationFilesData> DataArray { get; }
}
