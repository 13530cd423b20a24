/*
 * Root contract that raises property-changed notifications and holds a RootDataSet with its
 * comparer factory; both are replaced together through SetDataAsync, next to a SetDataTask
 * property. It exposes public software and project file associations as read-only observable
 * collections. It can also reset configurations and associations and log favorites telemetry by
 * event id. Its async calls fetch a legacy add-on, preserve local release notes, and find or save
 * a project file association; a lookup may return null.
 */
using Microsoft.Extensions.Logging;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Data
{
    internal interface IRootExternal : INotifyPropertyChanged
    {
        RootDataSet Data { get; }
        IDataComparerFactory DataComparerFactory { get; }

        Task SetDataAsync(RootDataSet data, IDataComparerFactory dataComparerFactory);

        Task<ISoftwareApp> GetLegacyInspectAddOnAsync(String addOnFile);

        Task SetDataTask { get; }

        IReadOnlyObservableCollection<ISoftware> PublicSoftwareList { get; }

        void ResetConfigurations();
        void ResetProjectFileAssociations();

        IReadOnlyObservableCollection<IProjectFileAssociation> ProjectFileAssociationList { get; }

        void LogFavoritesTelemetry(EventId eventId);

        Task PreserveLocalReleaseNotesAsync(String softwareName, String majorVersion, String version);
        Task<IProjectFileAssociation?> GetProjectFileAssociationAsync(String projectFilePath);
        Task SaveProjectFileAssociationsAsync(String filePath, String softwareName, String majorVersion, String id, String displayName);
    }
}
