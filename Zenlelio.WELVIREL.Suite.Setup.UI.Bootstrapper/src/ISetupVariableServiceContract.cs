/*
 * Declares installer choices (shortcut, update service, update source and path, file
 * verification). It also declares two load methods, one taking the bootstrapper command and
 * overridable variables, one reading the registry.
 */
using WixToolset.BootstrapperApplicationApi;

namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper
{
    public interface ISetupVariableServiceContract
    {
        void SetOverridableVariables(IBootstrapperCommand bootstrapperCommand, IOverridableVariables overridableVariables);

        void LoadVariablesFromRegistry();

        bool CreateDesktopShortcut { get; set; }

        bool InstallCodemeter { get; set; }

        bool InstallUpdateService { get; set; }

        UpdateSourceType UpdateSourceType { get; set; }

        string UpdateSourcePath { get; set; }

        bool UseLegacyFileVerification { get; set; }
    }
}
