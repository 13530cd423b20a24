using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Suite.Tests.ViewModels;

public interface ITestPageUiContract { }

public interface ITestSubPageUiContract : ITestPageUiContract { }

[ViewModelExport(typeof(ITestPageUiContract))]
public class TestPage : ITestPageUiContract { }

[ViewModelExport(typeof(ITestSubPageUiContract))]
public class TestSubPage : ITestSubPageUiContract { }

/// <summary>
/// A settings page's Items are what the component model service gives for the page's own contract at the default
/// levels (SettingsStepItemViewModel.InitItems): the pages of its sub-contracts, not the page itself, which the start
/// would initialise without end. The real pages do not load on Linux (IExplorerAreaItem.BadgeVisibility is a WPF
/// type), so two pages of the same shape are exported here.
/// </summary>
[Collection(nameof(SimpleComponentModelHelper))]
public class SettingsPagesTests : IDisposable
{
    public SettingsPagesTests()
    {
        SimpleComponentModelHelper.CompositionContainerInitialiser = () =>
        {
            var container = new CompositionContainer(new TypeCatalog(typeof(SimpleComponentModelService), typeof(TestPage), typeof(TestSubPage)));
            container.ComposeExportedValue<ILoggerFactory>(NullLoggerFactory.Instance);
            return container;
        };
    }

    public void Dispose() => SimpleComponentModelHelper.Instance.Dispose();

    [Fact]
    public void APageItemsHoldItsSubPagesButNotThePageItself()
    {
        var services = SimpleComponentModelHelper.Instance.ExportProvider.GetExportedValue<ISimpleComponentModelServiceContract>();

        var items = services.GetContractedViewModelsWithException<ITestPageUiContract>();

        Assert.IsType<TestSubPage>(Assert.Single(items));
    }
}
