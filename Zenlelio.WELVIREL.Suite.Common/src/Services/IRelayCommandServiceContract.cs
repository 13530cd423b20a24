using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    /// <summary>
    /// The relay command service as the suite exports it (SuiteViews RelayCommandService).
    /// </summary>
    public interface IRelayCommandServiceContract : IRelayCommandService
    {
    }
}
