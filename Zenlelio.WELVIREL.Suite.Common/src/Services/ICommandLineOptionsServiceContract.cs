/*
 * Exposes parsed command-line options as properties. Only PersistLicensing has an init accessor,
 * so it is the only one an object initializer can set. Environment is nullable, so an option that
 * was not given can be told apart.
 */
using Microsoft.Extensions.Logging;

namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    public interface ICommandLineOptionsServiceContract
    {
        bool StartInTrayMode { get; }

        bool Quit { get; }

        LogLevel LogLevel { get; }

        ApplicationEnvironment? Environment { get; }

        bool CollectSupportData { get; }
        string Server { get; }
        bool EnableDevTools { get; }
        bool ForceOnlineLicensing { get; }
        bool PersistLicensing { get; init; }
        string Execute { get; }
        bool ForceRestart { get; }
        string Url { get; }
    }
}
