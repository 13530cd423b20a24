/*
 * Builds relative path strings for the software index, archives, primary software parameter files,
 * icons, version indexes, dependencies, installation files, release notes and legacy info. The
 * software-level methods take a software name, then a major version and, where needed, a version.
 * Names of icons and release notes come first, and the legacy info path takes only a major
 * version.
 */
using System;
using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.Data;

internal interface IRelativePathProvider
{
    String GetSoftwareIndexFilePath();
    String GetArchivePath(String archiveFileName);
    String GetPrimarySoftwareParameterFilePath(String softwareParameterFileName);
    String GetIconFilePath(String iconName, String softwareName, String majorVersion);
    String GetVersionIndexFilePath(String softwareName, String majorVersion);
    String GetDependenciesFilePath(String softwareName, String majorVersion, String version);
    String GetInstallationFilesPath(String softwareName, String majorVersion, String version);
    String GetReleaseNotesFilePath(String releaseNotesName, String softwareName, String majorVersion, String version);
    String GetLegacyInfoFilePath(String majorVersion);
}
