using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using NSubstitute;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.UiContracts;
using Zenlelio.WELVIREL.Suite.ViewModels.Services;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;
using Zenlelio.WELVIREL.Suite.ViewModels;
using Zenlelio.WELVIREL.Suite.ViewModels.Helpers;
using Xunit;

namespace Suite.Tests.ViewModels;

public class ViewModelRulesTests
{
    [Theory]
    [InlineData("1.2.0", " SP1 ", SoftwareType.Application, "1.2.0 (SP1)")]
    [InlineData("1.2.0", "  ", SoftwareType.Application, "1.2.0")]
    [InlineData("1.2.0", "SP1", SoftwareType.Suite, "1.2.0")]
    public void VersionStringShowsTheDisplayVersionExceptForTheSuite(string version, string displayVersion, SoftwareType type, string expected)
    {
        Assert.Equal(expected, SoftwareVersionDisplayHelper.CreateVersionString(version, displayVersion, type));
    }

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

        var panel = (IGenerateRequestFileSecondaryContentUiContract)container.GetExportedValue<object>(ViewModelExportAttribute.GetViewModelContractName(typeof(IGenerateRequestFileSecondaryContentUiContract)));
        ((ILazyInitialization<(string, string)>)panel).LazyInitialize(("exports", "ActivationRequest_20250101_140509.json"));
        panel.GoToFileCommand.Execute(null);

        launcher.Received(1).OpenWindowsExplorer(Path.Combine("exports", "ActivationRequest_20250101_140509.json"));
    }
}
