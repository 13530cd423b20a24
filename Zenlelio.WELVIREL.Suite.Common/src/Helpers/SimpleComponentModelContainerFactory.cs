using System.Diagnostics.CodeAnalysis;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.ComponentModel.Composition.ReflectionModel;
using System.IO;
using System.Reflection;

using Tuple = System.Tuple;
using System.Runtime.CompilerServices;

namespace Zenlelio.WELVIREL.Suite.Common.Helpers;

/// <summary>
/// Factory for creating customized <see cref="CompositionContainer" /> instances
/// based on application assemblies and optional contract/part replacements.
/// </summary>
/// <remarks>
/// Replacement policy:
/// <list type="bullet">
/// <item>A contract may have at most one active exporting part after replacements are applied.</item>
/// <item>If a contract has more than one exporting part, replacement fails and
/// the factory returns a function that throws <see cref="InvalidOperationException"/>.</item>
/// <item>Shared-value replacements are intended only for contracts whose original MEF part is shared,
/// such as <see cref="CreationPolicy.Any"/> or <see cref="CreationPolicy.Shared"/>.</item>
/// </list>
/// </remarks>
[ExcludeFromCodeCoverage] // MEF is rather difficult to unit test - anyway this seems to work
internal sealed class SimpleComponentModelContainerFactory : ISimpleComponentModelContainerFactoryModifier
{
    /// <summary>
    /// Assembly lists and configuration dictionaries are only read when the returned function runs,
    /// so changes made after Create are still seen by later calls of that function.
    /// </summary>
    private readonly List<Assembly> _Assemblies = new();
    private readonly List<string> _AssemblyPaths = new();
    private readonly Dictionary<Type, object> _SharedValueInstances = new();
    private readonly Dictionary<Type, Type> _NewPartTypes = new();
    private readonly HashSet<Type> _ExplicitlyExcludedContractTypes = new();
    private readonly HashSet<Type> _ExplicitlyExcludedPartTypes = new();

    /// <summary>
    /// Adds a Suite module assembly to the composition catalog.
    /// </summary>
    /// <param name="module">The module to add.</param>
    /// <returns>The same factory instance.</returns>
    /// <exception cref="FileNotFoundException">The requested module assembly could not be found.</exception>
    public SimpleComponentModelContainerFactory AddModule(SuiteModuleName module)
    {
        // https://learn.microsoft.com/de-de/dotnet/api/system.appdomain.assemblyresolve?view=net-6.0
        string assemblyPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"{module.ToString()}.dll");
        // The module is looked up only next to the application base directory, so a module that is
        // not deployed there fails here rather than at composition time.
        if (!File.Exists(assemblyPath))
        {
            throw new FileNotFoundException($"Module {assemblyPath} is not found", assemblyPath);
        }

