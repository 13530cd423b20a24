/*
 * Replays NotifyCollectionChangedEventArgs onto another IList so that it mirrors a source
 * collection. Adds insert the new items at NewStartingIndex and removes delete OldItems.Count
 * entries at OldStartingIndex. Move and replace run a remove and then an add, and a reset clears
 * the list or refills it from a given list.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal static class ListHelper
    {
        public static void AddItems(this IList list, NotifyCollectionChangedEventArgs e)
        {
            var addCount = e.NewItems.Count;
            var addIndex = e.NewStartingIndex;
            // A negative starting index appends the items, and an index past Count falls back to
            // Add.
            if (e.NewStartingIndex < 0)
            {
                addIndex = list.Count;
            }

            for (var i = 0; i < addCount; i++)
            {
                var realAddIndex = addIndex + i;
                if (realAddIndex > list.Count)
                {
                    list.Add(e.NewItems[i]);
                }
                else
                {
                    list.Insert(realAddIndex, e.NewItems[i]);
                }
            }
        }

        public static void RemoveItems(this IList list, NotifyCollectionChangedEventArgs e)
        {
            var removeCount = e.OldItems.Count;
            var removeIndex = e.OldStartingIndex;
            // A negative index removes the last removeCount items. Removing repeatedly at one
            // index works because the later items shift down.
            if (e.OldStartingIndex < 0)
            {
                removeIndex = list.Count - removeCount;
            }

            for (var i = 0; i < removeCount; i++)
            {
                list.RemoveAt(removeIndex);
            }
        }

        /// <summary>
        /// The new index is applied after the old items are gone, so it refers to the shortened
        /// list.
        /// </summary>
        public static void MoveItems(this IList list, NotifyCollectionChangedEventArgs e)
        {
            RemoveItems(list, e);
            AddItems(list, e);
        }

        public static void ReplaceItems(this IList list, NotifyCollectionChangedEventArgs e)
        {
            RemoveItems(list, e);
            AddItems(list, e);
        }

        public static void ResetItems(this IList list, NotifyCollectionChangedEventArgs e)
        {
            if (list == null)
            {
                return;
            }

            list.Clear();
        }

        public static void ResetItems(this IList sourceList, IList resetList)
        {
            if (sourceList == null)
            {
                return;
            }

            sourceList.Clear();

            if (resetList == null)
            {
                return;
            }

            foreach (var item in resetList)
            {
                sourceList.Add(item);
            }
        }
    }
}
