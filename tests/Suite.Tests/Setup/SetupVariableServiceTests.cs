/*
 * Tests of the setup's variable service and of the install step's error handling. Both run over a
 * small in-memory engine that stands in for the bootstrapper engine. The service is built over
 * that engine, and the tests either change the engine's dictionary and read the service's
 * properties, or set properties and read the dictionary. The command-line test also passes an
 * IOverridableVariables that lists the names the command line may set. The last test finds the
 * install step view model by name, creates it through reflection, enters it, and then raises an
 * Error event on a substituted bootstrapper.
 */
extern alias setup;
using System.Reflection;
using NSubstitute;
using NSubstitute.Extensions;
using setup::Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper;
using WixToolset.BootstrapperApplicationApi;
using Xunit;
using Zenlelio.WELVIREL.UI;
using ErrorEventArgs = WixToolset.BootstrapperApplicationApi.ErrorEventArgs;

namespace Suite.Tests.Setup;

// The setup's variables live in the engine: a small in-memory engine holds them, with the bundle's
// defaults ("2" for a flag the command line did not set, an empty update source).
public class SetupVariableServiceTests
{
    private sealed class Engine : IEngine
    {
        /// <summary>
        /// Public so that tests can read and change values directly. Every getter indexes this
        /// dictionary, so asking for a name that was not seeded throws KeyNotFoundException.
        /// </summary>
        public readonly Dictionary<string, string> Variables = new()
        {
            ["CREATE_DESKTOP_SHORTCUT"] = "2", ["INSTALL_CODEMETER"] = "2", ["USE_OLD_FILEVERIFICATION"] = "2", ["UPDATE_SERVER"] = "",
        };
        public bool ContainsVariable(string name) => Variables.ContainsKey(name);
        public string GetVariableString(string name) => Variables[name];
        /// <summary>
        /// Parses the stored text, so the seeded "2" reads as 2.
        /// </summary>
        public long GetVariableNumeric(string name) => long.Parse(Variables[name]);
        public string GetVariableVersion(string name) => Variables[name];
        /// <summary>
        /// The formatted flag is ignored and the value is stored exactly as given.
        /// </summary>
        public void SetVariableString(string name, string value, bool formatted) => Variables[name] = value;
        /// <summary>
        /// Compares through System.Version, so both strings must parse as versions.
        /// </summary>
        public int CompareVersions(string version1, string version2) => Version.Parse(version1).CompareTo(Version.Parse(version2));
        /// <summary>
        /// Detect, Plan, Apply, Quit and Log do nothing: these tests never drive the engine through
        /// a run.
        /// </summary>
        public void Detect() { }
        public void Plan(LaunchAction action, BundleScope plannedScope) { }
        public void Apply(IntPtr hwndParent) { }
        public void Quit(int exitCode) { }
        public void Log(LogLevel level, string message) { }
    }

    /// <summary>
    /// Carries only the variable's name, which is all these tests need from an overridable entry.
    /// </summary>
    private sealed record Overridable(string Name) : IOverridableVariableInfo;

    /// <summary>
    /// USE_OLD_FILEVERIFICATION is left out, so the command line may not set it, and the first test
    /// expects it to keep its default.
    /// </summary>
    private sealed class OverridableVariables : IOverridableVariables
    {
        public IDictionary<string, IOverridableVariableInfo> Variables { get; } = new Dictionary<string, IOverridableVariableInfo>
        {
            ["CREATE_DESKTOP_SHORTCUT"] = new Overridable("CREATE_DESKTOP_SHORTCUT"),
            ["INSTALL_CODEMETER"] = new Overridable("INSTALL_CODEMETER"),
        };
    }

    /// <summary>
    /// Builds a silent per-machine install command around the given command line, with every other
    /// argument zero, None or null.
    /// </summary>
    private static IBootstrapperCommand Command(string commandLine) => new BootstrapperCommand(LaunchAction.Install, Display.None,
        BundleScope.PerMachine, commandLine, 0, ResumeType.None, IntPtr.Zero, RelationType.None, false, null, null, null);

