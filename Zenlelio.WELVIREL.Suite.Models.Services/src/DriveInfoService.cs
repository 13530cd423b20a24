/*
 * Exposes the machine's drives through the exported IDriveInfo contract, so callers never touch
 * the static DriveInfo API. Each drive is wrapped in a private adapter that forwards every
 * property unchanged.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

[Export(typeof(IDriveInfoServiceContract))]
[ExcludeFromCodeCoverage(Justification = "This is just a simple wrapper around the static DriveInfo class for mocking access to drive information.")]
internal class DriveInfoService : IDriveInfoServiceContract
{
    #region Methods

    /// <inheritdoc/>
    public IEnumerable<IDriveInfo> GetDrives() =>
        DriveInfo.GetDrives()
            .Select(drive => new SuiteDriveInfo(drive));

    #endregion

    #region Nested types

    /// <summary>
    /// Each property is read from the wrapped DriveInfo when it is accessed, so values are current
    /// rather than captured when the wrapper is created.
    /// </summary>
    [ExcludeFromCodeCoverage(Justification = "This is just a simple wrapper around the DriveInfo class for mocking.")]
    private class SuiteDriveInfo : IDriveInfo
    {
        #region Fields

        private readonly DriveInfo _DriveInfo;

        #endregion

        #region Constructors

        public SuiteDriveInfo(DriveInfo driveInfo)
        {
            _DriveInfo = driveInfo;
        }

        #endregion

        #region Properties

        public string Name => _DriveInfo.Name;

        /// <summary>
        /// These size properties query the drive and throw as DriveInfo does when it is not ready,
        /// so check IsReady first.
        /// </summary>
        public long TotalFreeSpace => _DriveInfo.TotalFreeSpace;

        public long AvailableFreeSpace => _DriveInfo.AvailableFreeSpace;

        public long TotalSize => _DriveInfo.TotalSize;

        public bool IsReady => _DriveInfo.IsReady;

        public System.IO.DriveType DriveType => _DriveInfo.DriveType;

        public DirectoryInfo RootDirectory => _DriveInfo.RootDirectory;

        #endregion
    }

    #endregion
}
