using System.ComponentModel.Composition.Hosting;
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
using Zenlelio.WELVIREL.Suite.Models.Services.NotificationActions;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.Suite.ViewModels;
using Zenlelio.WELVIREL.UI;

namespace Suite.Tests.Services;

/// <summary>The admin registry tool test sets the tool's static fields and holds its pipe name, so these tests run alone.</summary>
[CollectionDefinition(nameof(ServiceLayer), DisableParallelization = true)]
public class ServiceLayer { }

[Collection(nameof(ServiceLayer))]
public class ServiceLayerTests
{
    private static readonly NotificationPersistenceRuleFactoryService _Rules = new();

    private static (NotificationService, IEnvironmentServiceContract, ISimpleComponentModelServiceContract) CreateNotificationService(ISystemNotificationServiceContract toasts)
    {
        var environment = Substitute.For<IEnvironmentServiceContract>();
        var componentModel = Substitute.For<ISimpleComponentModelServiceContract>();
        componentModel.GetExportedValue<ISystemNotificationServiceContract>().Returns(toasts);
        componentModel.GetExportedValue<IEnvironmentServiceContract>().Returns(environment);
        componentModel.GetExportedValue<ILoggerFactory>().Returns(NullLoggerFactory.Instance);
        // No file service: implementations of its contract load WPF types, which Linux lacks; persisting is logged as failed.
        var service = new NotificationService(NullLoggerFactory.Instance, componentModel, Substitute.For<IDirectoryServiceContract>(),
            null!, environment, Substitute.For<IDataEncryptionServiceContract>(), _Rules,
            Substitute.For<IApplicationServiceContract>(), Substitute.For<ITelemetryLoggerFactory>());
        return (service, environment, componentModel);
    }

    private static ExtendedNotificationData Data(NotificationPersistenceRule? rule, params NotificationAction[] actions) => new(NotificationType.Info,
        new ResourcesSerializableLocalizationData(LocalizationKey.KEY_SUITE_PROTOCOL_ACTIVATION_NOT_POSSIBLE_HEADER),
        new ResourcesSerializableLocalizationData(LocalizationKey.KEY_SUITE_PROTOCOL_ACTIVATION_NOT_POSSIBLE_DESCRIPTION),
        actions: actions, persistenceRule: rule!);

    /// <summary>Windows toasts as the notification service sees them: clicks and buttons come back as events.</summary>
    private sealed class Toasts : ISystemNotificationServiceContract
    {
        public event ISystemNotificationServiceContract.SystemNotificationActivatedDelegate? Activated;
        public event ISystemNotificationServiceContract.SystemNotificationActionActivatedDelegate? ActionActivated;
        public event ISystemNotificationServiceContract.SystemToastNotificationDismissedDelegate? Dismissed { add { } remove { } }
        public bool Click(Guid id) { Activated!(id.ToString(), out var keep); return keep; }
        public bool Press(Guid id, Guid action) { ActionActivated!(id.ToString(), action.ToString(), out var keep); return keep; }
        public void AddNotification(string id, string group, NotificationType type, ILocalizationData caption, ILocalizationData instruction, bool isSilent, params ISystemNotificationServiceContract.SystemNotificationActionData[] actions) { }
        public void RemoveNotification(string id) { }
        public void RemoveNotificationGroup(string group) { }
        public void Dispose() { }
    }

    [Fact]
    public void Notifications_ClearingUnreadHidesOrDropsOnlyOlderUnreadOnes()
    {
        var (service, environment, _) = CreateNotificationService(null!);
        environment.TickCount64.Returns(3_600_000L);  // booted an hour ago
        IExtendedNotification Add(NotificationPersistenceRule rule, bool minuteOld)
        {
            var id = service.AddNotification(Data(rule));
            var item = service.NotificationCenterItems.Single(n => n.Id == id);
            if (minuteOld) item.GetType().GetProperty(nameof(item.Timestamp))!.SetValue(item, DateTime.UtcNow.AddMinutes(-1));
            return item;
        }
        var perpetual = Add(_Rules.CreatePerpetualNotificationPersistentRule(), true);
        var unread = Add(_Rules.CreateSystemRebootedNotificationPersistenceRule(), true);
        var read = Add(_Rules.CreateSystemRebootedNotificationPersistenceRule(), true);
        read.IsRead = true;
        var recent = Add(_Rules.CreateSystemRebootedNotificationPersistenceRule(), false);

        service.RemoveAllNotificationCenterItems(onlyUnread: true);

        Assert.DoesNotContain(perpetual, service.NotificationCenterItems);  // a perpetual one cannot hide: it goes
        Assert.True(unread.IsHidden && unread.IsRead);
        Assert.False(read.IsHidden);
        Assert.False(recent.IsHidden);  // younger than five seconds
        Assert.Equal(3, service.NotificationCenterItems.Count);
    }

