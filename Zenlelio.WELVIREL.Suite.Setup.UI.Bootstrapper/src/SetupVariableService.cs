/*
 * Reads and writes the WiX bundle variables that carry the setup options, always through the
 * engine passed in at construction. SetOverridableVariables copies name/value pairs from the
 * bootstrapper command line into the engine, but only for names in the bundle's overridable list,
 * and it expands one level of a nested OPTIONS value. LoadVariablesFromRegistry then fills
 * variables that are still unset from the machine registry. It reads legacy keys first until a
 * settings version marks them as migrated. Registry loading skips variables that already hold a
 * value, so running it after the command-line pass keeps the command-line values. The typed
 * properties turn the engine's string variables into bool and UpdateSourceType values.
 */
using System;
using Microsoft.Win32;
using WixToolset.BootstrapperApplicationApi;

namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper
{
    /// <summary>
    /// Holds no state of its own apart from the engine, so each property read goes back to the
    /// engine's current variable value.
    /// </summary>
    public class SetupVariableService : ISetupVariableServiceContract
    {
        /// <summary>
        /// Enum names cached as strings. They are the values written to UPDATE_SERVER, and registry
        /// and variable text is compared against them case-insensitively.
        /// </summary>
        private static readonly string _UpdateSourceTypeInternet = UpdateSourceType.Internet.ToString();
        private static readonly string _UpdateSourceTypeNone = UpdateSourceType.None.ToString();
        private static readonly string _UpdateSourceTypeUserDefinedPath = UpdateSourceType.UserDefinedPath.ToString();

        /// <summary>
        /// Prefixed to the value name when reading the legacy registry key, so
        /// "CreateDesktopShortcut" is looked up as this prefix followed by that name.
        /// </summary>
        private const string _LEGACY_VALUE_KEY_PREFIX = "DALNETROSuite.";
        /// <summary>
        /// SettingsVersion value that marks legacy settings as already migrated. Any other value,
        /// or none, makes every setting lookup try the legacy key first.
        /// </summary>
        private const string _SETTINGS_VERSION_WITH_DALNETRO_SETTINGS_MIGRATION = "1";
        /// <summary>
        /// Value that LoadVariableFromRegistry treats as not set and replaces from the registry or
        /// a default. Any other value, including an empty one, is left as it is.
        /// </summary>
        private const string _UNSET_VARIABLE_VALUE = "2";
        /// <summary>
        /// Written for true and read back as true, with "0" as its false counterpart. It is also
        /// the fallback for the three flags loaded without an explicit default.
        /// </summary>
        private const string _DEFAULT_VARIABLE_VALUE = "1";
        /// <summary>
        /// Bundle variable names, shared by the registry loaders and the typed properties below.
        /// </summary>
        private const string _CREATE_DESKTOP_SHORTCUT_VARIABLE = "CREATE_DESKTOP_SHORTCUT";
        private const string _INSTALL_CODE_METER_VARIABLE = "INSTALL_CODEMETER";
        private const string _INSTALL_UPDATE_SERVICE_VARIABLE = "INSTALL_UPDATE_SERVICE";
        private const string _USE_OLD_FILEVERIFICATION_VARIABLE = "USE_OLD_FILEVERIFICATION";
        private const string _UPDATE_SERVER_VARIABLE = "UPDATE_SERVER";

        /// <summary>
        /// Every variable read, write and log message goes through this engine. Log tolerates it
        /// being null; the other members dereference it directly.
        /// </summary>
        private readonly IEngine _Engine;

        /// <summary>
        /// Creates a new instance of <see cref="SetupVariableService"/>
        /// </summary>
        public SetupVariableService(IEngine engine)
        {
            _Engine = engine;
        }

        /// <summary>
        /// Set bootstapper variables from console
        /// </summary>
        /// <param name="overridableVariables">Installer variables</param>
        public void SetOverridableVariables(IBootstrapperCommand bootstrapperCommand, IOverridableVariables overridableVariables)
        {
            // Parsing starts from the command's own command line. The private overload calls
            // itself with an OPTIONS value as the new command line.
            SetOverridableVariables(bootstrapperCommand, bootstrapperCommand.CommandLine, overridableVariables);
        }

        /// <summary>
        /// Load setup setting values from the registry if there are no console values.
        /// </summary>
        public void LoadVariablesFromRegistry()
        {
            // Read once, so every value loaded below uses the same source order.
            bool legacySettingsMigrated = GetIfLegacySettingsAreMigrated();
            Log($"LegacySettingsMigrated: '{legacySettingsMigrated}'");

            // Each flag is read from the registry under the name given here. Only
            // UseLegacyFileVerification falls back to "0" rather than "1" when neither registry
            // key has the value.
            LoadVariableFromRegistry(_CREATE_DESKTOP_SHORTCUT_VARIABLE, "CreateDesktopShortcut", legacySettingsMigrated);
            LoadVariableFromRegistry(_INSTALL_CODE_METER_VARIABLE, "InstallCodeMeter", legacySettingsMigrated);
            LoadVariableFromRegistry(_INSTALL_UPDATE_SERVICE_VARIABLE, "InstallUpdateService", legacySettingsMigrated);
            LoadVariableFromRegistry(_USE_OLD_FILEVERIFICATION_VARIABLE, "UseLegacyFileVerification", legacySettingsMigrated, "0");
            // The update source has its own loader because its variable holds either a mode name
            // or a path.
            LoadUpdateSourceFromRegistry(_UPDATE_SERVER_VARIABLE, legacySettingsMigrated);
        }

        #region Helper Methods

        /// <summary>
        /// The false argument marks the value as unformatted, so the engine stores the literal
        /// text.
        /// </summary>
        private void SetBooleanVariable(string variableName, bool variableValue)
        {
            _Engine.SetVariableString(variableName, variableValue
                ? _DEFAULT_VARIABLE_VALUE
                : "0", false);
        }

        private void SetVariable(string variableName, string variableValue)
        {
            _Engine.SetVariableString(variableName, variableValue, false);
        }

        /// <summary>
        /// Maps "1" to true and "0" to false. Anything else, such as the unset marker "2", an empty
        /// string or any other text, yields defaultValue; for example, "2" makes
        /// CreateDesktopShortcut read as true.
        /// </summary>
        private bool GetBooleanVariableOrDefault(string variableName, bool defaultValue)
        {
            var variableValue = _Engine.GetVariableString(variableName);

            return variableValue switch
            {
                _DEFAULT_VARIABLE_VALUE => true,
                "0" => false,
                _ => defaultValue,
            };
        }

        /// <summary>
        /// Empty or whitespace-only values count as missing and return defaultValue.
        /// </summary>
        private string GetStringVariableOrDefault(string variableName, string defaultValue)
        {
            var value = _Engine.GetVariableString(variableName);

            if (string.IsNullOrWhiteSpace(value))
                return defaultValue;

            return value;
        }

        /// <summary>
        /// inOptions is false on the first call and true inside an OPTIONS value, which limits
        /// expansion to a single level.
        /// </summary>
        private void SetOverridableVariables(IBootstrapperCommand bootstrapperCommand, string commandLine, IOverridableVariables overridableVariables, bool inOptions = false)
        {
            // Wraps the incoming command around the given command line so ParseCommandLine works
            // on that text. Every other setting is copied, except the scope, which is fixed to
            // per-machine.
            IBootstrapperCommand setupBootstrapperCommand = CreateBootstrapperCommand(bootstrapperCommand, commandLine);
            var parsedCommandLine = setupBootstrapperCommand.ParseCommandLine();

            foreach (var command in parsedCommandLine.Variables)
            {
                Log("Processing command line value " + command.Key + " - " + command.Value);

                var key = command.Key;
                // The key match is ordinal, so only upper-case OPTIONS is expanded. A differently
                // cased key goes through the overridable lookup below and is rejected unless it is
                // listed there.
                if (string.Equals(key, "OPTIONS", StringComparison.Ordinal) && !inOptions)
                {
                    SetOverridableVariables(bootstrapperCommand, command.Value, overridableVariables, true);
                    continue;
                }

                if (string.Equals(key, "OPTIONS", StringComparison.Ordinal) && inOptions)
                {
                    _Engine.Log(LogLevel.Error, $"Ignoring attempt to use OPTIONS in OPTIONS : '{command.Value}'.");
                    continue;
                }

                // Only names found in the bundle's overridable list are written. The engine
                // variable name comes from the matched entry, not from the raw command-line key.
                if (overridableVariables.Variables.TryGetValue(key, out var variableInfo))
                {
                    Log("Overriding variable " + command.Key + " with value " + command.Value);
                    _Engine.SetVariableString(variableInfo.Name, command.Value, false);
                }
                else
                {
                    _Engine.Log(LogLevel.Error, $"Ignoring attempt to set non-overridable variable: '{key}'.");
                }
            }
        }

        /// <summary>
        /// Returns true only when the newer settings key holds a SettingsVersion equal to the
        /// migration marker. A missing key or value gives false.
        /// </summary>
        private bool GetIfLegacySettingsAreMigrated()
        {
            var zenlelioSubKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Zenlelio\QualitySuite\Settings");

            var settingsVersion = zenlelioSubKey?.GetValue("SettingsVersion")?.ToString();

            Log("SettingsVersion: '" + settingsVersion + "'");

            return (settingsVersion != null && settingsVersion == _SETTINGS_VERSION_WITH_DALNETRO_SETTINGS_MIGRATION);
        }

        /// <summary>
        /// Changes the variable only while it still holds the unset marker, so a value from the
        /// command line is kept. A registry value wins over defaultValue; for example,
        /// INSTALL_UPDATE_SERVICE at "2" with no value in either key becomes "1".
        /// </summary>
        private void LoadVariableFromRegistry(string variableName, string registryKey, bool legacySettingsMigrated, string defaultValue = _DEFAULT_VARIABLE_VALUE)
        {
            var variableValue = _Engine.GetVariableString(variableName);

            Log($"Variable '{variableName}' has initial value '{variableValue}'");

            if (_UNSET_VARIABLE_VALUE == variableValue)
            {
                var registryValue = GetSettingValueFromRegistry(registryKey, legacySettingsMigrated);

                if (registryValue != null)
                {
                    Log($"Variable '{variableName}' will be set to '{registryValue}' loaded from registry");
                    _Engine.SetVariableString(variableName, registryValue, false);
                }

                else
                {
                    Log($"Variable '{variableName}' will be set to default value '{defaultValue}'");
                    _Engine.SetVariableString(variableName, defaultValue, false);
                }
            }
        }

        /// <summary>
        /// Runs only when UPDATE_SERVER is empty or whitespace, unlike the flag loader, which
        /// checks for the unset marker.
        /// </summary>
        private void LoadUpdateSourceFromRegistry(string variableName, bool legacySettingsMigrated)
        {
            var variableValue = _Engine.GetVariableString(variableName);
            Log($"Variable '{variableName}' has initial value '{variableValue}'");
            if (String.IsNullOrWhiteSpace(variableValue))
            {
                var updateSourceMode = GetSettingValueFromRegistry("UpdateSourceMode", legacySettingsMigrated);

                // In UserDefinedPath mode the variable receives the stored path itself rather than
                // the mode name. The UpdateSourceType getter later reads any text other than
                // Internet or None as a path.
                if (string.Equals(updateSourceMode, _UpdateSourceTypeUserDefinedPath, StringComparison.InvariantCultureIgnoreCase))
                {
                    var updateSourcePath = GetSettingValueFromRegistry("UpdateSourceUserDefinedPath", legacySettingsMigrated);
                    Log($"Variable '{variableName}' will be set to update source path '{updateSourcePath}' loaded from registry");
                    _Engine.SetVariableString(variableName, updateSourcePath, false);
                }
                else if (string.Equals(updateSourceMode, _UpdateSourceTypeInternet, StringComparison.InvariantCultureIgnoreCase)
                    || string.Equals(updateSourceMode, _UpdateSourceTypeNone, StringComparison.InvariantCultureIgnoreCase))
                {
                    Log($"Variable '{variableName}' will be set to update source mode '{updateSourceMode}' loaded from registry");
                    _Engine.SetVariableString(variableName, updateSourceMode, false);
                }
                else
                {
                    Log($"Variable '{variableName}' will be set to default value '{_UpdateSourceTypeInternet}'");
                    _Engine.SetVariableString(variableName, _UpdateSourceTypeInternet, false);
                }
            }
        }

        /// <summary>
        /// First try to load from legacy DALNETROSuite keys, if this does not yet exist or have data try to read from new Zenlelio keys.
        /// </summary>
        private string? GetSettingValueFromRegistry(string valueKey, bool legacySettingsMigrated)
        {
            string? registryValue = null;

            if (!legacySettingsMigrated)
            {
                var dalnetroSubKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\DALNETRO\DALNETROSuite");
                // "as string" turns any non-string registry value, such as a DWORD, into null.
                // That null then falls through to the newer key.
                registryValue = dalnetroSubKey?.GetValue(_LEGACY_VALUE_KEY_PREFIX + valueKey) as string;
            }

            if (registryValue is null)
            {
                var zenlelioSubKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Zenlelio\QualitySuite\Settings");
                // A null result here means neither key holds a string under this name, and callers
                // fall back to their defaults.
                registryValue = zenlelioSubKey?.GetValue(valueKey) as string;
            }

            return registryValue;
        }

        /// <summary>
        /// The null-conditional call skips logging instead of throwing when no engine was supplied.
        /// </summary>
        private void Log(string message)
        {
            _Engine?.Log(LogLevel.Standard, "[SetupVariableService]: " + message);
        }

        private IBootstrapperCommand CreateBootstrapperCommand(IBootstrapperCommand bootstrapperCommand, string commandLine)
        {
            return new BootstrapperCommand(
                bootstrapperCommand.Action,
                bootstrapperCommand.Display,
                BundleScope.PerMachine,
                commandLine,
                bootstrapperCommand.CmdShow,
                bootstrapperCommand.Resume,
                bootstrapperCommand.SplashScreen,
                bootstrapperCommand.Relation,
                bootstrapperCommand.Passthrough,
                bootstrapperCommand.LayoutDirectory,
                bootstrapperCommand.BootstrapperWorkingFolder,
                bootstrapperCommand.BootstrapperApplicationDataPath);
        }

        #endregion
        #region Setup Variables

        /// <summary>
        /// Variable for installing desktop shortcut
        /// </summary>
        public bool CreateDesktopShortcut
        {
            // Reads true for "1", false for "0", and true for anything else, including the unset
            // marker.
            get { return GetBooleanVariableOrDefault(_CREATE_DESKTOP_SHORTCUT_VARIABLE, true); }
            set { SetBooleanVariable(_CREATE_DESKTOP_SHORTCUT_VARIABLE, value); }
        }

        /// <summary>
        /// Variable for installing code meter driver
        /// </summary>
        public bool InstallCodemeter
        {
            get { return GetBooleanVariableOrDefault(_INSTALL_CODE_METER_VARIABLE, true); }
            set { SetBooleanVariable(_INSTALL_CODE_METER_VARIABLE, value); }
        }

        /// <summary>
        /// Variable for installing update service
        /// </summary>
        public bool InstallUpdateService
        {
            get { return GetBooleanVariableOrDefault(_INSTALL_UPDATE_SERVICE_VARIABLE, true); }
            set { SetBooleanVariable(_INSTALL_UPDATE_SERVICE_VARIABLE, value); }
        }

        /// <summary>
        /// Variable for calculating file verification hash using full file
        /// </summary>
        public bool UseLegacyFileVerification
        {
            // Unlike the other flags, an unrecognised value reads as false here.
            get { return GetBooleanVariableOrDefault(_USE_OLD_FILEVERIFICATION_VARIABLE, false); }
            set { SetBooleanVariable(_USE_OLD_FILEVERIFICATION_VARIABLE, value); }
        }

        /// <summary>
        /// Variable for update source type
        /// </summary>
        public UpdateSourceType UpdateSourceType
        {
            get
            {
                // An empty variable reads as Internet. Any text other than Internet or None,
                // including a path written by UpdateSourcePath or the registry loader, is reported
                // as UserDefinedPath.
                var updateSourceType = GetStringVariableOrDefault(_UPDATE_SERVER_VARIABLE, _UpdateSourceTypeInternet);

                return updateSourceType switch
                {
                    _ when updateSourceType.Equals(_UpdateSourceTypeInternet, StringComparison.InvariantCultureIgnoreCase) => UpdateSourceType.Internet,
                    _ when updateSourceType.Equals(_UpdateSourceTypeNone, StringComparison.InvariantCultureIgnoreCase) => UpdateSourceType.None,
                    _ => UpdateSourceType.UserDefinedPath
                };
            }
            set
            {
                switch (value)
                {
                    case UpdateSourceType.Internet:
                        SetVariable(_UPDATE_SERVER_VARIABLE, _UpdateSourceTypeInternet);
                        break;
                    case UpdateSourceType.None:
                        SetVariable(_UPDATE_SERVER_VARIABLE, _UpdateSourceTypeNone);
                        break;
                    // Writes the mode name. A later assignment to UpdateSourcePath replaces it
                    // with the path, because both properties share one variable.
                    case UpdateSourceType.UserDefinedPath:
                        SetVariable(_UPDATE_SERVER_VARIABLE, _UpdateSourceTypeUserDefinedPath);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(value), value, null);
                }
            }
        }

        /// <summary>
        /// Variable for update source path.
        /// </summary>
        public string UpdateSourcePath
        {
            get
            {
                // A path is returned only when the type getter classifies the stored text as
                // UserDefinedPath. For example, a stored "none" returns an empty string, while a
                // stored folder path returns that path.
                if (UpdateSourceType != UpdateSourceType.UserDefinedPath)
                    return string.Empty;

                return GetStringVariableOrDefault(_UPDATE_SERVER_VARIABLE, string.Empty);
            }
            set
            {
                // Stores the text unchanged. The UpdateSourceType getter then reads it as a path
                // unless it equals Internet or None.
                SetVariable(_UPDATE_SERVER_VARIABLE, value);
            }
        }
        #endregion
    }
}
