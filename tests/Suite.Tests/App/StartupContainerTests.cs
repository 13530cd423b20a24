using System.ComponentModel.Composition.Hosting;
using System.IO;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Models.Services;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Suite.Tests.App;

/// <summary>
/// The container as the main program's Startup builds it, over the module assemblies whose types
/// all load without WPF: Startup's modules but SuiteModels, SuiteResources, SuiteViewModels and
/// SuiteViews. The SuiteModels services that Startup fetches first come in through Startup's test
/// hook (IStartupServicesBuilder), as parts of their own.
/// </summary>
[Collection(nameof(SimpleComponentModelHelper))]
public class StartupContainerTests : IDisposable
{
    public StartupContainerTests()
    {
        // The logger factory, which Startup gets from the logger factory service (that one writes
        // log files), is a shared value.
        SimpleComponentModelHelper.CompositionContainerInitialiser = new SimpleComponentModelContainerFactory()
            .AddModule(SuiteModuleName.SuiteBase)
            .AddModule(SuiteModuleName.SuiteCodeMeterApi)
            .AddModule(SuiteModuleName.SuiteCommon)
            .AddModule(SuiteModuleName.SuiteContracts)
            .AddModule(SuiteModuleName.SuiteData)
            .AddModule(SuiteModuleName.SuiteFileVerification)
            .AddModule(SuiteModuleName.SuiteThalesApi)
            .AddModule(SuiteModuleName.SuiteUiContracts)
            .AddModule(SuiteModuleName.SuiteSystemNotifications)
            .AddOrReplaceWithExportedPart<ILoggerFactoryServiceContract, LoggerFactoryService>()
            .AddOrReplaceWithExportedPart<ITelemetryLoggerFactoryServiceContract, TelemetryLoggerFactoryService>()
            .AddOrReplaceWithExportedPart<ICommandLineOptionsFactoryServiceContract, CommandLineOptionsFactoryService>()
            .AddOrReplaceWithSharedValue<ILoggerFactory>(NullLoggerFactory.Instance)
            .Create(CompositionOptions.DisableSilentRejection | CompositionOptions.IsThreadSafe);
    }

    public void Dispose() => SimpleComponentModelHelper.Instance.Dispose();

    private static ISimpleComponentModelServiceContract Services =>
        SimpleComponentModelHelper.Instance.ExportProvider.GetExportedValue<ISimpleComponentModelServiceContract>();

    [Fact]
    public void ContainerHandsOutTheServicesStartupFetchesBeforeTheApplication()
    {
        Assert.NotNull(SimpleComponentModelHelper.Instance.ExportProvider.GetExportedValueOrDefault<ILoggerFactoryServiceContract>());
        // Startup exports the telemetry logger factory that the services import.
        var telemetryLoggerFactory = Services.GetExportedValue<ITelemetryLoggerFactoryServiceContract>().ExportLoggerFactory(LogLevel.Information);
        Assert.Same(telemetryLoggerFactory, Services.GetExportedValue<ITelemetryLoggerFactory>());
        Assert.Equal(-1, Services.GetExportedValue<ICommandLineOptionsFactoryServiceContract>().ExportService(["--tray"]));
        Assert.True(Services.GetExportedValue<ICommandLineOptionsServiceContract>().StartInTrayMode);
    }

    [Theory]
    [InlineData("--help", 0)]
    [InlineData("--nosuchoption", 1)]
    public void CommandLineWithoutUiStartGivesItsExitCode(string argument, int exitCode)
    {
        Assert.Equal(exitCode, Services.GetExportedValue<ICommandLineOptionsFactoryServiceContract>().ExportService([argument]));
        Assert.False(Services.GetExportedValue<ICommandLineOptionsServiceContract>().StartInTrayMode);
    }

    [Fact]
    public void MissingModuleAssemblyIsReported()
    {
        var error = Assert.Throws<FileNotFoundException>(() => new SimpleComponentModelContainerFactory().AddModule((SuiteModuleName)99));
        Assert.Equal(Path.Combine(AppContext.BaseDirectory, "99.dll"), error.FileName);
    }
}
