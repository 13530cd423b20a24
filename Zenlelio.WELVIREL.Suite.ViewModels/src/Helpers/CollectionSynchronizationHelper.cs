/*
 * Ties the collection synchronization base to the main-thread service, so updates between the two
 * item types are dispatched on the main thread at input priority. Converters and filters are
 * optional and pass straight through to the base.
 */
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.ViewModels.Helpers;

internal class CollectionSynchronizationHelper<TFirstCollectionItem, TSecondCollectionItem>
    : UICollectionSynchronization<TFirstCollectionItem, TSecondCollectionItem>
{
    /// <summary>
    /// If mainThreadService is null, the dispatch lambda runs nothing, so forwarded actions are
    /// dropped instead of being run inline.
    /// </summary>
    public CollectionSynchronizationHelper(IMainThreadServiceContract? mainThreadService,
                                           IUIWeakEventListenerServiceExt weakEventListenerService,
                                           Func<TFirstCollectionItem, TSecondCollectionItem>? firstToSecond = default,
                                           Func<TSecondCollectionItem, TFirstCollectionItem>? secondToFirst = default,
                                           Predicate<TFirstCollectionItem>? firstCollectionFilter = default,
                                           Predicate<TSecondCollectionItem>? secondCollectionFilter = default)
        : base(action => mainThreadService?.CheckAccessAndInvoke(action, Common.MainThreadPriority.Input), firstToSecond, secondToFirst, firstCollectionFilter, secondCollectionFilter, weakEventListenerService)
    {
    }
}
