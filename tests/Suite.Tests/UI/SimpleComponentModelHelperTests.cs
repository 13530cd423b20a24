/*
 * Checks that SimpleComponentModelHelper.Instance is built from the container that
 * CompositionContainerInitialiser returns, here a catalog with one plain export and one view-model
 * export. The shared collection keeps this test from running alongside others that set the same
 * static initialiser. The finally block disposes the instance.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using Xunit;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Suite.Tests.UI;

public interface ITestService { }

[Export(typeof(ITestService))]
public class TestService : ITestService { }

public interface ITestUiContract { }

[ViewModelExport(typeof(ITestUiContract))]
public class TestViewModel : ITestUiContract { }

[Collection(nameof(SimpleComponentModelHelper))]
public class SimpleComponentModelHelperTests
{
    [Fact]
    public void Instance_HandsOutExportsAndViewModels_OfTheContainerSetByTheInitialiser()
    {
        SimpleComponentModelHelper.CompositionContainerInitialiser =
            () => new CompositionContainer(new TypeCatalog(typeof(TestService), typeof(TestViewModel)));
        try
        {
            var helper = SimpleComponentModelHelper.Instance;

            Assert.IsType<TestService>(helper.ExportProvider.GetExportedValue<ITestService>());
            Assert.IsType<TestViewModel>(helper.GetContractedViewModel<ITestUiContract>());

            // A replaceable value stands alone: the second export takes the first one's place.
            helper.ExportReplaceableValue<IComparable>(1);
            helper.ExportReplaceableValue<IComparable>(2);
            // An expected value of 2 shows that the second export replaced the first. Two exports
            // of IComparable would make MEF's GetExportedValue throw instead.
            Assert.Equal(2, helper.ExportProvider.GetExportedValue<IComparable>());
        }
        finally
        {
            SimpleComponentModelHelper.Instance.Dispose();
        }
    }
}
