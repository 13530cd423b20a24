/*
 * Internal contract for keeping two collections, FirstCollection and SecondCollection, in step.
 * Updates of either collection or of both can be locked, and each one can then be unlocked on its
 * own. The combined unlock methods release both and then update the named collection. Changed
 * reports synchronization events, and IsObserveItemsPropertyChanged switches whether property
 * changes of the items are watched.
 */
using System.Collections;

namespace Zenlelio.WELVIREL.UI
{

    internal interface IUICollectionSynchronizationInt
    {
        event UICollectionSynchronizationChangedEventHandler Changed;

        void LockUpdateOfBoth();

        void LockUpdateOfFirstCollection();

        void LockUpdateOfSecondCollection();

        void UnlockUpdateOfFirstCollection();

        void UnlockUpdateOfSecondCollection();

        void UnlockUpdateOfBothAndUpdateFirstCollection();

        void UnlockUpdateOfBothAndUpdateSecondCollection();

        IEnumerable FirstCollection
        {
            get;
            set;
        }

        IEnumerable SecondCollection
        {
            get;
            set;
        }

        bool IsObserveItemsPropertyChanged
        {
            get;
            set;
        }

    } // interface IUICollectionSynchronizationInt

} // namespace Zenlelio.WELVIREL.UI
