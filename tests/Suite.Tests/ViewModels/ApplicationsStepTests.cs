/*
 * Composes the Applications step's view models through MEF and checks how they behave. The catalog
 * holds the program's parts. Every other contract their importing constructors take is added to
 * the container as an export whose factory returns a prepared value or a fresh NSubstitute
 * substitute. The constructor installs that container as the shared helper's initialiser. Each
 * test then resolves the component model service, builds one view model by lazy initialisation,
 * and drives it through commands, raised events or changed substitute returns. Dispose releases
 * the helper's shared instance.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Reflection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using NSubstitute;
using Xunit;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.Suite.ViewModels;
using Zenlelio.WELVIREL.Suite.ViewModels.Services;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Suite.Tests.ViewModels;

/// <summary>
/// Item view models of the Applications step's installed and available lists, made by the component model service
/// and lazily initialised with the tuples their list view models pass, over a software list the test makes: one
/// installed major version with an update, the available version of it with a solution, and the installed and the
/// offered suite (the suite update the available version needs goes to the offered one). The view models, the
/// component model service and the suite update coordinator are the program's own; the other services they import
/// are stand-ins (the settings and file services none, nor the installed list as the bundle's parent: their contracts
/// hold WPF types). The software item and area view models implement contracts with WPF members, so they do not load
/// on Linux.
/// </summary>
[Collection(nameof(SimpleComponentModelHelper))]
public class ApplicationsStepTests : IDisposable
{
    private static readonly Type[] _Parts =
    [
        typeof(SimpleComponentModelService), typeof(SuiteUpdateCoordinatorService), typeof(InstalledSoftwareBundleItemViewModel),
        typeof(AvailableSolutionItemViewModel), typeof(LicenseButtonsViewModel), typeof(InstallButtonViewModel),
        typeof(InstalledSolutionItemViewModel), typeof(StartSolutionButtonViewModel), typeof(ConfigurationItemViewModel),
        typeof(StartConfigurationButtonViewModel)
    ];

    /// <summary>
    /// xUnit makes a new class instance for each test, so each test gets fresh software substitutes
    /// and fresh returns.
    /// </summary>
    private readonly ISoftware _Installed = Software(installed: true);
    private readonly ISoftware _Available = Software(installed: false);
    private readonly ISoftware _InstalledSuite = Suite(installed: true, new Version(7, 0));
    private readonly ISoftware _OfferedSuite = Suite(installed: false, new Version(7, 1));
    private readonly ISoftwareInstallationServiceContract _Installations = Substitute.For<ISoftwareInstallationServiceContract>();
    private readonly IUIMessageBox _Dialog = Substitute.For<IUIMessageBox>();
    private readonly ISoftwareDataServiceContract _SoftwareData = Substitute.For<ISoftwareDataServiceContract>();
    private readonly IUIWeakPropertyEventListener _Listener = Substitute.For<IUIWeakPropertyEventListener>();  // every property listener the items make

    public ApplicationsStepTests()
    {
        // The installed version reports an update; the install button test expects to see it
        // through the available version.
        _Installed.IsMinorUpdateAvailable.Returns(true);
        // All four entries form the one software list the data service returns.
        _SoftwareData.SoftwareList.Returns(new ThreadSafeObservableCollection<ISoftware>([_Installed, _Available, _InstalledSuite, _OfferedSuite]));
        _SoftwareData.IsRefreshing.Returns(false);
        var listeners = Substitute.For<IUIWeakEventListenerService>();
        listeners.CreateWeakPropertyEventListener().Returns(_Listener);
        // No installation is running by default; the tests that need one replace this return.
        _Installations.ActiveInstallation.Returns((ISoftwareInstallation?)null);
        var dialogs = Substitute.For<ISuiteDialogServiceContract>();
        dialogs.CreateUIMessageBox().Returns(_Dialog);
        var values = new Dictionary<Type, object?>
        {
            [typeof(ILoggerFactory)] = NullLoggerFactory.Instance,
            [typeof(ISoftwareDataServiceContract)] = _SoftwareData,
            [typeof(IUIWeakEventListenerService)] = listeners,
            [typeof(ISoftwareInstallationServiceContract)] = _Installations,
            [typeof(ISuiteMessageBoxDialogServiceContract)] = dialogs,
            [typeof(ISuiteDialogServiceContract)] = dialogs,
            [typeof(ISettingsServiceContract)] = null,
            [typeof(IFileServiceContract)] = null,
            [typeof(IUICursorService)] = Substitute.For<IUICursorService>(),  // exported at run time by the application
        };
        var catalog = new TypeCatalog(_Parts);
        // Takes the parameter types of each part's single importing constructor, adds the
        // dictionary's keys and removes duplicates. It drops every type the catalog already
        // exports, and makes an export for each remaining type with its contract name and type
        // identity, so MEF matches it to the import. The factory runs lazily, and a type missing
        // from the dictionary gets a new substitute.
        var standIns = _Parts.SelectMany(part => part.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Single(constructor => constructor.IsDefined(typeof(ImportingConstructorAttribute))).GetParameters())
            .Select(parameter => parameter.ParameterType).Concat(values.Keys).Distinct()
            .Where(type => !catalog.Parts.Any(part => AttributedModelServices.Exports(part, type)))
            .Select(type => new Export(AttributedModelServices.GetContractName(type),
                new Dictionary<string, object?> { [CompositionConstants.ExportTypeIdentityMetadataName] = AttributedModelServices.GetTypeIdentity(type) },
                () => values.TryGetValue(type, out var value) ? value : Substitute.For([type], [])))
            .ToList();
        SimpleComponentModelHelper.CompositionContainerInitialiser = () =>
        {
            // DisableSilentRejection makes an unsatisfied import throw instead of silently leaving
            // the part out.
            var container = new CompositionContainer(catalog, CompositionOptions.DisableSilentRejection | CompositionOptions.IsThreadSafe);
            var batch = new CompositionBatch();
            standIns.ForEach(export => batch.AddExport(export));
            container.Compose(batch);
            return container;
        };
    }

    public void Dispose() => SimpleComponentModelHelper.Instance.Dispose();

    /// <summary>
    /// Resolved anew on each access from the helper's current export provider.
    /// </summary>
    private static ISimpleComponentModelServiceContract Services =>
        SimpleComponentModelHelper.Instance.ExportProvider.GetExportedValue<ISimpleComponentModelServiceContract>();

    /// <summary>
    /// The installed and the available versions share the name "Inspect" and the major version
    /// "2.1", which is how items match them. Each has one solution "Inspect.Main" pointing back to
    /// it.
    /// </summary>
    private static ISoftware Software(bool installed)
    {
        var software = Substitute.For<ISoftware>();
        software.Name.Returns("Inspect");
        software.MajorVersion.Returns("2.1");
        software.IsInstalled.Returns(installed);
        var solution = Substitute.For<ISolution>();
        solution.Id.Returns("Inspect.Main");
        solution.Software.Returns(software);
        software.Solutions.Returns(new ThreadSafeObservableCollection<ISolution>([solution]));
        return software;
    }

    // A suite entry as the catalogue gives it: its type is Suite, whatever name a caller filters it under.
    private static ISoftware Suite(bool installed, Version version)
    {
        var suite = Substitute.For<ISoftware>();
        suite.Name.Returns("ZQS");
        suite.Type.Returns(SoftwareType.Suite);
        suite.Version.Returns(version);
        suite.IsInstalled.Returns(installed);
        // Only the offered, uninstalled suite is available in the update source.
        suite.IsAvailableInUpdateSource.Returns(!installed);
        return suite;
    }

    [Fact]
    public void InstalledBundleAndAvailableSolutionInitialiseFromTheirListsParameters()
    {
        // The installed bundle takes a list of software and its area, here null. The available
        // solution takes only its solution.
        var bundle = Services.GetContractedViewModelLazyInitialize<IInstalledSoftwareBundleItemUiContract>()
            .AddLazyParameter<IEnumerable<ISoftware>>([_Installed]).AddLazyParameter<IInstalledApplicationsStepAreaUiContract>(null!)
            .LazyInitialize();
        var solution = Services.GetContractedViewModelLazyInitialize<IAvailableSolutionUiContract>()
            .AddLazyParameter(_Available.Solutions[0]).LazyInitialize();

        Assert.Equal("Inspect", bundle.Name);
        Assert.Equal("Inspect.Main", solution.Id);
        Assert.NotNull(solution.LicenseButtons);
    }

    [Fact]
    public void InstallButtonOfAnAvailableVersionUpdatesTheInstalledOneThroughTheAvailableSoftware()
    {
        var button = Services.GetContractedViewModelLazyInitialize<IInstallButtonUiContract>().AddLazyParameter(_Available).LazyInitialize();
        // The button is built over the available version, yet it sees the installed major version
        // and its update.
        Assert.True(button.IsMajorVersionInstalled && button.IsUpdateAvailable);

        button.InstallCommand.Execute(null);

        // Received(1) requires exactly one call, and it must go to the available version.
        _Available.Received(1).InstallAsync();
        _Installed.DidNotReceive().InstallAsync();
    }

    [Fact]
    public async Task SuiteUpdateTheAvailableSoftwareNeedsInstallsTheOfferedSuite()
    {
        // The available software reports that a suite update to 7.1 is required and available, and
        // the dialog answers yes.
        _Available.PrevalidateInstallationConditionsAsync(false).Returns((PrevalidationResult.ZqsUpdateRequiredAndAvailable, new Version(7, 1), new Version(7, 1), false));
        _Dialog.Result.Returns(EUIMessageBoxResult.YES);

        // The coordinator is expected to return false while it installs the offered 7.1 suite, not
        // the installed 7.0 one.
        Assert.False(await Services.GetExportedValue<ISuiteUpdateCoordinatorServiceContract>().ValidateAndUpdateSuiteAsync(_Available, false));

        await _OfferedSuite.Received(1).InstallAsync();
    }

    [Fact]
    public void ConfigurationIsKeptWhenItsDeleteWarningIsCancelled()
    {
        var configuration = Substitute.For<ISolutionConfiguration>();
        configuration.Software.Returns(_Installed);
        _Dialog.Result.Returns(EUIMessageBoxResult.CANCEL);
        // Cast to the concrete view model to reach DeleteCommand.
        var item = (ConfigurationItemViewModel)Services.GetContractedViewModelLazyInitialize<IInstalledConfigurationItemUiContract>()
            .AddLazyParameter(configuration).AddLazyParameter(false).LazyInitialize();

        item.DeleteCommand.Execute(null);

        // A cancelled warning must not start the delete.
        _Installed.DidNotReceive().DeleteConfigurationAsync(Arg.Any<ISolutionConfiguration>());
    }

    [Fact]
    public void DeleteErrorIsShownOnTheContextTheDeleteStartedOn()
    {
        var configuration = Substitute.For<ISolutionConfiguration>();
        configuration.Software.Returns(_Installed);
        var deleted = new TaskCompletionSource<bool>();
        // The delete stays pending until the test completes it after the context has been
        // restored.
        _Installed.DeleteConfigurationAsync(configuration).Returns(deleted.Task);
        _Dialog.Result.Returns(EUIMessageBoxResult.YES);
        var shownOn = new List<SynchronizationContext?>();
        // Records the context that is current each time a dialog is shown.
        _Dialog.When(dialog => dialog.ShowDialog()).Do(_ => shownOn.Add(SynchronizationContext.Current));
        var item = (ConfigurationItemViewModel)Services.GetContractedViewModelLazyInitialize<IInstalledConfigurationItemUiContract>()
            .AddLazyParameter(configuration).AddLazyParameter(false).LazyInitialize();
        var ui = new InlineContext();
        var previous = SynchronizationContext.Current;

        // Only the command runs with the inline context; the warning is shown and the delete
        // starts there.
        SynchronizationContext.SetSynchronizationContext(ui);
        item.DeleteCommand.Execute(null);
        SynchronizationContext.SetSynchronizationContext(previous);
        deleted.SetResult(false);  // the delete fails later, off the context it started on

        Assert.Equal(new SynchronizationContext?[] { ui, ui }, shownOn);  // the warning, then the error
    }

    // Stands in for the UI thread's context: a callback posted to it runs at once, with it as the current context.
    private sealed class InlineContext : SynchronizationContext
    {
        /// <summary>
        /// Runs the callback at once with this context as current, then restores the one that was
        /// current before.
        /// </summary>
        public override void Post(SendOrPostCallback callback, object? state)
        {
            var previous = Current;
            SetSynchronizationContext(this);
            callback(state);
            SetSynchronizationContext(previous);
        }
    }

    [Fact]
    public void InstalledSolutionReportsTheStartOfADataRefresh()
    {
        var solution = Services.GetContractedViewModelLazyInitialize<IInstalledSolutionUiContract>().AddLazyParameter(_Installed.Solutions[0]).LazyInitialize();
        var raised = new List<string?>();
        // Collects every property name the solution raises.
        solution.PropertyChanged += (_, e) => raised.Add(e.PropertyName);

        _SoftwareData.IsRefreshing.Returns(true);
        // Every item shares this one listener substitute, so raising on it reaches the solution's
        // handler with the data service as sender.
        _Listener.PropertyChanged += Raise.Event<PropertyChangedEventHandler>(_SoftwareData, new PropertyChangedEventArgs(nameof(ISoftwareDataServiceContract.IsRefreshing)));

        Assert.Contains(nameof(IInstalledSolutionUiContract.IsRefreshingData), raised);
    }

    [Fact]
    public void InstalledSolutionIsUpdatingWhileItsSoftwareIsInItsDownloadStage()
    {
        var installation = Substitute.For<ISoftwareInstallation>();
        installation.SoftwareName.Returns("Inspect");
        installation.InstalledMajorVersion.Returns("2.1");
        // The running installation is matched by its software name and its major version.
        installation.State.Returns(InstallationState.Download);  // the state the download stage starts in
        _Installations.ActiveInstallation.Returns(installation);
        var solution = Services.GetContractedViewModelLazyInitialize<IInstalledSolutionUiContract>().AddLazyParameter(_Installed.Solutions[0]).LazyInitialize();
        Assert.True(solution.IsUpdating);
    }

    [Theory]
    [InlineData("Inspect", true)]
    [InlineData("Measure", false)]  // another software of the same major version
    public void AvailableSolutionIsUpdatingOnlyWhileItsOwnSoftwareIsInstalling(string installing, bool isUpdating)
    {
        var installation = Substitute.For<ISoftwareInstallation>();
        installation.SoftwareName.Returns(installing);
        installation.InstalledMajorVersion.Returns("2.1");
        installation.State.Returns(InstallationState.Installing);
        _Installations.ActiveInstallation.Returns(installation);
        var solution = Services.GetContractedViewModelLazyInitialize<IAvailableSolutionUiContract>().AddLazyParameter(_Available.Solutions[0]).LazyInitialize();
        Assert.Equal(isUpdating, solution.IsUpdating);
    }

    [Fact]
    public void StartButtonOfAnInstalledSolutionIsDisabledWhileItsSoftwareIsInstalling()
    {
        var installation = Substitute.For<ISoftwareInstallation>();
        installation.SoftwareName.Returns("Inspect");
        installation.InstalledMajorVersion.Returns("2.1");
        installation.State.Returns(InstallationState.Installing);
        _Installations.ActiveInstallation.Returns(installation);
        // The solution could otherwise be started; only the installation running for its software
        // must disable the command.
        _Installed.Solutions[0].GetCanCreateStartProcess().Returns(true);
        var solution = Services.GetContractedViewModelLazyInitialize<IInstalledSolutionUiContract>().AddLazyParameter(_Installed.Solutions[0]).LazyInitialize();
        Assert.False(solution.StartButton.StartCommand.CanExecute(null));
    }
}
