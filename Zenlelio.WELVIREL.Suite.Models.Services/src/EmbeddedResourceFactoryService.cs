using System;
using System.ComponentModel.Composition;
using System.IO;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

/// <summary>
///     Provides a service to create embedded resource streams from the assembly of a given type.
/// </summary>
/// <remarks>
///     This service implements the <see cref="IEmbeddedResourceFactoryServiceContract" /> interface,
///     allowing for the creation of streams to access embedded resources within an assembly.
///     It simplifies the process of accessing resources embedded in the assembly by specifying
///     the type of the resource and its name.
/// </remarks>
/// <exception cref="System.ArgumentNullException">
///     Thrown when the <c>resourceType</c> parameter is null in the
///     <see cref="CreateManifestResourceStream" /> method.
/// </exception>
[Export(typeof(IEmbeddedResourceFactoryServiceContract))]
internal class EmbeddedResourceFactoryService : IEmbeddedResourceFactoryServiceContract
{
    /// <summary>
    ///     Creates a stream to the specified embedded resource.
    /// </summary>
    /// <param name="resourceType">The type to access the embedded resource.</param>
    /// <param name="resourceName">The name of the embedded resource.</param>
    /// <returns>The stream to the embedded resource.</returns>
    public Stream? CreateManifestResourceStream(Type resourceType, string resourceName)
    {
        // A null resourceName is left to GetManifestResourceStream; a missing resource gives null,
        // not an exception.
        ArgumentNullException.ThrowIfNull(resourceType);
        return resourceType.Assembly.GetManifestResourceStream(resourceName);
    }
}
