/*
 * Subset of System.IO.DriveInfo: name, sizes, free space, readiness, drive type and root
 * directory.
 */
using System.IO;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface IDriveInfo
    {
        string Name { get; }
        long TotalFreeSpace { get; }
        long AvailableFreeSpace { get; }
        bool IsReady { get; }
        long TotalSize { get; }
        DriveType DriveType { get; }
        DirectoryInfo RootDirectory { get; }
    }
}
