/*
 * Checks view-model rules that run without WPF: the version text shown for software, the proxy
 * port range rule, and the request-file panel opening the explorer. It also checks how a
 * CollectionSynchronizationHelper filter splits steps into the main window's two lists.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using NSubstitute;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.Suite.ViewModels.Services;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;
using Zenlelio.WELVIREL.Suite.ViewModels;
using Zenlelio.WELVIREL.Suite.ViewModels.Helpers;
using Zenlelio.WELVIREL.UI;
using Xunit;

namespace Suite.Tests.ViewModels;

public class ViewModelRulesTests
{
    /// <summary>
    /// The display version is trimmed and put in parentheses, dropped when it is only whitespace,
    /// and ignored for SoftwareType.Suite.
    /// </summary>
    [Theory]
    [InlineData("1.2.0", " SP1 ", SoftwareType.Application, "1.2.0 (SP1)")]
    [InlineData("1.2.0", "  ", SoftwareType.Application, "1.2.0")]
    [InlineData("1.2.0", "SP1", SoftwareType.Suite, "1.2.0")]
    public void VersionStringShowsTheDisplayVersionExceptForTheSuite(string version, string displayVersion, SoftwareType type, string expected)
    {
        Assert.Equal(expected, SoftwareVersionDisplayHelper.CreateVersionString(version, displayVersion, type));
    }

    /// <summary>
    /// With bounds 1 to 65535, both 0 and 70000 fail. 0 passes only when IgnoreEmptyValues is set,
    /// so the rule then treats 0 as an empty value.
    /// </summary>
    [Theory]
    [InlineData(1, false, true)]
    [InlineData(65535, false, true)]
    [InlineData(0, false, false)]
    [InlineData(70000, false, false)]
    [InlineData(0, true, true)]
    public void ProxyPortRuleAcceptsOnlyThePortRange(int port, bool ignoreEmptyValues, bool valid)
    {
        var rule = new ValidationViewModel.UnsignedShortIntegerValidationRule(65535, 1) { IgnoreEmptyValues = ignoreEmptyValues };

        Assert.Equal(valid, rule.Validate(port).IsValid);
    }

    [Fact]
    public void RequestFilePanelFromTheContainerOpensTheExplorerOnTheWrittenFile()
    {
        var launcher = Substitute.For<IDefaultApplicationLauncherServiceContract>();
        using var container = new CompositionContainer(new TypeCatalog(typeof(GenerateRequestFileSecondaryContentViewModel)));
        container.ComposeExportedValue(launcher);

        // The panel is exported as object under the contract name the attribute derives from its
        // UI contract, so it is looked up by that name rather than by type.
        var panel = (IGenerateRequestFileSecondaryContentUiContract)container.GetExportedValue<object>(ViewModelExportAttribute.GetViewModelContractName(typeof(IGenerateRequestFileSecondaryContentUiContract)));
        ((ILazyInitialization<(string, string)>)panel).LazyInitialize(("exports", "ActivationRequest_20250101_140509.json"));
        // LazyInitialize took the folder first and the file name second; the command opens the
        // explorer on them.
        panel.GoToFileCommand.Execute(null);

        // The expected path is built with Path.Combine, so the separator is the platform's.
        launcher.Received(1).OpenWindowsExplorer(Path.Combine("exports", "ActivationRequest_20250101_140509.json"));
    }

    /// <summary>
    /// Carries only the step group, which is all the filters read.
    /// </summary>
    private sealed record GroupedStep(StepGroup StepGroup);

    /// <summary>
    /// The main window's step lists as MainViewModel.PrimaryItems and SecondaryItems build them over its Items (the
    /// view model itself does not load on Linux, nor does any IStep: IStep.BadgeVisibility is a WPF type, so the steps
    /// here are of a type of their own). The login (StartPage) and licence (Management) steps go with the secondary
    /// steps, final steps in neither list.
    /// </summary>
    [Fact]
    public void MainWindowStepListsHoldOnlyTheStepsOfTheirGroup()
    {
        var mainThread = Substitute.For<IMainThreadServiceContract>();
        // CheckAccessAndInvoke runs its action at once on the calling thread.
        mainThread.When(service => service.CheckAccessAndInvoke(Arg.Any<Action>(), Arg.Any<MainThreadPriority>())).Do(call => call.Arg<Action>()());
        // Indices 0 to 5 hold Both, StartPage, ALL, Management, Secondary and Final; the
        // assertions below pick from these.
        var items = new ThreadSafeObservableCollection<GroupedStep>(new[] { StepGroup.Both, StepGroup.StartPage, StepGroup.ALL, StepGroup.Management, StepGroup.Secondary, StepGroup.Final }
            .Select(group => new GroupedStep(group)));

        IEnumerable<GroupedStep> List(Predicate<GroupedStep> filter)
        {
            // Each call builds its own synchronizer, so the two lists are filtered independently
            // over the same items.
            var synchronizer = new CollectionSynchronizationHelper<GroupedStep, GroupedStep>(mainThread, Substitute.For<IUIWeakEventListenerServiceExt>(), secondCollectionFilter: filter);
            synchronizer.SecondCollection = new ThreadSafeObservableCollection<GroupedStep>();
            synchronizer.FirstCollection = items;
            synchronizer.LockUpdateOfFirstCollection();
            return synchronizer.SecondCollection;
        }

        // Only Both and ALL reach the primary list. StartPage and Management are kept out by the
        // Secondary test, because the next assertion shows they compare equal to Secondary.
        Assert.Equal([items[0], items[2]], List(step => step.StepGroup is not StepGroup.Secondary and not StepGroup.Final));
        // The == Secondary filter selects StartPage, Management and Secondary, while Final lands
        // in neither list.
        Assert.Equal([items[1], items[3], items[4]], List(step => step.StepGroup == StepGroup.Secondary));
    }
}