    /// <summary>
    /// Traced: USE_OLD_FILEVERIFICATION=1 is not overridable, so it stays "2". The OPTIONS value is
    /// unwrapped once, giving INSTALL_CODEMETER=0 and CREATE_DESKTOP_SHORTCUT=1. The nested
    /// OPTIONS=INSTALL_CODEMETER=1 is not unwrapped again, so InstallCodemeter reads false. The
    /// CREATE_DESKTOP_SHORTCUT=0 that follows OPTIONS then applies.
    /// </summary>
    [Fact]
    public void CommandLineSetsOnlyOverridableVariablesAndOptionsHoldsOneMoreLevel()
    {
        var engine = new Engine();
        var service = new SetupVariableService(engine);

        service.SetOverridableVariables(
            Command("-quiet USE_OLD_FILEVERIFICATION=1 OPTIONS=\"INSTALL_CODEMETER=0 CREATE_DESKTOP_SHORTCUT=1 OPTIONS=INSTALL_CODEMETER=1\" CREATE_DESKTOP_SHORTCUT=0"),
            new OverridableVariables());

        Assert.Equal("2", engine.Variables["USE_OLD_FILEVERIFICATION"]);
        Assert.False(service.InstallCodemeter);
        // The outer value after OPTIONS wins over the one inside it.
        Assert.False(service.CreateDesktopShortcut);
        // OPTIONS is only a wrapper and is never stored as a variable itself.
        Assert.DoesNotContain("OPTIONS", engine.Variables.Keys);
    }

    /// <summary>
    /// The same stored "2" reads as true for CreateDesktopShortcut and as false for
    /// UseLegacyFileVerification, so the default depends on the property. Setting the property then
    /// overrides it.
    /// </summary>
    [Fact]
    public void UnsetFlagsGiveTheirDefaults()
    {
        var service = new SetupVariableService(new Engine());

        Assert.True(service.CreateDesktopShortcut);
        Assert.False(service.UseLegacyFileVerification);

        service.UseLegacyFileVerification = true;
        Assert.True(service.UseLegacyFileVerification);
    }

    /// <summary>
    /// UPDATE_SERVER carries both the mode and the path. Empty means Internet with no path. Any
    /// other text is taken as a user-defined path. "none" means None with an empty path. Setting
    /// the mode to Internet writes the text "Internet".
    /// </summary>
    [Fact]
    public void UpdateSourceModeAndPathShareOneVariable()
    {
        var engine = new Engine();
        var service = new SetupVariableService(engine);

        Assert.Equal(UpdateSourceType.Internet, service.UpdateSourceType);
        Assert.Equal(string.Empty, service.UpdateSourcePath);

        service.UpdateSourcePath = @"\\server\updates";
        Assert.Equal(UpdateSourceType.UserDefinedPath, service.UpdateSourceType);
        Assert.Equal(@"\\server\updates", service.UpdateSourcePath);

        engine.Variables["UPDATE_SERVER"] = "none";
        Assert.Equal(UpdateSourceType.None, service.UpdateSourceType);
        Assert.Equal(string.Empty, service.UpdateSourcePath);

        service.UpdateSourceType = UpdateSourceType.Internet;
        Assert.Equal("Internet", engine.Variables["UPDATE_SERVER"]);
    }

    /// <summary>
    /// The step type is looked up by its full name and created through a constructor of any
    /// visibility, passing the wizard and a dialog service substitute.
    /// </summary>
    [Fact]
    public void AnErrorTheEngineTriesAgainDoesNotEndTheInstallationAsFailed()
    {
        var bootstrapper = Substitute.For<ISuiteSetupBootstrapper>();
        var model = new SuiteSetupModel
        {
            Bootstrapper = bootstrapper,
            Engine = new Engine(),
            BootstrapperCommand = new BootstrapperCommand(LaunchAction.Install, Display.Full, BundleScope.PerMachine, string.Empty, 0,
                ResumeType.None, IntPtr.Zero, RelationType.None, false, null, null, null),
        };
        var wizard = Substitute.For<IWizardUiContractEx>();
        // Every member of the wizard substitute that returns ISuiteSetupModel gives back this
        // model, with its bootstrapper, engine and command.
        wizard.ReturnsForAll<ISuiteSetupModel>(model);
        var step = typeof(SetupVariableService).Assembly.GetType("Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper.InstallActionStepViewModel")!;
        var installStep = Activator.CreateInstance(step, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
            new object[] { wizard, Substitute.For<IDialogService>() }, null)!;
        // The step is entered before the error is raised; the assertions expect it to have
        // answered the event by then.
        step.GetMethod("OnEnter")!.Invoke(installStep, new object?[] { null });

        // A proxy that asks for credentials is answered with TryAgain, and the engine downloads again.
        var error = new ErrorEventArgs(ErrorType.HttpProxyAuthentication, 407, "Proxy authentication required", 0, new List<string>(), Result.None);
        // Raises Error on the substitute with the bootstrapper as sender, so a handler the step
        // attached receives these args and can set their Result.
        bootstrapper.Error += Raise.EventWith(bootstrapper, error);

        // A handler that answers TryAgain must leave the wizard in progress and the exit code at
        // 0.
        Assert.Equal(Result.TryAgain, error.Result);
        Assert.Equal(SetupState.InProgress, wizard.State);
        Assert.Equal(0, model.ExitCode);
    }
}
