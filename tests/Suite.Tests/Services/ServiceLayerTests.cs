using System.IO.Pipes;
using System.Reflection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using NSubstitute;
using Xunit;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Models.Helpers;
using Zenlelio.WELVIREL.Suite.Models.Services;
using Zenlelio.WELVIREL.Suite.Models.Services.NotificationPersistentRules;
using Zenlelio.WELVIREL.Suite.Resources;

namespace Suite.Tests.Services;

/// <summary>The service tests share the process-wide component model helper, so they run alone.</summary>
[CollectionDefinition(nameof(ServiceLayer), DisableParallelization = true)]
public class ServiceLayer { }

[Collection(nameof(ServiceLayer))]
public class ServiceLayerTests
{
    [Fact]
    public void Notifications_PersistenceRulesDropWhatTheyNoLongerKeep()
    {
        var environment = Substitute.For<IEnvironmentServiceContract>();
        var componentModel = Substitute.For<ISimpleComponentModelServiceContract>();
        componentModel.GetExportedValue<ISystemNotificationServiceContract>().Returns((ISystemNotificationServiceContract)null!);
        componentModel.GetExportedValue<IEnvironmentServiceContract>().Returns(environment);
        var rules = new NotificationPersistenceRuleFactoryService();
        // No file service: implementations of its contract load WPF types, which Linux lacks; persisting is logged as failed.
        var service = new NotificationService(NullLoggerFactory.Instance, componentModel, Substitute.For<IDirectoryServiceContract>(),
            null!, environment, Substitute.For<IDataEncryptionServiceContract>(), rules,
            Substitute.For<IApplicationServiceContract>(), Substitute.For<ITelemetryLoggerFactory>());

        ExtendedNotificationData Data(NotificationPersistenceRule rule) => new(NotificationType.Info,
            new ResourcesSerializableLocalizationData(LocalizationKey.KEY_SUITE_PROTOCOL_ACTIVATION_NOT_POSSIBLE_HEADER),
            new ResourcesSerializableLocalizationData(LocalizationKey.KEY_SUITE_PROTOCOL_ACTIVATION_NOT_POSSIBLE_DESCRIPTION),
            persistenceRule: rule);
        var kept = service.AddNotification(Data(rules.CreatePerpetualNotificationPersistentRule()));
        var untilReboot = service.AddNotification(Data(rules.CreateSystemRebootedNotificationPersistenceRule()));

        environment.TickCount64.Returns(3_600_000L);  // booted an hour before the notifications
        service.RefreshPersistenceRules();
        Assert.Equal(2, service.NotificationCenterItems.Count);

        Thread.Sleep(20);
        environment.TickCount64.Returns(0L);  // rebooted just now
        service.RefreshPersistenceRules();
        Assert.Equal(kept, Assert.Single(service.NotificationCenterItems).Id);
        Assert.NotEqual(kept, untilReboot);
    }

    [Fact]
    public async Task AdminRegistryTool_AnswersEachPipeLine_RejectsMalformedOne_AndEndsOnExit()
    {
        // Main composes SuiteModels.dll, whose WPF-bound types do not load on Linux; the pipe loop is run as Main runs it.
        var tool = typeof(Zenlelio.WELVIREL.Suite.AdminRegistryTool.AdminRegistryTool);
        tool.GetField("_Logger", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, NullLogger.Instance);
        using var timer = new System.Timers.Timer(TimeSpan.FromMinutes(10).TotalMilliseconds) { AutoReset = false };
        tool.GetField("_Timer", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, timer);
        var loop = tool.GetMethod("CreatePipeAndPerformJobs", BindingFlags.NonPublic | BindingFlags.Static)!;

        using var server = new NamedPipeServerStream("DALNETROSuiteRegistrySettingPersisting", PipeDirection.InOut);
        var run = Task.Run(() => loop.Invoke(null, null));
        await server.WaitForConnectionAsync().WaitAsync(TimeSpan.FromSeconds(30));
        var pipe = new ProcessStreamData(server);
        Assert.True(int.TryParse(pipe.ReadString(), out _));  // the tool's process id

        // The registry write itself exists on Windows only; elsewhere it fails and is answered False.
        pipe.WriteString(@"HKEY_CURRENT_USER\Software\SuiteTests#Value#42");
        Assert.Equal(OperatingSystem.IsWindows().ToString(), pipe.ReadString());

        pipe.WriteString("no separators");
        Assert.Equal(bool.FalseString, pipe.ReadString());

        pipe.WriteString("#EXIT#");
        await run.WaitAsync(TimeSpan.FromSeconds(30));
    }
}
