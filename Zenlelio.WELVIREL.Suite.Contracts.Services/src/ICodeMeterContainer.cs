/*
 * Read-only description of a container: its serial and mask, its server, a version string, a
 * CmActId, a name, and whether it is created automatically.
 */
namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface ICodeMeterContainer
    {
        uint Serial
        {
            get;
        }

        ushort Mask
        {
            get;
        }

        ICodeMeterServer Server
        {
            get;
        }

        bool CreateAutomatically
        {
            get;
        }

        string Version
        {
            get;
        }

        string CmActId
        {
            get;
        }

        string ContainerName
        {
            get;
        }
    }
}
