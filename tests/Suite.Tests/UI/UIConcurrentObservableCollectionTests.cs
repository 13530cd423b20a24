/*
 * Tests UIConcurrentObservableCollection, UIObservableCollection and UICollectionSynchronization
 * against ordinary lists. Adds from several threads must all land and keep each thread's own
 * order. A synchronization must mirror moves, filtered appends and removals from a source
 * ObservableCollection into a plain list. Changes made while an update lock is held must reach a
 * listener as notices that replay to the same contents. Apply is the replaying listener used by
 * the last three tests.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using Xunit;
using Zenlelio.WELVIREL.UI;

namespace Suite.Tests.UI;

public class UIConcurrentObservableCollectionTests
{
    [Fact]
    public void ConcurrentAdds_KeepEachThreadsOrder_AndLoseNothing()
    {
        // 4 threads × 500 adds means 2000 items are expected, both in Count and in the enumerated
        // copy.
        const int threads = 4, perThread = 500;
        var collection = new UIConcurrentObservableCollection<(int Thread, int Index)>();

        Parallel.For(0, threads, new ParallelOptions { MaxDegreeOfParallelism = threads }, t =>
        {
            for (int i = 0; i < perThread; i++)
                collection.Add((t, i));
        });

        var items = collection.ToList();
        Assert.Equal(threads * perThread, collection.Count);
        Assert.Equal(threads * perThread, items.Count);
        // Items of different threads may interleave, but filtering by one thread must yield 0..499
        // in order.
        for (int t = 0; t < threads; t++)
            Assert.Equal(Enumerable.Range(0, perThread), items.Where(item => item.Thread == t).Select(item => item.Index));
    }

    private sealed class Item : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        public void Change() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
    }

    [Fact]
    public void Synchronization_ItemMovedToALowerIndex_StaysInTheTarget()
    {
        var source = new ObservableCollection<string> { "a", "b", "c", "d" };
        var target = new List<string>();
        var synchronization = new UICollectionSynchronization<string, string> { SecondCollection = target, FirstCollection = source };

        // Moving "d" from index 3 to index 1 gives a, d, b, c, and the target must equal that.
        source.Move(3, 1);

        Assert.Equal(source, target);
    }

    [Fact]
    public void Synchronization_ItemAddedAtTheEndWithAFilter_IsAppendedToTheShorterTarget()
    {
        var source = new ObservableCollection<string> { "a", "hidden", "b" };
        var target = new List<string>();
        // The filter drops "hidden", so the target holds two items while the source holds three.
        // "c", added at source index 3, must land at target index 2.
        var synchronization = new UICollectionSynchronization<string, string>(secondCollectionFilter: item => item != "hidden") { SecondCollection = target, FirstCollection = source };

        source.Add("c");

        Assert.Equal(new[] { "a", "b", "c" }, target);
    }

    [Fact]
    public void Synchronization_AfterARemoval_ReportsChangesOfTheRemainingItemsOnlyAndOnce()
    {
        var kept = new Item();
        var removed = new Item();
        var source = new ObservableCollection<Item> { kept, removed };
        var synchronization = new UICollectionSynchronization<Item, Item> { SecondCollection = new List<Item>(), FirstCollection = source };
        var changed = new List<object>();
        // Only notices that carry a property name are counted.
        synchronization.Changed += (sender, propertyName) => { if (propertyName != null) changed.Add(sender); };

        source.Remove(removed);
        removed.Change();
        kept.Change();

        // The removed item's change must not be reported, and the kept item's change exactly once.
        Assert.Equal(new object[] { kept }, changed);
    }

    /// <summary>Applies a change notice to a listener's copy the way an index-based listener does.</summary>
    private static void Apply<T>(List<T> copy, NotifyCollectionChangedEventArgs e, IEnumerable<T> source)
    {
        // Add and Remove are replayed from the notice's own indexes and counts. Any other action,
        // such as Move or Reset, rebuilds the copy from the source, so only Add and Remove indexes
        // are actually checked.
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                copy.InsertRange(e.NewStartingIndex, e.NewItems!.Cast<T>());
                break;
            case NotifyCollectionChangedAction.Remove:
                copy.RemoveRange(e.OldStartingIndex, e.OldItems!.Count);
                break;
            default:
                copy.Clear();
                copy.AddRange(source);
                break;
        }
    }

    [Fact]
    public void RemovalsAtTheStartAndFurtherOn_WhileLocked_ReachListenersAsTheSameRemovals()
    {
        var collection = new UIConcurrentObservableCollection<string>(Enumerable.Range(0, 10).Select(i => $"item{i}")) { AreResetActionsAllowed = false };
        var copy = collection.ToList();
        collection.CollectionChanged += (_, e) => Apply(copy, e, collection);

        collection.LockUpdate();
        // Removing item0 shifts every item down, so index 5 then holds item6. The two removals are
        // therefore item0 and item6.
        collection.RemoveAt(0);
        collection.RemoveAt(5);
        collection.UnlockUpdate();

        Assert.Equal(collection.ToList(), copy);
    }

    [Fact]
    public void ObservableCollection_RemoveRangeOfScatteredItems_ReachesListenersAsTheSameRemovals()
    {
        var collection = new UIObservableCollection<string>(Enumerable.Range(0, 6).Select(i => $"item{i}"));
        var copy = collection.ToList();
        collection.CollectionChanged += (_, e) => Apply(copy, e, collection);

        // item1, item4 and item5 are not contiguous. Removing them leaves item0, item2 and item3,
        // and the notices must replay to exactly that.
        collection.RemoveRange(new[] { "item1", "item4", "item5" });

        Assert.Equal(collection, copy);
    }

    [Fact]
    public void ObservableCollection_MoveByOneWhileLocked_ReachesListenersOnUnlock()
    {
        var collection = new UIObservableCollection<string>(new[] { "a", "b", "c" }) { AreResetActionsAllowed = false };
        var copy = collection.ToList();
        collection.CollectionChanged += (_, e) => Apply(copy, e, collection);

        collection.LockUpdate();
        // Moving "a" from 0 to 1 gives b, a, c. Apply has no Move case, so a Move notice is
        // replayed as a rebuild.
        collection.Move(0, 1);
        collection.UnlockUpdate();

        Assert.Equal(collection, copy);
    }
}
