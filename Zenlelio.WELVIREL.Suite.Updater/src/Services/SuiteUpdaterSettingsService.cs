using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.IO;

using Microsoft.Extensions.Logging;
using Microsoft.Win32;

namespace Zenlelio.WELVIREL.Suite.Updater.Services;

/// <summary>
/// This service provides access to the qualiy suite settings.
/// In contrast to the default service the updater service is able to use internal logging.
/// </summary>
[ExcludeFromCodeCoverage]
[Export(typeof(ISuiteUpdaterSettingsServiceContract))]
public class SuiteUpdaterSettingsService : ISuiteUpdaterSettingsServiceContract
{
    private string? _SuitePathToExe;

    private readonly Logger<SuiteUpdaterSettingsService> _Logger;

    /// <summary>
    /// Creates a new instance of the <see cref="SuiteUpdaterSettingsService"/>
    /// </summary>
    [ImportingConstructor]
    public SuiteUpdaterSettingsService([Import] ILoggerFactory loggerFactory)
    {
        _Logger = new(loggerFactory);
    }

    /// <summary>
    /// Gets the value for a registry key from the `LOCAL MACHINE` hive.
    /// </summary>
    /// <param name="keyName">The name of the key value</param>
    /// <param name="defaultValue">The default value which gets returned if the key not exists.</param>
    /// <returns>The value of the key or the default value</returns>
    private object? GetRegistryValueFromLocalMachine(string keyName,
                                                     object? defaultValue)
    {
        // Registry.GetValue needs the full key name including the hive, so the root name is put in
        // front of the subkey.
        string? path = Registry.LocalMachine.Name + "\\SOFTWARE\\Zenlelio\\QualitySuite\\Settings";

        _Logger.LogDebug("Get value of {key} from {path} or default {default}", keyName, path, defaultValue);

        // The default value is returned when the value is missing. Null is returned when the key
        // itself does not exist.
        return Registry.GetValue(path, keyName, defaultValue);
    }

    /// <inheritdoc />
    public string? SuitePathToExecutable
    {
        get
        {
            // The path is read and cached on the first access. The casts assume both values are
            // strings. A missing key gives null, which makes Path.Combine throw. Missing values
            // give empty strings, so the result can be an empty path.
            _SuitePathToExe ??= Path.Combine((string)GetRegistryValueFromLocalMachine("Path", string.Empty)!,
                                             (string)GetRegistryValueFromLocalMachine("Executable", string.Empty)!);

            _Logger.LogDebug("Path of suite exe: {path}", _SuitePathToExe);

            return _SuitePathToExe;
        }
    }
}
