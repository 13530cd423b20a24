/*
 * Specializes the base collection synchronization for WPF by passing it a
 * UIWeakEventListenerService and an action that runs work on the UI thread.
 */
using System;
using System.Windows;

namespace Zenlelio.WELVIREL.UI.Windows
{
    internal class UICollectionSynchronizationInt<TFirstCollectionItem, TSecondCollectionItem> : UICollectionSynchronization<TFirstCollectionItem, TSecondCollectionItem>
    {
        /// <summary>
        /// All conversions and filters are left null.
        /// </summary>
        public UICollectionSynchronizationInt()
            : this(null, null, null, null)
        {
        }

        public UICollectionSynchronizationInt(Func<TFirstCollectionItem, TSecondCollectionItem> firstToSecond = null, Func<TSecondCollectionItem, TFirstCollectionItem> secondToFirst = null, Predicate<TFirstCollectionItem> firstCollectionFilter = null,
            Predicate<TSecondCollectionItem> secondCollectionFilter = null) : base(a =>
        {
            // Work runs inline when there is no visual-tree root dispatcher or when the caller is
            // already on its thread. Otherwise Dispatcher.Invoke blocks the caller until the UI
            // thread has run it.
            if (ApplicationResources.Instance?.VisualTreeRoot?.Dispatcher == null || ApplicationResources.Instance.VisualTreeRoot.Dispatcher.CheckAccess())
                a();
            else
                ApplicationResources.Instance.VisualTreeRoot.Dispatcher.Invoke(a);
        }, firstToSecond, secondToFirst, firstCollectionFilter, secondCollectionFilter, new UIWeakEventListenerService())
        {
        }
    }
}
