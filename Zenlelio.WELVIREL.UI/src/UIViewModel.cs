/*
 * Base view model that raises change notifications and tracks validation errors for each property,
 * for data binding. SetProperty overloads compare the new value with the old, store it and raise
 * PropertyChanged, unless IsNotificationsLocked is set. Errors are pairs of property name and
 * error info in one observable collection. Any edit made through Errors raises ErrorsChanged for
 * each affected name, and GetErrors and HasErrors read that same collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Zenlelio.WELVIREL.UI
{
    public abstract class UIViewModel : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        /// <summary>
        /// These events are internal. Outside handlers attach through the explicit interface events
        /// below, which forward add and remove to them.
        /// </summary>
        virtual internal event PropertyChangedEventHandler PropertyChanged;
        virtual internal event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;
        #region Explicit Interface Implementations
        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            add
            {
                PropertyChanged += value;
            }
            remove
            {
                PropertyChanged -= value;
            }
        }
        event EventHandler<DataErrorsChangedEventArgs> INotifyDataErrorInfo.ErrorsChanged
        {
            add
            {
                ErrorsChanged += value;
            }
            remove
            {
                ErrorsChanged -= value;
            }
        }
        #endregion
        /// <summary>
        /// Each pair links a property name (First) to one error (Second), and one name may appear
        /// in several pairs.
        /// </summary>
        private readonly ObservableCollection<Pair<string, IUIPropertyErrorInfo>> _Errors = new ObservableCollection<Pair<string, IUIPropertyErrorInfo>>();
        protected UIViewModel()
        {
            // The handler is attached once here, so every later edit to the collection, Clear
            // included, produces ErrorsChanged.
            _Errors.CollectionChanged += OnErrorsCollectionChanged;
        }
        [DebuggerStepThrough]
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // While locked, the notification is dropped, not queued.
            if (this.IsNotificationsLocked)
            {
                return;
            }
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        [DebuggerStepThrough]
        protected void OnPropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            if (this.IsNotificationsLocked)
            {
                return;
            }
            OnPropertyChanged(GetName<T>(propertyExpression));
        }
        [DebuggerStepThrough]
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // The default comparer decides equality. Returning false means nothing was written or
            // raised, and true means the field changed.
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }
            storage = value;
            // Storage is assigned before notifying, so handlers that read the property see the new
            // value.
            OnPropertyChanged(propertyName);
            return true;
        }
        [DebuggerStepThrough]
        protected bool SetProperty(ref double storage, double value, [CallerMemberName] string propertyName = null)
        {
            // For doubles, equality is decided by DoubleFloatHelpers.Compare.
            if (DoubleFloatHelpers.Compare(storage, value) == 0)
                return false;
            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }
        [DebuggerStepThrough]
        protected bool SetProperty(ref float storage, float value, [CallerMemberName] string propertyName = null)
        {
            if (DoubleFloatHelpers.Compare(storage, value) == 0)
                return false;
            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }
        [DebuggerStepThrough]
        protected bool SetProperty(ref double storage, double value, double epsilon, [CallerMemberName] string propertyName = null)
        {
            if (DoubleFloatHelpers.Compare(storage, value) == 0)
                return false;
            // The tolerance test runs only when storage, value and epsilon are all finite and not
            // NaN, and a negative epsilon acts as its absolute value. For example, storage 1.0,
            // value 1.05 and epsilon -0.1 compare the difference 0.05 with 0.1. If any input is
            // NaN or infinite, the write goes ahead.
            if ((!Double.IsNaN(storage) && !Double.IsNaN(value) && !Double.IsInfinity(storage)
                && !Double.IsInfinity(value) && !Double.IsNaN(epsilon) && !Double.IsInfinity(epsilon)
                && DoubleFloatHelpers.Compare(Math.Abs(storage - value), Math.Abs(epsilon))  <= 0))
                return false;
            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }
        [DebuggerStepThrough]
        protected bool SetProperty(ref float storage, float value, float epsilon, [CallerMemberName] string propertyName = null)
        {
            if (DoubleFloatHelpers.Compare(storage, value) == 0)
                return false;
            // This applies the same tolerance rule as the double overload, using float checks.
            if ((!float.IsNaN(storage) && !float.IsNaN(value) && !float.IsInfinity(storage)
                && !float.IsInfinity(value) && !float.IsNaN(epsilon) && !float.IsInfinity(epsilon) 
                && DoubleFloatHelpers.Compare(Math.Abs(storage - value), Math.Abs(epsilon)) <= 0))
                return false;
            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }
        protected static string GetName<T>(Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null)
            {
                throw new ArgumentNullException("propertyExpression");
            }
            // Only a bare member access such as () => Title is accepted, and it yields the
            // member's name, "Title".
            MemberExpression memberExpression = propertyExpression.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new ArgumentException("Expression is not a member access expression", "propertyExpression");
            }
            if (memberExpression.Member == null)
            {
                throw new ArgumentException("Member is not accessible", "propertyExpression");
            }
            return memberExpression.Member.Name;
        }
        IEnumerable INotifyDataErrorInfo.GetErrors(string propertyName)
        {
            // Names are matched with ordinal string equality, so a null name finds only pairs
            // whose name is null. The query is deferred and reads _Errors when it is enumerated.
            return _Errors.Where(pair => pair.First == propertyName)
                .Select(pair => pair.Second);
        }
        private void OnErrorsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (ErrorsChanged != null)
            {
                // A Reset carries no item lists, so one notification with an empty property name
                // is raised instead.
                if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    ErrorsChanged(this, new DataErrorsChangedEventArgs(string.Empty));
                }
                else
                {
                    var newItems = e.NewItems != null ? e.NewItems.Cast<Pair<string, IUIPropertyErrorInfo>>() : Enumerable.Empty<Pair<string, IUIPropertyErrorInfo>>();
                    var oldItems = e.OldItems != null ? e.OldItems.Cast<Pair<string, IUIPropertyErrorInfo>>() : Enumerable.Empty<Pair<string, IUIPropertyErrorInfo>>();
                    // The set removes duplicate names. Replacing ("Age", e1) with ("Age", e2)
                    // gives one Age notification, and a Move, which lists the item as both new and
                    // old, also gives one.
                    var properties = new HashSet<string>();
                    newItems.Concat(oldItems).ToList().ForEach(pair => properties.Add(pair.First));
                    foreach (var property in properties)
                    {
                        ErrorsChanged(this, new DataErrorsChangedEventArgs(property));
                    }
                }
            }
        }
        /// <summary>
        /// This affects only PropertyChanged, and ErrorsChanged is still raised while it is set.
        /// </summary>
        protected bool IsNotificationsLocked { get; set; }
        /// <summary>
        /// Returns the live collection, so derived classes add and remove pairs directly and each
        /// edit reaches OnErrorsCollectionChanged.
        /// </summary>
        protected IList<Pair<string, IUIPropertyErrorInfo>> Errors
        {
            get { return _Errors; }
        }
        bool INotifyDataErrorInfo.HasErrors
        {
            // True when any name, including null or empty, has at least one pair.
            get { return _Errors.Count > 0; }
        }
    }
}
