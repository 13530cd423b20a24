/*
 * Collects maintenance check results with an overall OK flag and a settable list of available
 * fixes.
 */
using System.Collections.Generic;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface IMaintenanceSystemStatus
    {
        IEnumerable<IMaintenanceStatusResult> CheckResults
        {
            get;
        }

        bool ResultStatusOk
        {
            get;
        }

        IEnumerable<string> AvailableFixes
        {
            get;
            set;
        }
    }
}
