/*
 * Contract with two async serialization calls, one for installed software and one for available
 * software.
 */
using System.Threading.Tasks;

namespace Zenlelio.WELVIREL.Suite.Data.Services
{
    internal interface ISoftwareSerializationServiceContract
    {
        Task SerializeInstalledSoftwareAsync();
        Task SerializeAvailableSoftwareAsync();
    }
}
