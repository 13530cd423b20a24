using System.Runtime.CompilerServices;

namespace Zenlelio.WELVIREL.Suite.Common;

/// <summary>
/// An interface for lazy initialized object.
/// When <see cref="LazyInitialize(TTuple)"/> is called and "IsInitialized" is not "False", the initialization is skipped.
/// The usage of a class which implements this interface, is always: create -> initialize lazy -> use
/// The advantage is that the initialization is only done once and therefore may not be called with another object like in a decorator pattern.
/// </summary>
/// <typeparam name="TTuple">A tuple instance with all parameters necessary for the initialization.</typeparam>
public interface ILazyInitialization<in TTuple>
    where TTuple : ITuple
{
    /// <summary>
    /// Gets a flag indicating if the object is already initialized.
    /// </summary>
    bool IsInitialized { get; }

    /// <summary>
    /// An explicit initialization.
    /// </summary>
    void LazyInitialize(TTuple parameters);
}