        // Duplicate paths are kept here and removed case-insensitively when the catalog is built.
        _AssemblyPaths.Add(assemblyPath);
        return this;
    }

    /// <summary>
    /// Adds an already loaded assembly to the composition catalog.
    /// </summary>
    public SimpleComponentModelContainerFactory AddAssembly(Assembly assembly)
    {
        _Assemblies.Add(assembly);
        return this;
    }

    /// <summary>
    /// Adds an exported shared value for a contract that is otherwise unavailable
    /// or that should be overridden by an application-specific implementation.
    /// </summary>
    /// <remarks>
    /// The supplied instance is exported with <see cref="CreationPolicy.Shared"/>.
    /// Use this method for contracts that are normally supplied by shared MEF instances,
    /// such as services exported with <see cref="CreationPolicy.Any"/> or
    /// <see cref="CreationPolicy.Shared"/>.
    ///
    /// Do not use this method to override contracts supplied by
    /// <see cref="CreationPolicy.NonShared"/> parts. Use
    /// <see cref="AddOrReplaceWithExportedPart{TContract,TNewPart}"/> instead.
    /// </remarks>
    public SimpleComponentModelContainerFactory AddOrReplaceWithSharedValue<TContract>(
        TContract instance)
        where TContract : class
    {
        ArgumentNullException.ThrowIfNull(instance);

        Type contractType = typeof(TContract);

        // Each contract may carry only one add-or-replace rule, whether it is a shared value or a
        // new part; a second call for the same contract throws.
        EnsureContractNotAlreadyAddedOrReplaced(contractType);

        _SharedValueInstances[contractType] = instance;

        return this;
    }

    /// <summary>
    /// Replaces all exporting parts of a contract by a new MEF part.
    /// </summary>
    /// <remarks>
    /// The original exporting parts are completely replaced. This also applies to
    /// <see cref="CreationPolicy.NonShared"/> parts. The replacement part must declare
    /// the same creation policy as the original part for that contract.
    /// </remarks>
    public SimpleComponentModelContainerFactory AddOrReplaceWithExportedPart<TContract, TNewPart>()
        where TContract : class
        where TNewPart : class, TContract
    {
        Type contractType = typeof(TContract);
        Type newPartType = typeof(TNewPart);

        EnsureContractNotAlreadyAddedOrReplaced(contractType);

        // This is checked eagerly because a part that does not export the contract would leave the
        // contract without any exporter once the original parts are excluded.
        if (!AttributedModelServices.Exports(GetSinglePartDefinition(newPartType), contractType))
        {
            throw new InvalidOperationException(
                $"Type '{newPartType.FullName}' does not export contract '{contractType.FullName}'. " +
                $"Add [Export(typeof({contractType.Name}))] to the new part.");
        }

        // Several contracts may map to the same new part type; the type catalog later receives
        // each type only once.
        _NewPartTypes[contractType] = newPartType;

        return this;
    }

    /// <summary>
    /// Explicitly removes the contract itself and all parts exporting it.
    /// </summary>
    /// <remarks>
    /// Replacement and shared-value instances are not automatically excluded.
    /// That is important because contracts without predecessors are added instead.
    /// </remarks>
    public SimpleComponentModelContainerFactory ExcludeContract<TContract>()
    {
        // Excluding a contract does not remove a shared value or replacement part registered for
        // it, so both calls together still leave that replacement active.
        _ExplicitlyExcludedContractTypes.Add(typeof(TContract));
        return this;
    }

    /// <summary>
    /// Explicitly removes the contract itself and all parts exporting it.
    /// </summary>
    /// <remarks>
    /// Replacement and shared-value instances are not automatically excluded.
    /// That is important because contracts without predecessors are added instead.
    /// </remarks>
    public SimpleComponentModelContainerFactory ExcludeContract(Type contractType)
    {
        ArgumentNullException.ThrowIfNull(contractType);

        _ExplicitlyExcludedContractTypes.Add(contractType);
        return this;
    }

    /// <summary>
    /// Excludes a specific MEF part from the combined base catalog.
    /// </summary>
    /// <remarks>
    /// Replacement and shared-value instances are not automatically excluded.
    /// Exclude a part only when it must not be composed at all.
    /// </remarks>
    public SimpleComponentModelContainerFactory ExcludePart<TPart>()
    {
        _ExplicitlyExcludedPartTypes.Add(typeof(TPart));
        return this;
    }

    /// <summary>
    /// Excludes a specific MEF part from the combined base catalog.
    /// </summary>
    /// <remarks>
    /// Replacement and shared-value instances are not automatically excluded.
    /// Exclude a part only when it must not be composed at all.
    /// </remarks>
    public SimpleComponentModelContainerFactory ExcludePart(Type partType)
    {
        ArgumentNullException.ThrowIfNull(partType);

        _ExplicitlyExcludedPartTypes.Add(partType);
        return this;
    }

    /// <summary>
    /// Creates a factory function that lazily composes a container upon first invocation.
    /// </summary>
    /// <remarks>
    /// Replacement configuration is validated when the function is invoked. Validation errors
    /// are therefore reported as the function failure returned to the caller.
    /// </remarks>
    /// <param name="options">The composition options of the created container.</param>
    public Func<CompositionContainer> Create(
        CompositionOptions options = CompositionOptions.DisableSilentRejection | CompositionOptions.IsThreadSafe)
    {
        // Module paths and loaded assemblies both count; a factory with neither throws.
        if (_AssemblyPaths.Count == 0 && _Assemblies.Count == 0)
        {
            throw new InvalidOperationException("No assemblies were added to the MEF factory.");
        }

        // Every call of the returned function builds a new catalog and container, and validation
        // errors surface on each call, not from Create.
        return () => CreateContainer(options);
    }

    /// <summary>
    /// Creates a configured <see cref="CompositionContainer" />.
    /// </summary>
    private CompositionContainer CreateContainer(CompositionOptions options)
    {
        AggregateCatalog baseCatalog = BuildBaseCatalog();

        // Validation runs against the unfiltered catalog, so original exporters are still visible
        // when their policy is compared with the replacement.
        ValidateNewPartConfiguration(baseCatalog);

        // Exclusion is by part type, so every export of an excluded part disappears, including
        // exports of contracts that were not replaced.
        HashSet<Type> excludedPartTypes = ResolveExcludedPartTypes(baseCatalog);

        FilteredCatalog filteredCatalog = new(
            baseCatalog,
            part => !excludedPartTypes.Contains(GetPartType(part)));

        AggregateCatalog resultingCatalog = new();
        resultingCatalog.Catalogs.Add(filteredCatalog);

        // Replacement parts are added outside the filter, so exclusions never remove them even
        // when they also export an excluded contract.
        if (_NewPartTypes.Count > 0)
        {
            Type[] replacementPartTypes = _NewPartTypes
                .Values
                .Distinct()
                .ToArray();

            resultingCatalog.Catalogs.Add(new TypeCatalog(replacementPartTypes));
        }

        CompositionContainer container = new(
            resultingCatalog,
            options);

        // Shared values are composed after the container exists; a part that imports one of these
        // contracts fails only when it is resolved, not while the catalogs are built.
        ComposeSharedValueInstances(container);

        return container;
    }

    /// <summary>
    /// Creates the combined base assembly and type catalog.
    /// </summary>
    private AggregateCatalog BuildBaseCatalog()
    {
        AggregateCatalog catalog = new();

        // Paths are compared case-insensitively, so "A.dll" and "a.dll" load a single catalog.
        foreach (string assemblyPath in _AssemblyPaths.Distinct(StringComparer.OrdinalIgnoreCase))
        {
            catalog.Catalogs.Add(new AssemblyCatalog(assemblyPath));
        }

        foreach (Assembly assembly in _Assemblies.Distinct())
        {
            catalog.Catalogs.Add(new AssemblyCatalog(assembly));
        }

        return catalog;
    }

    /// <summary>
    /// Validates configurations that can be checked before creating the container.
    /// </summary>
    private void ValidateNewPartConfiguration(ComposablePartCatalog baseCatalog)
    {
        // Old part contracts must have at most one original exporter.
        foreach (Type replacedContractType in GetAllReplacedContracts())
        {
            List<ComposablePartDefinition> exportingParts = GetExportingParts(
                baseCatalog,
                replacedContractType);

            // Zero exporters is allowed and means the contract is simply added; two or more make
            // the replacement ambiguous.
            if (exportingParts.Count > 1)
            {
                string partTypes = string.Join(
                    ", ",
                    exportingParts.Select(p => GetPartType(p).FullName));

                throw new InvalidOperationException(
                    $"Contract '{replacedContractType.FullName}' is exported by multiple parts: {partTypes}. " +
                    $"This factory supports only 1:1 contract replacement or add-if-missing behavior.");
            }
        }

        // Shared-value replacements cannot replace non-shared contracts.
        foreach (var (contractType, _) in _SharedValueInstances)
        {
            List<ComposablePartDefinition> exportingParts = GetExportingParts(baseCatalog, contractType);

            // With no original exporter the shared value is a pure addition and needs no policy
            // check.
            if (exportingParts.Count > 0)
            {
                // The first-pass check above guarantees there is at most one exporter at this
                // point.
                ComposablePartDefinition originalPart = exportingParts[0];
                CreationPolicy? originalPolicy = GetDeclaredCreationPolicy(originalPart);

                if (originalPolicy == CreationPolicy.NonShared)
                {
                    throw new InvalidOperationException(
                        $"Contract '{contractType.FullName}' is exported by a NonShared part " +
                        $"('{GetPartType(originalPart).FullName}'). " +
                        $"Use ReplaceWithExportedPart<,>() instead of ReplaceWithSharedValue().");
                }
            }
        }

        // A replacing part must have the same declared creation policy as the original part.
        foreach (var (contractType, newPartType) in _NewPartTypes)
        {
            List<ComposablePartDefinition> originalParts = GetExportingParts(
                baseCatalog,
                contractType);

            // A new part for a contract without an original exporter is an addition, so there is
            // no policy to match.
            if (originalParts.Count == 0)
            {
                continue;
            }

            ComposablePartDefinition originalPart = originalParts[0];
            ComposablePartDefinition replacementPart = GetSinglePartDefinition(newPartType);

            CreationPolicy? originalPolicy = GetDeclaredCreationPolicy(originalPart);
            CreationPolicy? replacementPolicy = GetDeclaredCreationPolicy(replacementPart);

            // CreationPolicy.Any and Shared count as different here; an undeclared policy is read
            // as Any on both sides.
            if (originalPolicy != replacementPolicy)
            {
                throw new InvalidOperationException(
                    $"CreationPolicy mismatch for contract '{contractType.FullName}'. " +
                    $"Original part '{GetPartType(originalPart).FullName}' declares '{originalPolicy}', " +
                    $"replacement part '{newPartType.FullName}' declares '{replacementPolicy}'.");
            }
        }
    }

    /// <summary>
    /// Resolves all parts that must be removed before composing the container.
    /// </summary>
    private HashSet<Type> ResolveExcludedPartTypes(ComposablePartCatalog baseCatalog)
    {
        // Copied so that repeated container creation does not grow the explicitly excluded set.
        HashSet<Type> excludedPartTypes = new(_ExplicitlyExcludedPartTypes);

        // Replaced contracts are treated as excluded, which removes every original exporter so
        // that only the replacement supplies the contract.
        Type[] excludedContractTypes = _ExplicitlyExcludedContractTypes
            .Concat(GetAllReplacedContracts())
            .Distinct()
            .ToArray();

        foreach (ComposablePartDefinition part in baseCatalog.Parts)
        {
            Type partType = GetPartType(part);

            bool exportsExcludedContract = excludedContractTypes.Any(
                contractType => AttributedModelServices.Exports(part, contractType));

            if (exportsExcludedContract)
            {
                excludedPartTypes.Add(partType);
            }
        }

        return excludedPartTypes;
    }

    /// <summary>
    /// Gets all contracts that are replaced either by a shared value or by a new exported part.
    /// </summary>
    private Type[] GetAllReplacedContracts()
    {
        return _SharedValueInstances.Keys.Concat(_NewPartTypes.Keys).Distinct().ToArray();
    }

    /// <summary>
    /// Composes all shared-value instances into the container.
    /// </summary>
    /// <remarks>
    /// This is deliberately done after container creation. That keeps the public entry
    /// point simple and still avoids exposing MEF's more awkward batch composition setup.
    /// </remarks>
    private void ComposeSharedValueInstances(CompositionContainer container)
    {
        if (_SharedValueInstances.Count == 0)
        {
            return;
        }

        CompositionBatch batch = new();

        foreach (var (contractType, instance) in _SharedValueInstances)
        {
            AddSharedValueExport(batch, contractType, instance);
        }

        container.Compose(batch);
    }

    /// <summary>
    /// Adds a shared MEF export for a prepared instance.
    /// </summary>
    private static void AddSharedValueExport(
        CompositionBatch batch,
        Type contractType,
        object instance)
    {
        ArgumentNullException.ThrowIfNull(batch);
        ArgumentNullException.ThrowIfNull(contractType);
        ArgumentNullException.ThrowIfNull(instance);

        // The generic method already enforces this type; the check protects entries that reach
        // this method some other way.
        if (!contractType.IsInstanceOfType(instance))
        {
            throw new InvalidOperationException(
                $"Instance of type '{instance.GetType().FullName}' does not implement '{contractType.FullName}'.");
        }

        string contractName = AttributedModelServices.GetContractName(contractType);

        // ExportTypeIdentity must match what MEF computes for importers of the contract type, or
        // typed imports will not match this export.
        Dictionary<string, object?> metadata = new(StringComparer.Ordinal)
        {
            ["ExportTypeIdentity"] = AttributedModelServices.GetTypeIdentity(contractType),

            // Explicit shared policy.
            ["System.ComponentModel.Composition.CreationPolicy"] = CreationPolicy.Shared,
        };

        batch.AddExport(
            new Export(contractName, metadata, () => instance));
    }

    /// <summary>
    /// Gets all exporting parts for a contract from a catalog.
    /// </summary>
    private static List<ComposablePartDefinition> GetExportingParts(
        ComposablePartCatalog catalog,
        Type contractType)
    {
        return catalog.Parts
            .Where(part => AttributedModelServices.Exports(part, contractType))
            .ToList();
    }

    /// <summary>
    /// Gets the single part definition for the supplied part type.
    /// </summary>
    private static ComposablePartDefinition GetSinglePartDefinition(Type partType)
    {
        ArgumentNullException.ThrowIfNull(partType);

        // A type that is not a MEF part, for example one without Export attributes, yields zero
        // parts and throws below.
        List<ComposablePartDefinition> parts = new TypeCatalog(new[] { partType }).Parts.ToList();

        if (parts.Count != 1)
        {
            throw new InvalidOperationException($"Type '{partType.FullName}' is not recognized by MEF as a single composable part.");
        }

        return parts[0];
    }

    /// <summary>
    /// Gets the declared MEF creation policy from part metadata.
    /// </summary>
    /// <remarks>
    /// MEF stores the declared creation policy as metadata item
    /// <c>"System.ComponentModel.Composition.CreationPolicy"</c> on a
    /// <see cref="ComposablePartDefinition"/>. Parts without this item are treated as
    /// <see cref="CreationPolicy.Any"/>.
    /// </remarks>
    private static CreationPolicy GetDeclaredCreationPolicy(ComposablePartDefinition part)
    {
        ArgumentNullException.ThrowIfNull(part);

        if (part.Metadata.TryGetValue(
            "System.ComponentModel.Composition.CreationPolicy",
            out object? policyMetadata) &&
            policyMetadata is CreationPolicy policy)
        {
            return policy;
        }

        return CreationPolicy.Any;
    }

    /// <summary>
    /// Gets the runtime type of a part definition.
    /// </summary>
    private static Type GetPartType(ComposablePartDefinition part)
    {
        ArgumentNullException.ThrowIfNull(part);

        Type? partType = ReflectionModelServices.GetPartType(part).Value;

        // Parts that do not come from the reflection model have no part type, which stops
        // composition.
        if (partType == null)
        {
            throw new InvalidOperationException("Could not resolve MEF part type.");
        }

        return partType;
    }

    /// <summary>
    /// Ensures a contract has only one registration/replacement rule.
    /// </summary>
    private void EnsureContractNotAlreadyAddedOrReplaced(Type contractType)
    {
        if (_SharedValueInstances.ContainsKey(contractType) ||
            _NewPartTypes.ContainsKey(contractType))
        {
            throw new InvalidOperationException(
                $"Contract '{contractType.FullName}' is already configured for adding or replacement.");
        }
    }

    ISimpleComponentModelContainerFactoryModifier ISimpleComponentModelContainerFactoryModifier
        .AddOrReplaceWithSharedValue<TContract>(
            TContract instance)
    {
        return AddOrReplaceWithSharedValue(instance);
    }

    ISimpleComponentModelContainerFactoryModifier ISimpleComponentModelContainerFactoryModifier
        .AddOrReplaceWithExportedPart<TContract, TNewPart>()
    {
        return AddOrReplaceWithExportedPart<TContract, TNewPart>();
    }

    ISimpleComponentModelContainerFactoryModifier ISimpleComponentModelContainerFactoryModifier
        .ExcludeContract<TContract>()
    {
        return ExcludeContract<TContract>();
    }

    ISimpleComponentModelContainerFactoryModifier ISimpleComponentModelContainerFactoryModifier
        .ExcludeContract(Type contractType)
    {
        return ExcludeContract(contractType);
    }

    ISimpleComponentModelContainerFactoryModifier ISimpleComponentModelContainerFactoryModifier
        .ExcludePart<TPart>()
    {
        return ExcludePart<TPart>();
    }

    ISimpleComponentModelContainerFactoryModifier ISimpleComponentModelContainerFactoryModifier
        .ExcludePart(Type partType)
    {
        return ExcludePart(partType);
    }
}
