/*
 * Keeps a selection control's selected items in step with an IList that is assigned through the
 * SynchronizedSelectedItems attached property. Setting that property creates a
 * SynchronizationManager for the control and stores it in a private attached property. Replacing
 * or clearing the list stores a new manager or null, and the storage property's change callback
 * disposes the manager being replaced. The manager builds a generic collection synchronizer
 * through reflection. It connects the control's selected-items collection as the first collection
 * and the bound list as the second, and disconnects both when it is disposed.
 */
using System;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

#region Zenlelio.WELVIREL.UI.Windows.Controls

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    public static class MultiSelectorBehaviours
    {
        #region Fields

        /// <summary>
        /// Private holder for the element's current manager. Its change callback disposes the
        /// previous manager whenever a new manager or null is stored, so a replaced manager
        /// detaches its collections.
        /// </summary>
        private static readonly DependencyProperty SynchronizationManagerProperty =
            DependencyProperty.RegisterAttached(
                "SynchronizationManager",
                typeof(SynchronizationManager),
                typeof(MultiSelectorBehaviours),
                new PropertyMetadata(null, (o, args) =>
                {
                    var oldSynchronizationManager = args.OldValue as SynchronizationManager;
                    if (oldSynchronizationManager != null)
                    {
                        oldSynchronizationManager.Dispose();
                    }
                })
            );

        /// <summary>
        /// The change callback runs after the new value is stored, so the manager's constructor
        /// reads the new list through GetSynchronizedSelectedItems. A manager is created only when
        /// the new value is an IList and the target is an ItemsControl. In every other case null is
        /// stored, which disposes any existing manager.
        /// </summary>
        public static readonly DependencyProperty SynchronizedSelectedItems =
            DependencyProperty.RegisterAttached(
                "SynchronizedSelectedItems",
                typeof(IList),
                typeof(MultiSelectorBehaviours),
                new PropertyMetadata(
                    null,
                    (o, args) => SetSynchronizationManager(o, args.NewValue is IList && o as System.Windows.Controls.ItemsControl != null ? new SynchronizationManager(o as System.Windows.Controls.ItemsControl) : null))
                );

        #endregion Fields

        #region Functions

        private static SynchronizationManager GetSynchronizationManager(System.Windows.DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            return element.GetValue(SynchronizationManagerProperty) as SynchronizationManager;
        }

        private static void SetSynchronizationManager(System.Windows.DependencyObject element,
            SynchronizationManager value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            element.SetValue(SynchronizationManagerProperty, value);
        }

        /// <summary>
        /// Throws NullReferenceException, not ArgumentNullException, on a null argument; the setter
        /// below does the same.
        /// </summary>
        public static IList GetSynchronizedSelectedItems(DependencyObject dependencyObject)
        {
            if (dependencyObject == null)
            {
                throw new NullReferenceException("The passed parameter dependencyObject was a null reference.");
            }

            return (IList)dependencyObject.GetValue(SynchronizedSelectedItems);
        }

        public static void SetSynchronizedSelectedItems(DependencyObject dependencyObject, IList value)
        {
            if (dependencyObject == null)
            {
                throw new NullReferenceException("The passed parameter dependencyObject was a null reference.");
            }

            dependencyObject.SetValue(SynchronizedSelectedItems, value);
        }

        #endregion Functions

        #region Classes

        /// <summary>
        /// Owns one synchronizer per control. It is created in the SynchronizedSelectedItems change
        /// callback and disposed by the storage property's change callback.
        /// </summary>
        private class SynchronizationManager : IDisposable
        {
            #region Constructors

            public SynchronizationManager(System.Windows.Controls.ItemsControl selector)
            {
                var boundList = GetSynchronizedSelectedItems(selector);
                if (boundList != null)
                {
                    if (boundList.GetType().GetInterfaces().Any(t => t.IsAssignableFrom(typeof(IList<>))))
                    {
                        // The element type is the first generic argument of the list's runtime
                        // type, or object for a non-generic list. For example, a List<string>
                        // gives string and an ArrayList gives object.
                        var itemType =
                            boundList.GetType().GenericTypeArguments.FirstOrDefault() ??
                            typeof(object);

                        var synchronizerType =
                            typeof(UICollectionSynchronizationInt<,>).MakeGenericType(typeof(object), itemType);

                        // The synchronizer type is only known at run time, so the parameterless
                        // generic Activator.CreateInstance<T> is found and invoked through
                        // reflection. The ?. and the as cast leave _Synchronizer null if the
                        // method is not found or the instance does not implement
                        // IUICollectionSynchronizationInt; the manager then does nothing.
                        this._Synchronizer = typeof(Activator).GetMethod("CreateInstance", Type.EmptyTypes)
                            ?.MakeGenericMethod(synchronizerType).Invoke(
                                null,
                                new object[0]) as IUICollectionSynchronizationInt;

                        if (this._Synchronizer != null)
                        {
                            this._Synchronizer.IsObserveItemsPropertyChanged = false;
                            // Both sides stay locked while the two collections are assigned and
                            // are unlocked only after both are set.
                            this._Synchronizer.LockUpdateOfBoth();
                            this._Synchronizer.FirstCollection = GetSelectedItemsCollection(selector);
                            this._Synchronizer.SecondCollection = boundList;
                            this._Synchronizer.UnlockUpdateOfBothAndUpdateFirstCollection();
                        }
                    }
                }
            }

            #endregion Constructors

            #region Fields

            /// <summary>
            /// Null when the bound list is null, fails the interface test, or the synchronizer
            /// could not be created; Dispose checks for that.
            /// </summary>
            private readonly IUICollectionSynchronizationInt _Synchronizer;

            #endregion Fields

            #region Functions

            /// <summary>
            /// Sets both collections to null under the same lock-then-unlock pattern as the
            /// constructor.
            /// </summary>
            public void Dispose()
            {
                if (this._Synchronizer != null)
                {
                    this._Synchronizer.LockUpdateOfBoth();
                    this._Synchronizer.FirstCollection = null;
                    this._Synchronizer.SecondCollection = null;
                    this._Synchronizer.UnlockUpdateOfBothAndUpdateFirstCollection();
                }
            }

            /// <summary>
            /// Takes SelectedItems from a MultiSelector, a ListBox or a UITreeView, tested in that
            /// order. Any other ItemsControl throws InvalidOperationException, which then surfaces
            /// from the SynchronizedSelectedItems change callback.
            /// </summary>
            private static IEnumerable<object> GetSelectedItemsCollection(System.Windows.Controls.ItemsControl selector)
            {
                IList selectedItemsCollection;

                var multiSelector = selector as System.Windows.Controls.Primitives.MultiSelector;
                if (multiSelector != null)
                {
                    selectedItemsCollection = multiSelector.SelectedItems;
                }
                else
                {
                    var listBox = selector as System.Windows.Controls.ListBox;
                    if (listBox != null)
                    {
                        selectedItemsCollection = listBox.SelectedItems;
                    }
                    else
                    {
                        var treeView = selector as UITreeView;
                        if (treeView != null)
                        {
                            selectedItemsCollection = treeView.SelectedItems;
                        }
                        else
                        {
                            throw new InvalidOperationException("Target object has no SelectedItems property to bind.");
                        }
                    }
                }

                // The as cast yields null when the collection does not implement
                // IEnumerable<object>.
                return selectedItemsCollection as IEnumerable<object>;
            }

            #endregion Functions
        }

        #endregion Classes
    }
}

#endregion Zenlelio.WELVIREL.UI.Windows.Controls
