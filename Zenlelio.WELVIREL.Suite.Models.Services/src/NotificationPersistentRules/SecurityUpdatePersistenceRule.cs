/*
 * Persistence rule that keeps a notification while an installed software with the given name and
 * major version offers a minor update to the target version. The first ShouldPersist call resolves
 * the services and subscribes to IsRefreshing changes on the software data service. Whenever a
 * refresh ends, the notification service re-evaluates its persistence rules against the refreshed
 * software list.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.Models.Services.NotificationPersistentRules;

[SuppressMessage("ReSharper", "NotAccessedField.Local")]
internal class SecurityUpdatePersistenceRule : NotificationPersistenceRule
{
    #region Methods

    #region Overrides of NotificationPersistenceRule

    /// <inheritdoc />
    public override bool ShouldPersist(IExtendedNotification notification, ISimpleComponentModelServiceContract simpleComponentModelService)
    {
        ArgumentNullException.ThrowIfNull(notification);
        ArgumentNullException.ThrowIfNull(simpleComponentModelService);
        ArgumentNullException.ThrowIfNull(Data);

        (string softwareName, string majorVersion, Version targetVersion) = ((string softwareName, string majorVersion, Version targetVersion))Data;
        // Data must hold a (string, string, Version) tuple, or the cast above throws
        // InvalidCastException. Blank names or a null target version throw here.
        ArgumentException.ThrowIfNullOrWhiteSpace(softwareName);
        ArgumentException.ThrowIfNullOrWhiteSpace(majorVersion);
        ArgumentNullException.ThrowIfNull(targetVersion);

        // The service references and the event subscription are set up once per rule instance and
        // kept in the fields below.
        if (!_IsInitialized)
        {
            _SoftwareDataService = simpleComponentModelService.GetExportedValue<ISoftwareDataServiceContract>();
            _NotificationService = simpleComponentModelService.GetExportedValue<INotificationServiceExContract>();
            _WeakEventListenerService = simpleComponentModelService.GetExportedValue<IUIWeakEventListenerService>();
            _WeakPropertyEventListener = _WeakEventListenerService.CreateWeakPropertyEventListener();
            _WeakPropertyEventListener.Register(_SoftwareDataService, nameof(ISoftwareDataServiceContract.IsRefreshing));
            _WeakPropertyEventListener.PropertyChanged += (_, _) =>
            {
                if (!_SoftwareDataService.IsRefreshing)
                {
                    _NotificationService.RefreshPersistenceRules();
                }
            };

            _IsInitialized = true;
        }

        ISoftware software = _SoftwareDataService.SoftwareList.FirstOrDefault(s => s.Name == softwareName && s.MajorVersion == majorVersion && s.IsInstalled);
        // Name and major version use ordinal string equality. For example, with majorVersion "5"
        // and target 5.2.1, the rule persists only while that installed entry reports a minor
        // update of exactly 5.2.1; a null MinorUpdate gives false.
        return software is not null && software.MinorUpdate?.Version == targetVersion;
    }
    #endregion

    #endregion

    #region Fields

    private bool _IsInitialized;
    private ISoftwareDataServiceContract _SoftwareDataService;
    private INotificationServiceExContract _NotificationService;
    private IUIWeakEventListenerService _WeakEventListenerService;
    private IUIWeakPropertyEventListener _WeakPropertyEventListener;

    #endregion
}
