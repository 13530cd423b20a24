/*
 * Checks how SimpleComponentModelContainerFactory swaps the part that exports a contract in the
 * SuiteCommon module. A shared value or another exported part can take its place, and the
 * container built by Create()() hands out that replacement. Create returns a delegate, so the test
 * expects composition to fail only when that delegate runs. The third test uses this to catch the
 * error that comes when this assembly adds TestRegistryPart as a second exporter.
 */
using System.ComponentModel.Composition;
using Microsoft.Extensions.Logging.Abstractions;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Xunit;

namespace Suite.Tests.Common;

/// <summary>
/// A second exporter of the registry contract that SuiteCommon's ReadOnlyRegistryService exports.
/// </summary>
[Export(typeof(IReadOnlyRegistryServiceContract))]
public sealed class TestRegistryPart() : ReadOnlyRegistryService(NullLoggerFactory.Instance, null, null, null, null, null, null);

public class ContainerFactoryTests
{
    /// <summary>
    /// Each test starts from a new factory holding only SuiteCommon, so replacements made in one
    /// test never reach another.
    /// </summary>
    private static SimpleComponentModelContainerFactory SuiteCommonModule() =>
        new SimpleComponentModelContainerFactory().AddModule(SuiteModuleName.SuiteCommon);

    [Fact]
    public void ModulePartIsReplacedBySharedValue()
    {
        var registry = InMemoryRegistry.Create();
        // Create() returns a function, and the second call builds the container that the using
        // disposes at the end.
        using var container = SuiteCommonModule().AddOrReplaceWithSharedValue<IReadOnlyRegistryServiceContract>(registry).Create()();

        // Assert.Same checks identity: the container must return the very instance that was given.
        Assert.Same(registry, container.GetExportedValue<IReadOnlyRegistryServiceContract>());
    }

    [Fact]
    public void ModulePartIsReplacedByExportedPart()
    {
        using var container = SuiteCommonModule().AddOrReplaceWithExportedPart<IReadOnlyRegistryServiceContract, TestRegistryPart>().Create()();

        // Assert.Single fails if the module's own part were still exported beside the replacement,
        // so this proves it was replaced rather than added.
        Assert.IsType<TestRegistryPart>(Assert.Single(container.GetExportedValues<IReadOnlyRegistryServiceContract>()));
    }

    [Fact]
    public void AmbiguousReplacementIsReported()
    {
        // Adding this assembly brings in TestRegistryPart, so two parts now export the contract to
        // be replaced.
        var create = SuiteCommonModule()
            .AddAssembly(typeof(ContainerFactoryTests).Assembly)
            .AddOrReplaceWithSharedValue<IReadOnlyRegistryServiceContract>(InMemoryRegistry.Create())
            .Create();

        // The error is expected from running the delegate, not from the Create() call that built
        // it.
        var error = Assert.Throws<InvalidOperationException>(() => create());
        Assert.Contains("exported by multiple parts", error.Message);
    }
}

public class EquatableDictionaryTests
{
    [Fact]
    public void DictionariesWithTheSamePairsInAnotherOrderAreEqual()
    {
        // Both arrays hold the same two pairs; only their order differs.
        KeyValuePair<string, int>[] pairs = [new("a", 1), new("b", 2)], otherOrder = [new("b", 2), new("a", 1)];

        // The == on the results must compare content, so insertion order cannot affect equality.
        Assert.True(pairs.ToEquatableDictionary() == otherOrder.ToEquatableDictionary());
        Assert.True(pairs.ToEquatableReadOnlyDictionary() == otherOrder.ToEquatableReadOnlyDictionary());
    }
}
