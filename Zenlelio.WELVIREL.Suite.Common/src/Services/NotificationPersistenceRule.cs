/*
 * Decides per notification whether it should persist, with free-form tuple Data for derived rules.
 */
using System.Runtime.CompilerServices;

namespace Zenlelio.WELVIREL.Suite.Common.Services;

public abstract class NotificationPersistenceRule
{
    public ITuple Data { get; set; }
    public abstract bool ShouldPersist(IExtendedNotification notification, ISimpleComponentModelServiceContract simpleComponentModelService);
}
