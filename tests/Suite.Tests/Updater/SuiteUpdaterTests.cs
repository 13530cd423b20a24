/*
 * Tests the updater's command line and its update run. CommandLineArgumentsTests parses the
 * argument list the suite's setup stage builds. It checks each option, the log level passed on to
 * the options factory, and the error for a missing required option. SuiteUpdaterTests reuses its
 * Parse and UpdateCommandLine to build a SuiteUpdater over substitutes for the process,
 * installation-job and remote-call services. From the calls those substitutes receive, it checks
 * when the running suite is asked to close, when the installation job is created and run, and when
 * the suite is started again.
 */
using System.Diagnostics;
using System.Text;
using CommandLine;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using NSubstitute;
using Xunit;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Models.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.Updater;
using Zenlelio.WELVIREL.Suite.Updater.Services;
using Zenlelio.WELVIREL.UI;

namespace Suite.Tests.Updater;

/// <summary>
/// Every test here uses the same UpdateCommandLine list, so a change to that list shows up in all
/// of them.
/// </summary>
public class CommandLineArgumentsTests
{
    /// <summary>
    /// Parses as the updater's App does (enum values in any case).
    /// </summary>
    internal static ParserResult<CommandLineArguments> Parse(IEnumerable<string> args)
    {
        // The parser is disposable and lives only for this call. CaseInsensitiveEnumValues lets an
        // enum value bind whatever its letter case.
        using var parser = new Parser(settings => settings.CaseInsensitiveEnumValues = true);
        return parser.ParseArguments<CommandLineArguments>(args);
    }

    /// <summary>
    /// The arguments the suite's setup stage (SuiteData SuiteSetupStage) starts the updater with.
    /// </summary>
    internal static string[] UpdateCommandLine(string setupData) =>
    [
        "--culture=de", "--processId=4711", "--basePathToSetup=\"C:\\Setup\"",
        "--installationFilesContent=" + Convert.ToBase64String(Encoding.UTF8.GetBytes(setupData)),
        "--installerLogFile=\"C:\\Logs\\setup.log\"", "--useElevationService=False", "--loglevel=Debug"
    ];

    [Fact]
    public void UpdateCommandLineIsReadBack()
    {
        // Assert.IsType fails the test when parsing returned NotParsed, so Value is only read from
        // a successful parse.
        var args = Assert.IsType<Parsed<CommandLineArguments>>(Parse(UpdateCommandLine("{}"))).Value;

        // The quoted paths keep their quotes in the parsed options. InstallationFileContent is the
        // Base64 text of the "{}" passed in. StopSuite is expected to be true although no argument
        // sets it.
        Assert.Equal(("de", 4711, "\"C:\\Setup\"", "e30=", "\"C:\\Logs\\setup.log\"", (bool?)false, true, LogLevel.Debug),
            (args.Culture, args.ProcessId, args.BasePathToSetup, args.InstallationFileContent, args.InstallerLogFile, args.UseElevationService, args.StopSuite, args.LogLevel));
    }

    [Fact]
    public void TheLogLevelReachesTheServicesOptions()
    {
        var args = Assert.IsType<Parsed<CommandLineArguments>>(Parse(UpdateCommandLine("{}"))).Value;
        var componentModel = Substitute.For<ISimpleComponentModelServiceContract>();

        // The option string as the updater's App hands it to the options factory service.
        new CommandLineOptionsFactoryService(componentModel, NullLoggerFactory.Instance).ExportService([$"--loglevel={args.LogLevel}"]);

        // The exported options must carry Debug, and that value only arrives through the
        // interpolated LogLevel of the parsed arguments.
        componentModel.Received().ExportReplaceableValue(Arg.Is<ICommandLineOptionsServiceContract>(options => options.LogLevel == LogLevel.Debug));
    }

    [Fact]
    public void MissingRequiredArgumentIsRejected()
    {
        // Only --processId is dropped, so every other argument stays valid.
        var result = Parse(UpdateCommandLine("{}").Where(arg => !arg.StartsWith("--processId")));

        // Assert.Single expects exactly one error, so a second failing option would also fail this
        // test.
        var error = Assert.IsType<MissingRequiredOptionError>(Assert.Single(Assert.IsType<NotParsed<CommandLineArguments>>(result).Errors));
        Assert.Equal("processId", error.NameInfo.LongName);
    }
}

/// <summary>
/// The constructor gives each test new substitutes. By default they describe one suite process that
/// exits at once and a restart that starts.
/// </summary>
public class SuiteUpdaterTests
{
    private readonly IProcessServiceContract _Processes = Substitute.For<IProcessServiceContract>();
    private readonly IInstallationJobFactoryServiceContract _JobFactory = Substitute.For<IInstallationJobFactoryServiceContract>();
    private readonly IInstallationJob _Job = Substitute.For<IInstallationJob>();
    private readonly IWindowRemoteProcedureCallServiceContract _RemoteCalls = Substitute.For<IWindowRemoteProcedureCallServiceContract>();
    private readonly ISuiteProcess _RunningSuite = Substitute.For<ISuiteProcess>();
    private readonly ISuiteProcess _RestartedSuite = Substitute.For<ISuiteProcess>();

