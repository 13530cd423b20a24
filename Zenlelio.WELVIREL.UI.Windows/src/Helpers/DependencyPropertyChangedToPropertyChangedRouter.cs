using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// A interface providing registration and update of <see cref="PropertyChanged"/> notifications through dependency property changed.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class DependencyPropertyChangedToPropertyChangedRouter
    {
        private readonly INotifyPropertyChanged _Target;

        /// <summary>
        /// Weak references keep registrations from holding the source objects or properties alive.
        /// Entries whose targets have been collected are skipped when the notifiers are built.
        /// </summary>
        private IList<Tuple<string, WeakReference<DependencyObject>, WeakReference<DependencyProperty>>> _RegistrationData;
        private Dictionary<string, IDependencyPropertyChangedNotifier> _Notifiers;

        /// <summary>
        /// Gets whether anything is registered on this router or not.
        /// </summary>
        public bool IsEmpty => !(_RegistrationData?.Count > 0);

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _PropertyChanged += value;
                // Every added handler rebuilds all notifiers, because RegisterNotifiers first
                // disposes the existing ones.
                RegisterNotifiers();
            }
            remove
            {
                _PropertyChanged -= value;
                // The notifiers are disposed only once the last handler has been removed.
                if (_PropertyChanged == null)
                {
                    UnregisterNotifiers();
                }
            }
        }

        private event PropertyChangedEventHandler _PropertyChanged;

        public DependencyPropertyChangedToPropertyChangedRouter(INotifyPropertyChanged target)
        {
            _Target = target;
        }

        /// <summary>
        /// Registers a source <see cref="DependencyProperty"/> of a <see cref="DependencyObject"/> to trigger <see cref="OnPropertyChanged(string)"/> when changed.
        /// </summary>
        /// <remarks>Make sure to update the notifiers afterwards manually if <paramref name="registerNotifiersImmediately"/> was not set explicitly to true.</remarks>
        /// <param name="registerNotifiersImmediately"> When true calls <see cref="UpdateNotifiers"/> if anything was added to register.</param>
        public bool Register(
            string targetPropertyName,
            DependencyObject source,
            DependencyProperty property,
            bool registerNotifiersImmediately = false)
        {
            bool succeded = false;
            // A null source or property, or a blank name, is ignored and returns false.
            if (source != null && property != null && !string.IsNullOrWhiteSpace(targetPropertyName))
            {
                if (_RegistrationData == null)
                {
                    _RegistrationData = new List<Tuple<string, WeakReference<DependencyObject>, WeakReference<DependencyProperty>>>();
                }
                _RegistrationData.Add(new Tuple<string, WeakReference<DependencyObject>, WeakReference<DependencyProperty>>(
                    targetPropertyName,
                    new WeakReference<DependencyObject>(source),
                    new WeakReference<DependencyProperty>(property)));
                // Without this flag the new entry has no effect until the notifiers are rebuilt,
                // through UpdateNotifiers or a new handler.
                if (registerNotifiersImmediately)
                {
                    UpdateNotifiers();
                }
                succeded = true;
            }
            return succeded;
        }

        /// <summary>
        /// Deletes all registrations for <see cref="PropertyChanged"/> notifications.
        /// </summary>
        public void UnregisterAll()
        {
            if (_Notifiers != null)
            {
                UnregisterNotifiers();
            }
            _RegistrationData?.Clear();
            _RegistrationData = null;
        }

        /// <summary>
        /// Updates all registrations for <see cref="PropertyChanged"/> notifications by removing all registered <see cref="IDependencyPropertyChangedNotifier"/> instances and creating new in place.
        /// </summary>
        public void UpdateNotifiers()
        {
            // Notifiers are rebuilt only while there is a listener. With no listener they are
            // created when the first handler is added.
            if (_PropertyChanged != null)
            {
                UnregisterNotifiers();
                RegisterNotifiers();
            }
        }

        /// <summary>
        /// Forwards the notification <see cref="OnPropertyChanged(string)"/>  call to <see cref="INotifyPropertyChanged.PropertyChanged"/> if registered.
        /// </summary>
        /// <param name="propertyName">Name of the property that fires the change.</param>
        public void OnPropertyChanged(string propertyName)
        {
            _PropertyChanged?.Invoke(_Target, new PropertyChangedEventArgs(propertyName));
        }

        private void RegisterNotifiers()
        {
            UnregisterNotifiers();
            if (_RegistrationData != null)
            {
                _Notifiers = new Dictionary<string, IDependencyPropertyChangedNotifier>();
                foreach (var data in _RegistrationData)
                {
                    if (data.Item2.TryGetTarget(out var source) && data.Item3.TryGetTarget(out var property))
                    {
                        var notifier = new DependencyPropertyChangedNotifier<DependencyObject, object>(source, property);
                        notifier.ValueChanged += OnNotifierValueChanged;
                        // The target name is the key, so registering the same name twice keeps
                        // only the last notifier. The earlier one is never subscribed or disposed.
                        _Notifiers[data.Item1] = notifier;
                    }
                }
            }
        }

        private void UnregisterNotifiers()
        {
            if (_Notifiers != null)
            {
                foreach (var notifier in _Notifiers)
                {
                    notifier.Value.ValueChanged -= OnNotifierValueChanged;
                    notifier.Value.Dispose();
                }
                _Notifiers.Clear();
                _Notifiers = null;
            }
        }

        private void OnNotifierValueChanged(object sender, EventArgs args)
        {
            // The sender is matched to its target name by a linear search over the notifiers.
            foreach (var notifier in _Notifiers)
            {
                if (notifier.Value == sender)
                {
                    OnPropertyChanged(notifier.Key);
                    return;
                }
            }
        }
    }
}
