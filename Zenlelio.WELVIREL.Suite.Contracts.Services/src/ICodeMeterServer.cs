/*
 * Describes a server by IP address, version and whether it is remote, and checks whether it has a
 * required version.
 */
using System;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface ICodeMeterServer
    {
        bool HasRequiredVersion();

        string IpAddress
        {
            get;
        }

        bool IsRemote
        {
            get;
        }

        Version Version
        {
            get;
        }
    }
}
