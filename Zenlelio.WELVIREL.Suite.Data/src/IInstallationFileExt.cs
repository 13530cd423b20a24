/*
 * One installation file, described by its name, hash, local path and remote path.
 */
using System;

namespace Zenlelio.WELVIREL.Suite.Data
{
    internal interface IInstallationFileExt
    {
        String Name { get; }
        String Hash { get; }
        String LocalPath { get; }
        String RemotePath { get; }
    }
}
