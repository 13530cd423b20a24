// Stand-in for WixToolset.BootstrapperApplicationApi.IEngine, the installer engine's side that a
// bootstrapper application calls. The host program implements it. Only the members callers use.
using System;

namespace WixToolset.BootstrapperApplicationApi
{
    public interface IEngine
    {
        bool ContainsVariable(string name);

        string GetVariableString(string name);

        long GetVariableNumeric(string name);

        string GetVariableVersion(string name);

        void SetVariableString(string name, string value, bool formatted);

        /// <summary>
        /// Negative when <paramref name="version1"/> is lower, zero when equal, positive when higher.
        /// </summary>
        int CompareVersions(string version1, string version2);

        void Detect();

        void Plan(LaunchAction action, BundleScope plannedScope);

        void Apply(IntPtr hwndParent);

        void Quit(int exitCode);

        void Log(LogLevel level, string message);
    }
}
