namespace Zenlelio.WELVIREL.Suite.Common.Helpers
{
    /// <summary>
    /// Defines the interface for customizing a SimpleComponentModelContainer.
    /// </summary>
    public interface ISimpleComponentModelContainerFactoryModifier
    {
        /// <summary>
        /// Adds or replaces all instances of the given contract type T with the given instance.
        /// </summary>
        ISimpleComponentModelContainerFactoryModifier AddOrReplaceWithSharedValue<TContract>(TContract instance) where TContract : class;

        /// <summary>
        /// Adds or replaces all instances of the given contract type T with a new instance of the given type.
        /// </summary>
        ISimpleComponentModelContainerFactoryModifier AddOrReplaceWithExportedPart<TContract, TNewPart>()
            where TContract : class
            where TNewPart : class, TContract;

        /// <summary>
        /// Excludes a contract from the container.
        /// </summary>
        ISimpleComponentModelContainerFactoryModifier ExcludeContract<TContract>();

        /// <summary>
        /// Excludes a contract type from the container.
        /// </summary>
        ISimpleComponentModelContainerFactoryModifier ExcludeContract(Type contractType);

        /// <summary>
        /// Excludes a part from the container.
        /// </summary>
        ISimpleComponentModelContainerFactoryModifier ExcludePart<TPart>();

        /// <summary>
        /// Excludes a part type from the container.
        /// </summary>
        ISimpleComponentModelContainerFactoryModifier ExcludePart(Type partType);
    }
}
