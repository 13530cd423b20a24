/*
 * Exposes a CodeMeter container to callers: server and container discovery, the container's serial
 * and type, and the context-read and update-apply calls for licenses.
 */
using System.Diagnostics.CodeAnalysis;
using Zenlelio.WELVIREL.Suite.CodeMeterApi.Gateway;

namespace Zenlelio.WELVIREL.Suite.CodeMeterApi.Contracts;

public interface ICodeMeterWrapper
{
    #region Properties

    bool IsCodeMeterAvailable { get; }

    #endregion Properties

    #region Fields

    string CmContainerSerial { get; }

    #endregion Fields

    #region Methods

    bool CheckIfContainerExists();

    string[] GetCmServers();

    string[] GetCmContainerList(string server = "");

    JsonCmContainerType GetContainerType();

    bool GetRemoteContext(string serial, out string context);

    /// <summary>
    /// Both update calls report the resulting container serial through newSerial.
    /// </summary>
    bool RegisterCmActLicense(string update, out string newSerial);

    bool SetRemoteUpdate(string update, out string newSerial);

	#endregion Methods

}
