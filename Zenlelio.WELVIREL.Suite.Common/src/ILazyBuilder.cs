namespace Zenlelio.WELVIREL.Suite.Common;

/// <summary>
/// A builder for creating lazily initialized objects.
/// </summary>
/// <typeparam name="TTarget">The type of the build target.</typeparam>
public interface ILazyBuilder<out TTarget>
{
    /// <summary>
    /// Adds a parameter for the lazy initialization to a tuple of parameters.
    /// </summary>
    /// <typeparam name="TParameter">The type of the parameter.</typeparam>
    /// <param name="parameter">The parameter to add.</param>
    ILazyBuilder<TTarget> AddLazyParameter<TParameter>(TParameter parameter);

    /// <summary>
    /// Performs a lazy initialization of the build target.
    /// </summary>
    TTarget LazyInitialize();
}