    public SuiteUpdaterTests()
    {
        // "Suite" is the window title set here and also the name the first test expects in
        // RequestCloseApplication.
        _RunningSuite.MainWindowTitle.Returns("Suite");
        // With HasExited true, the wait for the closed suite ends at once.
        // SuiteThatStaysOpenStopsUpdateBeforeInstalling sets it to false.
        _RunningSuite.HasExited.Returns(true);
        // A single process named ZQS counts as one suite instance; the two-instance test replaces
        // this list.
        _Processes.GetProcessesByName("ZQS").Returns([_RunningSuite]);
        // 4711 is the --processId in UpdateCommandLine, so looking up the process by that id finds
        // the same running suite.
        _Processes.GetProcessById(4711).Returns(_RunningSuite);
        // Only a start info whose FileName equals the settings' executable path returns
        // _RestartedSuite.
        _Processes.Create(Arg.Is<ProcessStartInfo>(info => info.FileName == "C:\\Suite\\ZQS.exe")).Returns(_RestartedSuite);
        _RestartedSuite.StartValidated().Returns(true);
        // ReturnsForAnyArgs ignores the default arguments written here, so every call to the
        // factory returns the same job.
        _JobFactory.CreateInstallationJob(default, default, default, default, default).ReturnsForAnyArgs(_Job);
    }

    private Task<UpdateResult> UpdateAsync(JobState jobState, string setupData)
    {
        // Each test sets this job state, and it decides which outcome ExecuteUpdateAsync reports.
        _Job.JobState.Returns(jobState);
        var settings = Substitute.For<ISuiteUpdaterSettingsServiceContract>();
        settings.SuitePathToExecutable.Returns("C:\\Suite\\ZQS.exe");
        // The options come from the same command line as in CommandLineArgumentsTests, with
        // setupData Base64-encoded as the installation content.
        var options = ((Parsed<CommandLineArguments>)CommandLineArgumentsTests.Parse(CommandLineArgumentsTests.UpdateCommandLine(setupData))).Value;

        // The splash screen wraps a substitute UI, so nothing is shown.
        return new SuiteUpdater(NullLoggerFactory.Instance, new SplashScreen(Substitute.For<IUISplashScreenEx>()), _Processes, _JobFactory, _RemoteCalls, settings, options).ExecuteUpdateAsync();
    }

    [Fact]
    public async Task UpdateClosesSuiteInstallsSignedSetupAndRestartsSuite()
    {
        var result = await UpdateAsync(JobState.Success, "{\"signature\":\"c2ln\"}");

        Assert.Equal(UpdateState.Successful, result.Success);
        _RemoteCalls.Received(1).RequestCloseApplication("Suite");
        // The base path reaches the factory without the quotes it has in the options, and the
        // setup data arrives decoded. The last argument is true here, where the data has a
        // signature, and false in the test that passes "{}".
        _JobFactory.Received(1).CreateInstallationJob("Suite updater", false, "C:\\Setup", "{\"signature\":\"c2ln\"}", true);
        await _Job.Received(1).ExecuteAsync();
        _RestartedSuite.Received(1).StartValidated();
    }

    [Fact]
    public async Task RebootRequiredIsPartialSuccessWithoutRestart()
    {
        var result = await UpdateAsync(JobState.PartialSuccess, "{}");

        // JobState.PartialSuccess maps to PartiallySuccessful with the reboot-required text, and
        // the suite is not started again.
        Assert.Equal((UpdateState.PartiallySuccessful, Texts.Notification_Installation_RebootRequired_Text), (result.Success, result.Message));
        _JobFactory.Received(1).CreateInstallationJob("Suite updater", false, "C:\\Setup", "{}", false);
        _RestartedSuite.DidNotReceive().StartValidated();
    }

    [Fact]
    public async Task SuiteThatStaysOpenStopsUpdateBeforeInstalling()
    {
        _RunningSuite.HasExited.Returns(false);

        var result = await UpdateAsync(JobState.Success, "{}");

        Assert.Equal(UpdateState.Failed, result.Success);
        // With HasExited false, the updater calls WaitForExit once with 180000 and gives up before
        // any installation job is created.
        _RunningSuite.Received(1).WaitForExit(180000);
        _JobFactory.DidNotReceiveWithAnyArgs().CreateInstallationJob(default, default, default, default, default);
    }

    [Fact]
    public async Task SecondSuiteProcessStopsUpdateBeforeClosingAnything()
    {
        // Two processes named ZQS make the instance check fail before any close request is sent.
        _Processes.GetProcessesByName("ZQS").Returns([_RunningSuite, _RestartedSuite]);

        var result = await UpdateAsync(JobState.Success, "{}");

        Assert.Equal((UpdateState.Failed, Texts.SuiteUpdater_ErrorMessage_TooManySuiteInstances), (result.Success, result.Message));
        _RemoteCalls.DidNotReceiveWithAnyArgs().RequestCloseApplication(default);
        _JobFactory.DidNotReceiveWithAnyArgs().CreateInstallationJob(default, default, default, default, default);
    }
}
