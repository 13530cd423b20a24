/*
 * One maintenance check result: its name, its status, a fix option, a fix string and a message.
 */
using Zenlelio.WELVIREL.Suite.Common;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface IMaintenanceStatusResult
    {
        string ResultName
        {
            get;
        }

        MaintenanceStatus Status
        {
            get;
        }

        MaintenanceFixOption FixOption
        {
            get;
        }

        string Fix
        {
            get;
        }

        string Message
        {
            get;
        }
    }
}
