/*
 * Root contract that software items reach through ParentRoot. It lists software and configurations
 * as read-only observable collections and offers async create, update and delete for
 * configurations, where delete reports a Boolean. It also finds legacy add-ons for a software item
 * and reads local release notes as raw bytes. It resolves an icon as an Enum value, deletes a
 * project file association with a Boolean result, and exposes SetDataTask.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Data
{
    internal interface IRootInternal : INotifyPropertyChanged
    {
        Task<IReadOnlyList<ISoftwareApp>> GetLegacyInspectAddOnsAsync(ISoftware forSoftware);

        IReadOnlyObservableCollection<ISoftware> SoftwareList { get; }
        IReadOnlyObservableCollection<ConfigurationDataConfiguration> ConfigurationList { get; }

        Task CreateConfigurationAsync(ConfigurationDataConfiguration configuration);
        Task UpdateConfigurationAsync(ConfigurationDataConfiguration configuration);
        Task<Boolean> DeleteConfigurationAsync(String softwareName, String majorVersion, String configurationId);
        Task<IReadOnlyList<Byte>> GetLocalReleaseNotesRawContentAsync(String softwareName, String majorVersion, String version, String fileName);
        Enum GetIcon(String softwareName, String majorVersion, String version, String fileName);
        Task<bool> DeleteProjectFileAssociationAsync(string projectFilePath);

        Task SetDataTask { get; }
    }
}
