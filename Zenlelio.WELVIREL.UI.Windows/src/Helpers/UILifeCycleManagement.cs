/*
 * Ties a WPF control's Initialize and Release calls to its Loaded, Unloaded and template events,
 * and holds dependency property values that arrive before the control is initialized.
 * OnApplyTemplate and Unloaded release the control. OnApplyTemplate then applies the template and
 * initializes. Loaded initializes directly when the template is already applied, and otherwise
 * applies it through the dispatcher first. Pushed values wait in a priority-tagged list, and the
 * property's default is returned in the meantime. The ApplyAndPop methods later write them with
 * SetCurrentValue and update any binding source. After Dispose detaches the handlers, the push,
 * pop, apply and OnApplyTemplate methods throw ObjectDisposedException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal class UILifeCycleManagement<TControl> : IUILifeCycleManagement, IDisposable where TControl : FrameworkElement, IUILifeCycleManagedControl
    {
        /// <summary>
        /// Set to null by Dispose; every guard below treats null as the disposed state.
        /// </summary>
        private TControl _Control;
        /// <summary>
        /// Each entry holds a property, its pending value and its apply priority, with at most one
        /// entry per property. The field is reset to null whenever the list empties, so null means
        /// nothing is pending.
        /// </summary>
        private List<Trio<DependencyProperty, object, Int32>> _Storage;

        /// <summary>
        /// Design mode is read once here; when it is set, OnApplyTemplate skips template
        /// application and initialization.
        /// </summary>
        public UILifeCycleManagement(TControl control)
        {
            _Control = control;
            _Control.Loaded += OnControlLoaded;
            _Control.Unloaded += OnControlUnloaded;

            this.IsInDesignMode = DesignerProperties.GetIsInDesignMode(control);
        }

        public void Dispose()
        {
            _Control.Loaded -= OnControlLoaded;
            _Control.Unloaded -= OnControlUnloaded;
            _Control = null;
        }

        /// <summary>
        /// Release runs first even if the control was never initialized, so the control's Release
        /// can be called without a prior Initialize. IsTemplateApplied is set before Initialize so
        /// a later Loaded event skips re-applying the template.
        /// </summary>
        public void OnApplyTemplate()
        {
            if (_Control == null)
            {
                throw new ObjectDisposedException("LifeCycleManagement object is already disposed.");
            }

            Release();

            if (IsInDesignMode)
            {
                return;
            }

            _Control.ApplyTemplate();
            this.IsTemplateApplied = true;
            Initialize();
        }

        /// <summary>
        /// Only clears the flag, so the next Loaded event re-applies the template through the
        /// dispatcher and initializes again.
        /// </summary>
        public void DiscardTemplate()
        {
            this.IsTemplateApplied = false;
        }

        /// <summary>
        /// Before initialization the value is stored and the property's default is returned in its
        /// place. Once initializing or initialized, the value is returned unchanged and any stored
        /// entry for the property is dropped. A second push before initialization overwrites the
        /// stored value and priority. The default priority -1 sorts ahead of 0 in
        /// ApplyAndPopAllDeferredValues.
        /// </summary>
        public T PushDeferredValue<T>(DependencyProperty property, T newValue, Int32 priority = -1)
        {
            if (_Control == null)
            {
                throw new ObjectDisposedException("LifeCycleManagement object is already disposed.");
            }

            Trio<DependencyProperty, object, Int32> trio = _Storage?.FirstOrDefault(item => item.First == property);

            if (trio == null)
            {
                if (this.IsInitializing || this.IsInitialized)
                {
                    return newValue;
                }

                if (_Storage == null)
                {
                    _Storage = new List<Trio<DependencyProperty, object, Int32>>();
                }

                _Storage.Add(Trio.Create(property, (object)newValue, priority));
                // The default metadata value is returned only if it is a T; otherwise default(T)
                // is returned.
                return (property.DefaultMetadata.DefaultValue is T temp) ? temp : default(T);
            }
            else
            {
                if (this.IsInitializing || this.IsInitialized)
                {
                    _Storage.Remove(trio);
                    if (_Storage.Count == 0)
                    {
                        _Storage = null;
                    }

                    return newValue;
                }

                trio.Second = newValue;
                trio.Third = priority;
                return (property.DefaultMetadata.DefaultValue is T temp) ? temp : default(T);
            }
        }

        /// <summary>
        /// The entry is removed whenever it exists, even when its value is not a T and false is
        /// returned, so a mismatched value is discarded.
        /// </summary>
        public Boolean PopDeferredValue<T>(DependencyProperty property, out T value)
        {
            if (_Control == null)
            {
                throw new ObjectDisposedException("LifeCycleManagement object is already disposed.");
            }

            value = default(T);

            // Pairs each entry with its list index so RemoveAt removes exactly the matched entry.
            var data = _Storage?.Select((trio, index) => new { trio, index }).FirstOrDefault(d => d.trio.First == property);
            if (data == null)
            {
                return false;
            }

            _Storage.RemoveAt(data.index);
            if (_Storage.Count == 0)
            {
                _Storage = null;
            }

            if (!(data.trio.Second is T))
            {
                return false;
            }

            value = (T)data.trio.Second;
            return true;
        }

        /// <summary>
        /// Pops as object so any stored value type matches. A false result means either no entry
        /// existed or the entry held null, because null fails the type test in PopDeferredValue.
        /// </summary>
        public Boolean ApplyAndPopDeferredValue(DependencyProperty property)
        {
            if (_Control == null)
            {
                throw new ObjectDisposedException("LifeCycleManagement object is already disposed.");
            }

            if (!this.PopDeferredValue(property, out object value))
            {
                return false;
            }

            // SetCurrentValue changes the value without replacing a binding, and UpdateSource then
            // pushes it to the bound source when one exists.
            _Control.SetCurrentValue(property, value);
            BindingOperations.GetBindingExpressionBase(_Control, property)?.UpdateSource();
            return true;
        }

        public Boolean ApplyAndPopAllDeferredValues()
        {
            if (_Control == null)
            {
                throw new ObjectDisposedException("LifeCycleManagement object is already disposed.");
            }

            if (_Storage == null || _Storage.Count == 0)
            {
                return false;
            }

            // Sorted by ascending priority into a copy before the list is cleared. OrderBy is
            // stable, so priorities 2, -1, 2 apply as -1 and then both 2s in the order they were
            // pushed.
            IReadOnlyList<IPair<DependencyProperty, object>> values = _Storage.OrderBy(trio => trio.Third).ToList();
            ClearDeferredValues();
            foreach (IPair<DependencyProperty, object> pair in values)
            {
                _Control.SetCurrentValue(pair.First, pair.Second);
                BindingOperations.GetBindingExpressionBase(_Control, pair.First)?.UpdateSource();
            }

            return true;
        }

        public void ClearDeferredValues()
        {
            _Storage?.Clear();
            _Storage = null;
        }

        public Boolean IsInDesignMode { get; }
        public Boolean IsTemplateApplied { get; private set; }
        public Boolean IsInitialized { get; private set; }
        public Boolean IsInitializing { get; private set; }
        public Boolean IsReleased { get; private set; }
        public Boolean IsReleasing { get; private set; }

        /// <summary>
        /// Read-only copies of the entries, or null rather than an empty list when nothing is
        /// pending.
        /// </summary>
        public IReadOnlyList<ITrio<DependencyProperty, object, Int32>> DeferredValues => _Storage?.Select(trio => Trio.CreateReadOnly(trio.First, trio.Second, trio.Third)).ToArray();

        private void OnControlLoaded(Object sender, RoutedEventArgs e)
        {
            if (_Control == null)
            {
                throw new ObjectDisposedException("LifeCycleManagement object is already disposed.");
            }

            // The template was already applied through OnApplyTemplate, so initialize at once
            // unless that already happened.
            if (this.IsTemplateApplied)
            {
                if (!this.IsInitialized)
                {
                    Initialize();
                }

                return;
            }

            // The template is applied at Send priority through the dispatcher. The callback
            // re-checks disposal and IsTemplateApplied because either may change before it runs,
            // and Initialize must not run twice.
            _Control.Dispatcher.InvokeAsync(() =>
            {
                if (_Control == null)
                {
                    throw new ObjectDisposedException("LifeCycleManagement object is already disposed.");
                }

                _Control.ApplyTemplate();
                if (!this.IsTemplateApplied)
                {
                    this.IsTemplateApplied = true;
                    Initialize();
                }
            }, DispatcherPriority.Send);
        }

        /// <summary>
        /// Clearing the flag makes the next Loaded event apply the template again before
        /// initializing.
        /// </summary>
        private void OnControlUnloaded(Object sender, RoutedEventArgs e)
        {
            if (_Control == null)
            {
                throw new ObjectDisposedException("LifeCycleManagement object is already disposed.");
            }

            Release();
            this.IsTemplateApplied = false;
        }

        /// <summary>
        /// IsInitializing is true only while the control's Initialize runs, so PushDeferredValue
        /// calls made from it return their values directly instead of storing them.
        /// </summary>
        private void Initialize()
        {
            this.IsInitializing = true;
            _Control.Initialize();
            this.IsInitializing = false;

            this.IsReleased = false;
            this.IsInitialized = true;
        }

        /// <summary>
        /// Does not check IsInitialized, so it runs even when the control was never initialized.
        /// </summary>
        private void Release()
        {
            this.IsReleasing = true;
            _Control.Release();
            this.IsReleasing = false;

            this.IsInitialized = false;
            this.IsReleased = true;
        }
    }
}
