/*
 * Watches a property of a dependency object by binding it to this notifier's private Value
 * dependency property, and raises ValueChanged when the bound value changes from the source side.
 * The constructor picks the source (the given object or its nearest TSource ancestor), keeps it
 * only through a weak reference and installs the binding; Dispose clears that binding. Writing
 * Value is allowed only in TwoWay or OneWayToSource mode and pushes the value to the source in
 * escalating steps: binding update, then the CLR setter, then a public static "<Name>Property"
 * dependency property. The _IsValueChanging flag, shared by the setter and the change callback,
 * keeps writes made through Value from raising ValueChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    public sealed class DependencyPropertyChangedNotifier<TSource, TValue> : DependencyObject, IDependencyPropertyChangedNotifier, IDisposable
        where TSource : DependencyObject
    {
        private readonly WeakReference<TSource> _Source;
        private readonly BindingMode _Mode;

        /// <summary>
        /// Registered once per closed generic type; the change callback is the only place
        /// ValueChanged is raised.
        /// </summary>
        private static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(TValue), typeof(DependencyPropertyChangedNotifier<TSource, TValue>),
                new PropertyMetadata(default(TValue), (d, e) =>
                {
                    var notifier = (DependencyPropertyChangedNotifier<TSource, TValue>)d;
                    // The setter sets _IsValueChanging around its own SetValue call, so only
                    // changes arriving from the binding reach subscribers.
                    if (!notifier._IsValueChanging)
                        notifier.ValueChanged?.Invoke(notifier, EventArgs.Empty);
                }));

        /// <summary>
        /// True only while the Value setter runs.
        /// </summary>
        private bool _IsValueChanging;

        /// <summary>
        /// Created lazily on the first CheckEquality call and reused afterwards.
        /// </summary>
        private System.Collections.Generic.EqualityComparer<TValue> _ValueComparer;

        /// <summary>
        /// Value.
        /// </summary>
        public TValue Value
        {
            get => (TValue)GetValue(ValueProperty);
            // Each later step runs only if the source still differs from the new value, so an
            // earlier successful step skips the rest.
            set
            {
                // mode check.
                if (_Mode != BindingMode.TwoWay &&
                    _Mode != BindingMode.OneWayToSource)
                    throw new System.AccessViolationException("Value can not be modified in given binding mode.");
                // get binding expression.
                var binding = BindingOperations.GetBindingExpression(this, ValueProperty);
                // get source and source property.
                var source = binding?.ResolvedSource;
                // After Dispose there is no binding expression, so source and name are null and
                // only the local value is set.
                var sourcePropertyName = binding?.ResolvedSourcePropertyName;
                // read-only check.
                if (source is Freezable f && f.IsFrozen)
                    return;
                // update value.
                _IsValueChanging = true;
                try
                {
                    // Failures are swallowed; the source update below is still attempted.
                    SetValue(ValueProperty, value);
                }
                catch (Exception)
                {
                    
                }
                // With a null path the binding resolves to no property name, so the source is not
                // written here.
                if (source != null && !string.IsNullOrWhiteSpace(sourcePropertyName))
                {
                    var t = source.GetType();
                    var p = t.GetProperty(sourcePropertyName);
                    // is source property readable?
                    if (p != null && p.CanRead)
                    {
                        // A property with a getter that is not public yields null here and the
                        // update stops.
                        var getMethod = p.GetGetMethod();
                        if (getMethod != null)
                        {
                            // if source property wasn't changed by binding update.
                            if (!CheckEquality(getMethod.Invoke(source, null), value))
                            {
                                // trigger binding update.
                                try
                                {
                                    // Pushes the local value through the binding's own update
                                    // pipeline (converter and validation) first.
                                    binding.UpdateSource();
                                }
                                catch (Exception)
                                {
                                    
                                }
                                // check if binding changed the value.
                                if (!CheckEquality(getMethod.Invoke(source, null), value))
                                {
                                    // try to set source property.
                                    if (p.CanWrite)
                                    {
                                        try
                                        {
                                            // Direct reflection write used when the binding did
                                            // not change the source; exceptions from the setter
                                            // are ignored.
                                            p.GetSetMethod()?.Invoke(source, new object[] { value });
                                        }
                                        catch (Exception)
                                        {
                                            
                                        }
                                    }
                                    // check if value got changed.
                                    if (!CheckEquality(getMethod.Invoke(source, null), value))
                                    {
                                        // find dependency property and set its value if it exits.
                                        if (source is DependencyObject dObj &&
                                            (t.GetField(String.Concat(sourcePropertyName, "Property"), System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public)?.
                                                GetValue(null) is DependencyProperty depProp))
                                        {
                                            // Looks up the field by naming convention: for a
                                            // source property "Width" the field "WidthProperty" is
                                            // read.
                                            try
                                            {
                                                dObj.SetValue(depProp, value);
                                            }
                                            catch (Exception)
                                            {
                                                
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Reset only on the normal path; the early return for a frozen source never sets
                // the flag.
                _IsValueChanging = false;
            }
        }

        /// <summary>
        /// Returns false whenever curValue is not a TValue; a null current value is therefore never
        /// equal, even when value is also null, so the setter keeps trying further update steps in
        /// that case.
        /// </summary>
        private bool CheckEquality(object curValue, TValue value)
        {
            if (curValue is TValue curV)
                return (_ValueComparer ?? (_ValueComparer = System.Collections.Generic.EqualityComparer<TValue>.Default)).Equals(curV, value);

            return false;
        }

        /// <summary>
        /// Beobachtetes Quell-Element.
        /// </summary>
        public TSource Source
        {
            // Returns null once the source has been garbage collected; HasValue depends on this.
            get => _Source.TryGetTarget(out var source) ? source : default(TSource);
        }

        /// <summary>
        /// Es existiert eine Quelle.
        /// </summary>
        public bool HasValue => Source != null;

         object IDependencyPropertyChangedNotifier.Value 
        { 
            get => Value; 
            // A value of another type, including null for value types, is written as
            // default(TValue).
            set => Value = value is TValue v ? v : default(TValue); 
        }

        public event EventHandler ValueChanged;

        /// <summary>
        /// Crteate watcher for  <see cref="DependencyProperty"/> in given source.
        /// </summary>
        /// <param name="source">Source with observed dependency property.</param>
        /// <param name="path">Property path.</param>
        /// <exception cref="System.ArgumentException"><paramref name="path"/> is null or has a type incompatible with the value type.</exception>
        public DependencyPropertyChangedNotifier(DependencyObject source, DependencyProperty path)
            : this(source, new PropertyPath(path), BindingMode.OneWay)
        {
            // Runs after the chained constructor has already bound the property, so the binding
            // exists even when this check throws.
            if (path == null || !typeof(TValue).IsAssignableFrom(path.PropertyType))
                throw new System.ArgumentException(nameof(path));
        }

        /// <summary>
        /// Crteate watcher for <see cref="DependencyProperty"/> inside given source.
        /// If the source is not a specific object, the nearest specific object is searched and used as references to the watched dependency property.
        /// </summary>
        /// <param name="source">Source with observed dependency property.</param>
        /// <param name="mode">Binding mode.</param>
        /// <param name="path">Property path. The source itself is used if null.</param>
        public DependencyPropertyChangedNotifier(DependencyObject source, PropertyPath path = null, BindingMode mode = BindingMode.OneWay)
        {
            // A source that is not itself a TSource is replaced by its nearest TSource ancestor;
            // if none is found the constructor throws.
            if ((!(source is TSource s) && ((s = source.FindAncestor<TSource>()) == null)))
                throw new System.ArgumentException(nameof(source));
            // Held weakly so the notifier does not keep the watched element alive.
            _Source = new WeakReference<TSource>(s);
            _Mode = mode;
            // UpdateSourceTrigger.PropertyChanged makes UpdateSource in the setter apply
            // immediately rather than on focus loss.
            var binding = new Binding
            {
                Source = s,
                Mode = mode,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                NotifyOnSourceUpdated = mode != BindingMode.OneWayToSource,
                NotifyOnTargetUpdated = mode == BindingMode.TwoWay || mode == BindingMode.OneWayToSource
            };
            // Without a path the binding targets the source object itself.
            if (path != null)
                binding.Path = path;
            BindingOperations.SetBinding(this, ValueProperty, binding);
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            // Removes the binding; the instance should not be written through Value afterwards
            // because the source lookup then finds nothing.
            BindingOperations.ClearBinding(this, ValueProperty);
        }
    }
}
