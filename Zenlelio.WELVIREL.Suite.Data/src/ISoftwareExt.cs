/*
 * Extends a software item with its parent root, installation files, installer display name,
 * registry version text and solutions. It also returns the raw content of its installation files,
 * dependencies and software data. GetProductsConfigurations returns tuples of a configuration id
 * and display name, each paired with a collection of product ids.
 */
using System;
using System.Collections.Generic;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Data
{
    internal interface ISoftwareExt : ISoftware
    {
        IRootInternal ParentRoot { get; }

        IInstallationFilesExt InstallationFiles { get; }

        String InstallerDisplayName { get; }

        String VersionInformationInRegistry { get; }

        IReadOnlyObservableCollection<ISolutionExt> Solutions { get; }

        String GetInstallationFilesRawContent();
        String GetDependenciesRawContent();
        String GetSoftwareRawContent();

        IReadOnlyCollection<(String ConfigurationId, String ConfigurationDisplayName, IReadOnlyCollection<String> ProductIdCollection)> GetProductsConfigurations();
    }
}
