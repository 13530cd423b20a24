using CommandLine;
using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

/// <summary>
/// Implementation of <see cref="ICommandLineOptionsServiceContract"/>.
/// Class is used to provide command line arguments of the Suite process during runtime.
/// </summary>
internal class CommandLineOptionsService : ICommandLineOptionsServiceContract
{
    /// <summary> Determines if Suite should start without the window visible and be in tray instead. </summary>
    [Option("tray", Default = false,
      HelpText = "Forces Suite to run minimized in the tray.")]
    public bool StartInTrayMode { get; init; }

    /// <summary>
    /// Backing field keeps the raw parsed switch; the public getter applies the Execute rule on
    /// every read, so the order in which init setters run does not matter.
    /// </summary>
    private readonly bool _Quit;
    /// <summary> Determines if an existing Suite instances is closed. </summary>
    [Option('q', "quit", Default = false,
      HelpText = "Closes the running instance of Suite.")]
    public bool Quit
    {
        // Quit yields false whenever Execute holds a non-empty value, so a direct launch never
        // closes a running instance even if both switches are passed. A null Execute counts as
        // empty here.
        get => _Quit && string.IsNullOrEmpty(Execute);
        init => _Quit = value;
    }

    private readonly bool _CollectSupportData;
    /// <summary> Determines if support relevant data of Suite are collected on the desktop for end-user support. </summary>
    [Option("collectsupportdata", Default = false,
      HelpText = "Flag to collect all support relevant data like logs files or application info and create " +
      "a zip file on the desktop. Setting this flag will close the application after data was collected.")]
    public bool CollectSupportData
    {
        // Support data collection is suppressed while Execute is set; otherwise a direct launch
        // would gather data and close instead of running the requested target.
        get => _CollectSupportData && string.IsNullOrEmpty(Execute);
        init => _CollectSupportData = value;
    }

    /// <summary> Determines if devtools can be opened in the browser windows. </summary>
    [Option("enabledevtools", Default = false,
      HelpText = "Flag to enable dev tools in the WebView browser windows with F12 and via context menu")]
    public bool EnableDevTools { get; init; }

    private readonly bool _ForceOnlineLicensing;
    /// <summary> Determines if Suite always should try to activate the license in online mode. </summary>
    [Option("forceonlinelicensing", Default = false,
      HelpText = "Forces Suite to always start license activation in online mode even if License Enforcement is not available.")]
    public bool ForceOnlineLicensing
    {
        // Online licensing is only forced for a normal start; with a non-empty Execute this reads
        // false regardless of the switch.
        get => _ForceOnlineLicensing && string.IsNullOrEmpty(Execute);
        init => _ForceOnlineLicensing = value;
    }

    private readonly bool _PersistLicensing;
    /// <summary> Determines if suite instance only initializes persistence and closes after that. </summary>
    [Option("persistlicensing", Default = false,
      HelpText = "Flag to initialize license system. Suite will initialize persistence and close immediately afterward.")]
    public bool PersistLicensing
    {
        // Persist-only mode would close the process right after initialization, so it is masked
        // out when Execute requests a direct launch.
        get => _PersistLicensing && string.IsNullOrEmpty(Execute);
        init => _PersistLicensing = value;
    }

    /// <summary> Determines if Suite starts in a direct execute mode. </summary>
    [Option("execute", Default = "",
      HelpText = "Directly executes an application, configuration or tool without the need to start the Suite.")]
    public string Execute { get; init; }

    /// <summary>
    /// Raw switch value; ForceRestart exposes it only when Execute is null or empty.
    /// </summary>
    private readonly bool _ForceRestart;
    /// <summary> Determines if an existing Suite instances is forced to restart.. </summary>
    [Option("forcerestart", Default = false,
      HelpText = "Restarts the running instance of Suite.")]
    public bool ForceRestart
    {
        // A forced restart of the running instance is ignored during a direct launch; the getter
        // combines the stored switch with an empty Execute check.
        get => _ForceRestart && string.IsNullOrEmpty(Execute);
        init => _ForceRestart = value;
    }

    /// <summary> Url string to be processed in the running instance. </summary>
    [Option("url", Default = "",
      HelpText = "ZQS protocol url to process within the suite.")]
    public string Url { get; init; }

    /// <summary> Defines the loglevel of the Suite process. </summary>
    [Option("loglevel", Default = LogLevel.Information,
      HelpText = "Defines the logging level of the Suite. Possible values are \"Trace\", \"Debug\", \"Information\", \"Warning\", \"Error\", \"Critical\", \"None\". " +
      "Default value is \"Information\".")]
    public LogLevel LogLevel { get; init; } = LogLevel.Information;

    /// <summary> Defines a custom server url for the build in Suite API Servers. </summary>
    [Option("server", Default = "",
      HelpText = "Overrides the build in suite server urls. If set the suite will try to connect to this custom API Server. " +
      "Also overrides the --environment parameter if both are used.")]
    public string Server { get; init; } = "";

    /// <summary> Defines environment where Suite server should be in. </summary>
    [Option("environment", Default = null,
        HelpText = "Defines the environment that Suite uses. Possible values are \"Development\", \"Staging\", \"Production\".")]
    public ApplicationEnvironment? Environment { get; init; } = ApplicationEnvironment.Production;
}
