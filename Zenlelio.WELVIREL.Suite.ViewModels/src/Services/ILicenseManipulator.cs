using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Services;

/// <summary>
/// Base interface for a license manipulator.
/// Components implementing this interface will be able to provide a module-specific upload
/// </summary>
internal interface ILicenseManipulator
{
    /// <summary>
    /// Gets the collection of activatables to manipulate.
    /// </summary>
    /// <returns>The collection of activatables to manipulate.</returns>
    IReadOnlyList<Activatable> GetActivatableItems();

    /// <summary>
    /// Applies the manipulated activatables to the provider.
    /// </summary>
    /// <returns>Async task</returns>
    Task<bool> ManipulateAsync();
}
