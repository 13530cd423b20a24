/*
 * Constant file names for the dependencies, software index, version index and installation files
 * JSON documents, plus a legacy software index in .dat form. Renaming a file on disk means
 * changing its constant here, because code that looks for the file uses these values.
 */
using System;
using System.Runtime.CompilerServices;

namespace Zenlelio.WELVIREL.Suite.Data;

internal static class SoftwareFileNames
{
    internal const String DEPENDENCIES_FILE_NAME = "dependencies.json";
    internal const String SOFTWARE_INDEX_FILE_NAME = "software-index.json";
    internal const String VERSION_INDEX_FILE_NAME = "version-index.json";
    internal const String INSTALLATIONS_FILE_NAME = "installation-files.json";
    internal const String LEGACY_SOFTWARE_INDEX_FILE_NAME = "software-index.dat";
}