    [Fact]
    public void Notifications_ClearingAllSavesTheHiddenOnes()
    {
        var (service, environment, _) = CreateNotificationService(null!);
        environment.TickCount64.Returns(3_600_000L);  // booted an hour ago: an until-reboot notification persists, so clearing hides it
        var id = service.AddNotification(Data(_Rules.CreateSystemRebootedNotificationPersistenceRule()));
        var item = service.NotificationCenterItems.Single(n => n.Id == id);
        item.GetType().GetProperty(nameof(item.Timestamp))!.SetValue(item, DateTime.UtcNow.AddMinutes(-1));
        var encryption = (IDataEncryptionServiceContract)typeof(NotificationService).GetField("_DataEncryptionService", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(service)!;

        service.RemoveAllNotificationCenterItems(onlyUnread: false);

        Assert.True(item.IsHidden);
        encryption.Received().Encrypt(Arg.Is<string>(json => json.Contains("\"isHidden\": true")));  // what the next start restores
    }

    [Fact]
    public void NotificationCenter_ItemsMarkReadOrUnreadAndDeleteThroughTheService()
    {
        // The center's rows as NotificationCenterStepViewModel makes them; the step itself (an IStep, which names WPF's
        // Visibility) does not load here.
        var (service, environment, componentModel) = CreateNotificationService(null!);
        environment.TickCount64.Returns(3_600_000L);  // booted an hour ago: an until-reboot notification persists, so deleting hides it
        IExtendedNotificationUiContract Row(NotificationPersistenceRule rule)
        {
            var id = service.AddNotification(Data(rule));
            return new ExtendedNotificationViewModel(service.NotificationCenterItems.Single(n => n.Id == id), null!, service, componentModel,
                Substitute.For<IUIWeakEventListenerService>());
        }
        var perpetual = Row(_Rules.CreatePerpetualNotificationPersistentRule());
        var untilReboot = Row(_Rules.CreateSystemRebootedNotificationPersistenceRule());
        var leftTheCenter = new List<Guid>();
        service.NotificationCenterItemRemoved += n => leftTheCenter.Add(n.Id);

        untilReboot.ToggleReadCommand.Execute(null);
        Assert.True(untilReboot.IsRead);
        untilReboot.ToggleReadCommand.Execute(null);
        Assert.False(untilReboot.IsRead);

        perpetual.DeleteCommand.Execute(null);  // a perpetual one cannot hide: it goes
        untilReboot.DeleteCommand.Execute(null);
        var hidden = Assert.Single(service.NotificationCenterItems);
        Assert.Same(((ExtendedNotificationViewModel)untilReboot).Notification, hidden);
        Assert.True(hidden.IsHidden && untilReboot.IsRead);
        Assert.Equal(2, leftTheCenter.Count);
    }

    [Fact]
    public void Notifications_ToastClicksAndButtonsRunTheNotificationsActions()
    {
        var toasts = new Toasts();
        var (service, _, componentModel) = CreateNotificationService(toasts);
        var navigation = componentModel.GetExportedValue<IRegionNavigationServiceContract>();
        var actions = new NotificationActionFactoryService();
        var support = actions.CreateNavigateToSupportNotificationAction();
        var withButton = service.AddNotification(Data(null, support));
        var withDefault = service.AddNotification(Data(null, actions.CreateSoftwareNavigationNotificationAction("Tool", new Version(1, 0))));
        var highlighted = new List<Guid>();
        service.NotificationCenterItemHighlighted += item => highlighted.Add(item.Id);

        Assert.True(toasts.Press(withButton, support.Id));
        navigation.Received(1).ActivateAsync(@"\Support");

        Assert.True(toasts.Click(withButton));  // no default action: the item is shown in the center
        Assert.True(toasts.Click(withDefault));  // its default action runs instead: the software is unknown, so all applications
        navigation.Received(1).ActivateAsync(@"\AllApplications\AvailableApplications");
        Assert.Equal(withButton, Assert.Single(highlighted));

        Assert.False(toasts.Click(Guid.NewGuid()));

        // Entries the catalogue types Software and Suite: the software's page among the available ones, the suite's update source page.
        ISoftware Entry(string name, SoftwareType type)
        {
            var software = Substitute.For<ISoftware>();
            software.Name.Returns(name);
            software.MajorVersion.Returns("7");
            software.Version.Returns(new Version(7, 1));
            software.Type.Returns(type);
            return software;
        }
        var catalogue = new ThreadSafeObservableCollection<ISoftware>([Entry("Inspect", SoftwareType.Software), Entry("ZQS", SoftwareType.Suite)]);
        componentModel.GetExportedValue<ISoftwareDataServiceContract>().SoftwareList.Returns(catalogue);
        Assert.True(toasts.Click(service.AddNotification(Data(null, actions.CreateSoftwareNavigationNotificationAction("Inspect", new Version(7, 1))))));
        Assert.True(toasts.Click(service.AddNotification(Data(null, actions.CreateSoftwareNavigationNotificationAction("ZQS", new Version(7, 1))))));
        navigation.Received(1).ActivateSpecificAvailableSoftwareAsync("Inspect", "7");
        navigation.Received(1).ActivateAsync(@"\Settings\UpdateSource");
    }

    [Fact]
    public void Downloads_FileWithNeitherFullPathNorUriIsRefused()
    {
        // Every download job needs the file service, whose contract returns a WPF image: no type can implement it on Linux.
        var downloads = new DownloadJobService(NullLoggerFactory.Instance, null!, null!, null!, null!, null!, null!, null!);
        Assert.Null(downloads.CreateDownloadJob("tests", "setups/tool.exe", Path.Combine(Path.GetTempPath(), "tool.exe")));
    }

    [Fact]
    public async Task Downloads_FileCopyEndsInWhatTheInstallationReads()
    {
        // No file service here (see above), so no file can be copied: the job DownloadStage gets when every file is
        // already in place (none to copy) ends as a finished copy does, and a copy that throws, as one from a missing
        // source does, ends as a failure when the caller fails on file errors.
        var downloads = new DownloadJobService(NullLoggerFactory.Instance, null!, null!, Substitute.For<IDirectoryServiceContract>(), null!, null!, null!, null!);
        var missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "tool.exe");

        Assert.Equal(JobState.Continue, await downloads.CreateDownloadJob("tests", true, null).DownloadAsync());
        Assert.Equal(JobState.Failed, await downloads.CreateDownloadJob("tests", true, null, (missing, Path.Combine(Path.GetTempPath(), "tool.exe"))).DownloadAsync());
    }
    [Fact]
    public void Notifications_PersistenceRulesDropWhatTheyNoLongerKeep()
    {
        var (service, environment, _) = CreateNotificationService(null!);
        var kept = service.AddNotification(Data(_Rules.CreatePerpetualNotificationPersistentRule()));
        var untilReboot = service.AddNotification(Data(_Rules.CreateSystemRebootedNotificationPersistenceRule()));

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

    /// <summary>A pipe that hands over what has arrived so far: at most a few bytes a read.</summary>
    private sealed class TricklingPipe(byte[] sent) : MemoryStream(sent)
    {
        public override int Read(byte[] buffer, int offset, int count) => base.Read(buffer, offset, Math.Min(count, 3));
    }

    [Fact]
    public void PipeFrames_ArrivingInPartsAreReadWhole()
    {
        var sent = new MemoryStream();
        var writer = new ProcessStreamData(sent);
        writer.WriteString(@"HKEY_LOCAL_MACHINE\Software\Suite#Value#42");
        writer.WriteString(bool.TrueString);

        var reader = new ProcessStreamData(new TricklingPipe(sent.ToArray()));
        Assert.Equal(@"HKEY_LOCAL_MACHINE\Software\Suite#Value#42", reader.ReadString());
        Assert.Equal(bool.TrueString, reader.ReadString());
    }
}

/// <summary>
/// The container as the process monitor (SELTENIX_ProcessMonitor) builds it, the program that composes SuiteModels without WPF: SuiteModels
/// comes in as the types that load on Linux (its file and settings services hold WPF types).
/// </summary>
[Collection(nameof(SimpleComponentModelHelper))]
public class ServiceContainerTests
{
    [Fact]
    public void ProcessMonitorContainer_PublishesTheLoggerFactoryAndHandsOutTheServicesItWatchesWith()
    {
        var models = typeof(NotificationService).Assembly;
        Type[] loadable;
        try { loadable = models.GetTypes(); }
        catch (ReflectionTypeLoadException e) { loadable = e.Types.OfType<Type>().ToArray(); }
        var catalog = new AggregateCatalog(new[] { SuiteModuleName.SuiteCommon, SuiteModuleName.SuiteContracts, SuiteModuleName.SuiteBase }
            .Select(module => new AssemblyCatalog(Path.Combine(AppContext.BaseDirectory, $"{module}.dll"))));
        catalog.Catalogs.Add(new TypeCatalog(loadable));
        SimpleComponentModelHelper.CompositionContainerInitialiser = () => new CompositionContainer(catalog, CompositionOptions.DisableSilentRejection | CompositionOptions.IsThreadSafe);
        try
        {
            var loggerFactory = SimpleComponentModelHelper.Instance.ExportProvider.GetExportedValue<ILoggerFactoryServiceContract>()
                .ExportLoggerFactory(LogLevel.Critical, "SuiteTests.log");
            var services = SimpleComponentModelHelper.Instance.ExportProvider.GetExportedValue<ISimpleComponentModelServiceContract>();

            Assert.Same(loggerFactory, services.GetExportedValue<ILoggerFactory>());
            Assert.NotNull(services.GetExportedValue<IProcessServiceContract>());
            Assert.NotNull(services.GetExportedValue<IWmiServiceContract>());
            Assert.NotNull(services.GetExportedValue<INamedPipeServiceContract>());
        }
        finally
        {
            SimpleComponentModelHelper.Instance.Dispose();
        }
    }
}
