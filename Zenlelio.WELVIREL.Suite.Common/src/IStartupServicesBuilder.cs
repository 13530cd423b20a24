namespace Zenlelio.WELVIREL.Suite.Common;

/// <summary>
/// A builder interface for customizing services.
/// </summary>
public interface IStartupServicesBuilder
{
    /// <summary>
    /// Adds an exported shared value for a contract that is otherwise unavailable
    /// or that should be overridden by an application-specific implementation.
    /// </summary>
    /// <remarks>
    /// The supplied instance is exported with <see cref="CreationPolicy.Shared"/>.
    /// Use this method for contracts that are normally supplied by shared MEF instances,
    /// such as services exported with <see cref="CreationPolicy.Any"/> or
    /// <see cref="CreationPolicy.Shared"/>.
    /// </remarks>
    IStartupServicesBuilder AddOrReplaceWithSharedValue<TContract>(
        TContract instance)
        where TContract : class;

    /// <summary>
    /// Replaces all exporting parts of a contract by a new MEF part.
    /// </summary>
    /// <remarks>
    /// The original exporting parts are completely replaced. This also applies to
    /// <see cref="CreationPolicy.NonShared"/> parts. The replacement part must declare
    /// the same creation policy as the original part for that contract.
    /// </remarks>
    IStartupServicesBuilder AddOrReplaceWithExportedPart<TContract, TNewPart>()
        where TContract : class
        where TNewPart : class, TContract;

    /// <summary>
    /// Explicitly removes the contract itself and all parts exporting it.
    /// </summary>
    /// <remarks>
    /// Replacement and shared-value instances are not automatically excluded.
    /// That is important because contracts without predecessors are added instead.
    /// </remarks>
    IStartupServicesBuilder ExcludeContract<TContract>();

    /// <summary>
    /// Explicitly removes the contract itself and all parts exporting it.
    /// </summary>
    /// <remarks>
    /// Replacement and shared-value instances are not automatically excluded.
    /// That is important because contracts without predecessors are added instead.
    /// </remarks>
    IStartupServicesBuilder ExcludeContract(Type contractType);

    /// <summary>
    /// Excludes a specific MEF part from the combined base catalog.
    /// </summary>
    /// <remarks>
    /// Replacement and shared-value instances are not automatically excluded.
    /// Exclude a part only when it must not be composed at all.
    /// </remarks>
    IStartupServicesBuilder ExcludePart<TPart>();

    /// <summary>
    /// Excludes a specific MEF part from the combined base catalog.
    /// </summary>
    /// <remarks>
    /// Replacement and shared-value instances are not automatically excluded.
    /// Exclude a part only when it must not be composed at all.
    /// </remarks>
    IStartupServicesBuilder ExcludePart(Type partType);
}
