/*
 * Lists drives as IDriveInfo so that callers do not use System.IO.DriveInfo directly.
 */
using System.Collections.Generic;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface IDriveInfoServiceContract
    {
        IEnumerable<IDriveInfo> GetDrives();
    }
}
