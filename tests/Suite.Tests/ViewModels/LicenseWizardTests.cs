/*
 * Runs the licence wizard view model over a MEF container built from the SuiteCommon assembly and
 * the wizard's page and licence-service types, with substitutes for everything else. The
 * constructor stores only the initialiser that SimpleComponentModelHelper builds its instance
 * from, and Dispose disposes that instance after each test. Because the tests share a collection,
 * xUnit does not run them in parallel over the static helper. One test follows the page lists as
 * the mode switches between offline export, online and import. The other waits for an automatic
 * activation to fail and reads the failed state, its message keys and the log.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using NSubstitute;
using Xunit;
using Zenlelio.Licensing.EnforcementNet;
using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Models.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using Zenlelio.WELVIREL.Suite.SuiteThalesApi;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.Suite.ViewModels.Services;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Suite.Tests.ViewModels;

/// <summary>
/// The licence wizard over the program's container: its pages come from the items provider through
/// the component model service, the licence service over the SWL runtime's refusing stand-in. The
/// wizard is built as the licence dialogs' CreateWizard builds it (the activation dialog's keyboard
/// check loads WPF; the automatic one first resolves its id through the refusing runtime). Main
/// thread, weak listeners and dialogs are WPF services in the program: here they run inline or do nothing.
/// </summary>
[Collection(nameof(SimpleComponentModelHelper))]
public sealed class LicenseWizardTests : IDisposable
{
    public LicenseWizardTests()
    {
        var mainThread = Substitute.For<IMainThreadServiceContract>();
        mainThread.CheckAccess().Returns(true);
        // Each Invoke variant runs the action at once on the calling thread and reports success,
        // so work meant for the UI thread finishes before the call returns.
        mainThread.Invoke(Arg.Any<Action>(), Arg.Any<MainThreadPriority>()).Returns(call => { call.Arg<Action>()(); return true; });
        mainThread.CheckAccessAndInvoke(Arg.Any<Action>(), Arg.Any<MainThreadPriority>()).Returns(call => { call.Arg<Action>()(); return true; });
        mainThread.InvokeAsync(Arg.Any<Action>(), Arg.Any<MainThreadPriority>()).Returns(call => { call.Arg<Action>()(); return Task.FromResult(true); });
        mainThread.CheckAccessAndInvokeAsync(Arg.Any<Action>(), Arg.Any<MainThreadPriority>()).Returns(call => { call.Arg<Action>()(); return Task.FromResult(true); });
        var codeMeter = Substitute.For<ICodeMeterLicenseInfoServiceContract>();
        codeMeter.Dongles.Returns([]);

        // The SuiteCommon dll is loaded from the test output folder by its module name, so it must
        // be present there. The TypeCatalog adds the licence services, the items provider, and
        // every page and side-panel view model the wizard is expected to show.
        var catalog = new AggregateCatalog(new AssemblyCatalog(Path.Combine(AppContext.BaseDirectory, $"{SuiteModuleName.SuiteCommon}.dll")),
            new TypeCatalog(typeof(LicenseService), typeof(ThalesLicenseService), typeof(LicenseWizardItemsProvider),
                typeof(PreparationViewModel), typeof(EnterLicenseWizardItemViewModel), typeof(AssignLicenseWizardItemViewModel),
                typeof(SelectActivateTransferLocationViewModel), typeof(GenerateRequestFileWizardItemViewModel), typeof(ImportLicenseWizardItemViewModel),
                typeof(ActivateLicenseWizardItemViewModel), typeof(SwitchOnlineOfflineActivationSecondaryContentViewModel), typeof(SupportSecondaryContentViewModel)));
        // Only a factory is stored here; this constructor builds no container itself.
        SimpleComponentModelHelper.CompositionContainerInitialiser = () =>
        {
            // DisableSilentRejection makes a part with an unsatisfied import fail composition with
            // an error instead of being left out quietly. IsThreadSafe guards the container for
            // use from more than one thread.
            var container = new CompositionContainer(catalog, CompositionOptions.DisableSilentRejection | CompositionOptions.IsThreadSafe);
            container.ComposeExportedValue<ILoggerFactory>(NullLoggerFactory.Instance);
            // The type argument is inferred from the substitute's static type, so each value here
            // is exported under its interface contract.
            container.ComposeExportedValue(mainThread);
            container.ComposeExportedValue(Substitute.For<IUIWeakEventListenerService>());
            container.ComposeExportedValue(Substitute.For<ISuiteDialogServiceContract>());
            container.ComposeExportedValue(Substitute.For<IEnvironmentServiceContract>());
            container.ComposeExportedValue(Substitute.For<IDirectoryServiceContract>());
            container.ComposeExportedValue(Substitute.For<ICommandLineOptionsServiceContract>());
            container.ComposeExportedValue(Substitute.For<IDefaultApplicationLauncherServiceContract>());
            container.ComposeExportedValue(Substitute.For<ISupportDataCollectorServiceContract>());
            container.ComposeExportedValue(Substitute.For<INotificationServiceContract>());
            container.ComposeExportedValue(Substitute.For<IHttpServiceContract>());
            container.ComposeExportedValue(Substitute.For<ITelemetryLoggerFactory>());
            container.ComposeExportedValue(Substitute.For<ICodeMeterTicketInfoServiceContract>());
            container.ComposeExportedValue(codeMeter);
            // The file and settings services carry WPF types; the connector wrapper comes connected.
            container.ComposeExportedValue<IFileServiceContract>(null!);
            container.ComposeExportedValue<ISettingsServiceContract>(null!);
            // The wrapper gets a real SwlConnector with no-op callbacks and the Production
            // environment. Nulls and substitutes fill its remaining constructor parameters.
            container.ComposeExportedValue<IThreadSafeSwlConnectorWrapper>(new ThreadSafeSwlConnectorWrapper(
                new SwlConnector(_ => { }, _ => { }, _ => { }, SwlEnvironment.Production, "no-net", null), null,
                Substitute.For<ICommandLineOptionsServiceContract>(), Substitute.For<IRegistryServiceContract>(),
                Substitute.For<IEnvironmentServiceContract>(), null, NullLoggerFactory.Instance));
            return container;
        };
    }

    /// <summary>
    /// xUnit disposes the test class after each test, so each test's helper instance ends with it.
    /// </summary>
    public void Dispose() => SimpleComponentModelHelper.Instance.Dispose();

    /// <summary>
    /// GetExportedValue throws when the contract has no export or more than one, so a missing or
    /// doubled part fails the test at this call.
    /// </summary>
    private static T Get<T>() where T : class => SimpleComponentModelHelper.Instance.ExportProvider.GetExportedValue<T>();

    /// <summary>
    /// The wizard is built with the arguments the licence dialogs use. IsOnline is read from the
    /// composed licence service at creation, so the requested mode can be replaced, as the first
    /// test shows.
    /// </summary>
    private static LicenseWizardViewModel CreateWizard(LicenseWizardMode mode, IReadOnlyList<ILicenseActivatableId>? automaticActivatableIds = null) =>
        new(mode, Get<ISuiteDialogServiceContract>(), Get<IEnvironmentServiceContract>(), Get<ILicenseWizardItemsProvider>(), NullLoggerFactory.Instance,
            Get<ILicenseServiceContract>().IsOnline, automaticActivatableIds: automaticActivatableIds);

    /// <summary>
    /// Zip pairs each expected contract with the page at the same index, so order matters. The
    /// count is checked first because Zip stops at the shorter sequence and would hide extra or
    /// missing pages.
    /// </summary>
    private static void AssertPages(LicenseWizardViewModel wizard, params Type[] contracts)
    {
        var pages = ((IUIWizard)wizard).Items;
        Assert.Equal(contracts.Length, pages.Count);
        Assert.All(contracts.Zip(pages), pair => Assert.IsAssignableFrom(pair.First, pair.Second));
    }

    /// <summary>
    /// The cast fails for any other localization type, and a null text throws on the property
    /// access. Key therefore only suits texts built from resource keys.
    /// </summary>
    private static string Key(ILocalizationData? text) => ((IResourcesLocalizationData)text!).TextFormatKeyStr;

    [Fact]
    public void WizardSwitchesToTheModesItsPagesAskForAndRejectsAModeWithoutPages()
    {
        // The runtime is offline: online activation falls back to the request file pages.
        var wizard = CreateWizard(LicenseWizardMode.OnlineActivation);
        // Asked for online activation, the wizard starts in OfflineActivationExport with five
        // pages, from preparation to request-file generation.
        Assert.Equal(LicenseWizardMode.OfflineActivationExport, wizard.LicenseWizardMode);
        AssertPages(wizard, typeof(IPreparationWizardItemUiContract), typeof(IEnterLicenseWizardItemUiContract), typeof(IAssignLicenseWizardItemUiContract),
            typeof(ISelectActivateTransferLocationWizardItemUiContract), typeof(IGenerateRequestFileWizardItemUiContract));
        // In this mode the side panel offers import but hides the online/offline switch.
        var panel = Assert.IsAssignableFrom<ISwitchOnlineOfflineActivationSecondaryContentUiContract>(wizard.ItemSecondaryContent);
        Assert.True(panel.IsImportButtonVisible);
        Assert.False(panel.IsSwitchVisible);

        // Executing the switch command still changes the mode, although the switch is hidden.
        panel.SwitchBetweenOnlineOfflineCommand.Execute(null);
        Assert.Equal(LicenseWizardMode.OnlineActivation, wizard.LicenseWizardMode);
        // Online activation has three pages, with no preparation page and no request-file pages.
        AssertPages(wizard, typeof(IEnterLicenseWizardItemUiContract), typeof(IAssignLicenseWizardItemUiContract), typeof(IActivateLicenseWizardItemUiContract));

        // The side panel is read from the wizard again instead of reusing panel.
        Assert.IsAssignableFrom<ISwitchOnlineOfflineActivationSecondaryContentUiContract>(wizard.ItemSecondaryContent).SwitchBetweenOnlineOfflineCommand.Execute(null);
        Assert.Equal(LicenseWizardMode.OfflineActivationExport, wizard.LicenseWizardMode);

        Assert.IsAssignableFrom<ISwitchOnlineOfflineActivationSecondaryContentUiContract>(wizard.ItemSecondaryContent).ImportLicenseFileCommand.Execute(null);
        Assert.Equal(LicenseWizardMode.OfflineActivationImport, wizard.LicenseWizardMode);
        // Import mode shows only the import and activate pages.
        AssertPages(wizard, typeof(IImportLicenseWizardItemUiContract), typeof(IActivateLicenseWizardItemUiContract));

        // Active is not one of the modes that have pages, so SwitchWizardTo rejects it and reports
        // the mode as ActualValue.
        var error = Assert.Throws<ArgumentOutOfRangeException>(() => wizard.SwitchWizardTo(LicenseWizardMode.Active));
        Assert.Equal(LicenseWizardMode.Active, error.ActualValue);
    }

    [Fact]
    public async Task RefusedActivationEndsInTheFailedStateWithItsMessage()
    {
        // A Thales id with null ExtendedInfo is the only id the automatic activation receives.
        var id = Substitute.For<ILicenseActivatableId>();
        id.Id.Returns("product-1");
        id.Technology.Returns(LicenseTechnology.Thales);
        id.ExtendedInfo.Returns((LicenseActivatableIdExtendedInfo)null!);

        // The automatic activation's single page starts the activation as soon as it is shown.
        var wizard = CreateWizard(LicenseWizardMode.OnlineAutomaticActivation, [id]);
        // The automatic mode opens directly on the activate page.
        var page = Assert.IsAssignableFrom<IActivateLicenseWizardItemUiContract>(wizard.SelectedItem);
        // Polls every 100 ms, up to 300 times (about 30 seconds), until the action leaves
        // NotStarted and InProgress. Running out of polls does not fail the test by itself; the
        // assertions below do.
        for (var waited = 0; wizard.ActionState is LicenseActionState.NotStarted or LicenseActionState.InProgress && waited < 300; waited++)
        {
            await Task.Delay(100);
        }

        // The failure must show in the page's own state, not only in the wizard's.
        Assert.Equal(LicenseActionState.Failed, page.ActivationState);
        Assert.Equal(nameof(LocalizationKey.LicenseActivationInformationFailed), Key(page.ActivationStateMessage));
        // The refusing runtime must leave an Error entry with the connection-failed text in the
        // wizard's log.
        Assert.Contains(wizard.Log, entry => entry.State == LicenseJobState.Error && Key(entry.Message) == nameof(LocalizationKey.ActivateLicenseDialogLogTextConnectionFailed));
        // After the failure, the side panel switches to the support panel.
        Assert.IsAssignableFrom<ISupportSecondaryContentUiContract>(wizard.ItemSecondaryContent);
    }
}
