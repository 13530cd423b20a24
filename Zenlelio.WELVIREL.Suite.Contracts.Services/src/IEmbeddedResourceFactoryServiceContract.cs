/*
 * Opens a manifest resource stream located by a type and a resource name.
 */
using System.IO;
using System;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface IEmbeddedResourceFactoryServiceContract
    {
        Stream CreateManifestResourceStream(Type resourceType, string resourceName);
    }
}
