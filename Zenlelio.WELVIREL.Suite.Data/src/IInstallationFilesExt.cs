/*
 * A set of installation files together with the installer and its install and uninstall command
 * line options. It also holds an admin flag, a download location, and a flag for deleting the
 * files after installation.
 */
using System;
using System.Collections.Generic;

namespace Zenlelio.WELVIREL.Suite.Data
{
    internal interface IInstallationFilesExt
    {
        IReadOnlyList<IInstallationFileExt> Files { get; }
        String Installer { get; }
        String InstallerCommandLineOptions { get; }
        String UninstallerCommandLineOptions { get; }
        Boolean InstallAsAdmin { get; }
        String DownloadLocation { get; }
        Boolean DeleteFilesAfterInstallation { get; }
    }
}
