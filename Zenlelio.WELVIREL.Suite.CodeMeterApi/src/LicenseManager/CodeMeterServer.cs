/*
 * Describes one CodeMeter server by host name and, when known, its runtime version, and checks
 * that version against a fixed minimum.
 */
namespace Zenlelio.WELVIREL.Suite.CodeMeterApi.LicenseManager;

using Zenlelio.WELVIREL.Suite.Contracts.Services;

internal class CodeMeterServer : ICodeMeterServer
{
    public const string LOCALHOST = "localhost";
    private const string _REQUIRED_RUNTIME_VERSION = "6.10.2000.202";

    public CodeMeterServer(string ipAddress = LOCALHOST)
    {
        IpAddress = ipAddress;
    }

    public CodeMeterServer(string ipAddress, Version version) : this (ipAddress)
    {
        Version = version;
    }
    
    /// <summary>
    /// False when no version was given. Otherwise, System.Version treats missing parts as lower, so
    /// 6.10 fails while 6.10.2000.202 passes.
    /// </summary>
    public bool HasRequiredVersion()
    {
        if (Version == null)
        {
            return false;
        }

        var requiredVersion = new Version(_REQUIRED_RUNTIME_VERSION);
        if (Version.CompareTo(requiredVersion) < 0)
        {
            return false;
        }

        return true;
    }
    
    public Version Version { get; }

    public string IpAddress { get; }
    /// <summary>
    /// Only the exact lowercase string counts as local; any other name, including an address of
    /// this machine, is remote.
    /// </summary>
    public bool IsRemote => IpAddress != LOCALHOST;
}
