/*
 * Adds a hierarchy flag to an element's UISettings.LayoutArea value, driven by the Level attached
 * property. When Level goes from Undefined to a defined level, the callback records how LayoutArea
 * was supplied, in a static list keyed by a weak reference to the element. It then replaces
 * LayoutArea with a one-way MultiBinding of that former source and the Level. ConverterInt merges
 * the two inputs, clearing the low three bits of the layout area and setting the level's flag.
 * When Level returns to Undefined, the callback removes the recorded entry, clears the
 * MultiBinding and puts back any former local value or binding.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using static Zenlelio.WELVIREL.UI.Windows.Enumerations.EUILayoutAreaType;
using static Zenlelio.WELVIREL.UI.Windows.Enumerations.EUIHierarchyLevel;
using static System.Windows.Data.BindingOperations;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    public static class UIHierarchyBehaviours
    {
        #region Constants

        /// <summary>
        /// A change between two defined levels takes neither branch of the callback: the
        /// MultiBinding stays in place, and its Level input hands the new level to the converter.
        /// </summary>
        public static readonly DependencyProperty LevelProperty =
            DependencyProperty.RegisterAttached("Level", typeof(Enumerations.EUIHierarchyLevel),
                typeof(UIHierarchyBehaviours), new FrameworkPropertyMetadata(Enumerations.EUIHierarchyLevel.Undefined,
                    FrameworkPropertyMetadataOptions.OverridesInheritanceBehavior,
                    (_, args) =>
                    {
                        if (_ != null)
                        {
                            var oldLevel = args.OldValue as Enumerations.EUIHierarchyLevel?;
                            var newLevel = args.NewValue as Enumerations.EUIHierarchyLevel?;
                            if (oldLevel == null || oldLevel == Enumerations.EUIHierarchyLevel.Undefined)
                            {
                                if (newLevel != null && newLevel != Enumerations.EUIHierarchyLevel.Undefined)
                                {
                                    // The base value source tells whether LayoutArea was
                                    // inherited, local, styled or defaulted. It decides below how
                                    // the former value feeds the MultiBinding, and later whether
                                    // anything is restored.
                                    var valueSource = DependencyPropertyHelper
                                        .GetValueSource(_, UISettings.LayoutAreaProperty)
                                        .BaseValueSource;
                                    // BindingOperations.GetBinding returns only a plain Binding,
                                    // so a MultiBinding, a PriorityBinding or a plain value falls
                                    // through to the current effective value.
                                    var oldValue = GetBinding(_, UISettings.LayoutAreaProperty) ??
                                                   _.GetValue(UISettings.LayoutAreaProperty);

                                    // The weak reference keeps this list from holding the element
                                    // alive; the tuple carries the former binding or value
                                    // together with its source.
                                    _StoredState.Add(new Tuple<WeakReference<DependencyObject>, object,
                                        BaseValueSource>(new WeakReference<DependencyObject>(_), oldValue,
                                        valueSource));

                                    Binding valueBinding = oldValue as Binding;
                                    switch (valueSource)
                                    {
                                        // An inherited value is followed live through a binding to
                                        // LayoutArea on the nearest UIElement ancestor. The local
                                        // MultiBinding takes precedence over inheritance on this
                                        // element, so without this binding the inherited value
                                        // would be lost.
                                        case BaseValueSource.Inherited:
                                            valueBinding = new Binding()
                                            {
                                                Path = new PropertyPath(UISettings.LayoutAreaProperty),
                                                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(UIElement), 1)
                                            };
                                            break;

                                        case BaseValueSource.Unknown:
                                        case BaseValueSource.Default:
                                        case BaseValueSource.DefaultStyle:
                                        case BaseValueSource.DefaultStyleTrigger:
                                        case BaseValueSource.Style:
                                        case BaseValueSource.TemplateTrigger:
                                        case BaseValueSource.StyleTrigger:
                                        case BaseValueSource.ImplicitStyleReference:
                                        case BaseValueSource.ParentTemplate:
                                        case BaseValueSource.ParentTemplateTrigger:
                                        case BaseValueSource.Local:

                                            // For every other source an existing Binding is
                                            // reused, and a plain value becomes a Binding whose
                                            // Source is that value. The plain value is therefore a
                                            // snapshot, and later style or trigger changes are not
                                            // seen.
                                            if (valueBinding == null)
                                            {
                                                valueBinding = new Binding() {Source = oldValue};
                                            }

                                            break;
                                    }

                                    // The binding is OneWay because ConvertBack is not supported.
                                    // Input order matters: the converter expects the layout area
                                    // first and the Level second.
                                    var binding = new MultiBinding()
                                    {
                                        Converter = Converter,
                                        Mode = BindingMode.OneWay
                                    };

                                    binding.Bindings.Add(valueBinding);
                                    binding.Bindings.Add(new Binding()
                                    {
                                        Path = new PropertyPath(LevelProperty),
                                        Source = _,
                                    });

                                    SetBinding(_, UISettings.LayoutAreaProperty, binding);
                                }
                            }
                            else if (oldLevel != null && oldLevel != Enumerations.EUIHierarchyLevel.Undefined)
                            {
                                if (newLevel == null || newLevel == Enumerations.EUIHierarchyLevel.Undefined)
                                {
                                    // Finds the first entry whose weak reference still points to
                                    // this element, paired with its index for removal.
                                    var storedStateItem =
                                        _StoredState.Select(
                                                (tuple,
                                                    index) =>
                                                    new
                                                    {
                                                        tuple = tuple,
                                                        index = index
                                                    })
                                            .FirstOrDefault(pair =>
                                            {
                                                return pair.tuple.Item1 != null &&
                                                       pair.tuple.Item1.TryGetTarget(out var target) &&
                                                        target == _;
                                            });
                                    if (storedStateItem != null)
                                    {
                                        _StoredState.RemoveAt(storedStateItem.index);

                                        // Clearing the MultiBinding lets styled, inherited or
                                        // default values apply again, so only a Local source needs
                                        // anything put back.
                                        ClearBinding(_, UISettings.LayoutAreaProperty);

                                        switch (storedStateItem.tuple.Item3)
                                        {
                                            // A local Binding is reattached; a local plain value
                                            // is set back exactly as it was recorded.
                                            case BaseValueSource.Local:
                                                var binding = storedStateItem.tuple.Item2 as Binding;
                                                if (binding != null)
                                                {
                                                    SetBinding(_, UISettings.LayoutAreaProperty, binding);
                                                }
                                                else
                                                {
                                                    _.SetValue(UISettings.LayoutAreaProperty,
                                                        storedStateItem.tuple.Item2);
                                                }

                                                break;
                                        }
                                    }
                                }
                            }
                        }
                    }));

        /// <summary>
        /// Created on first use and shared by every element.
        /// </summary>
        private static IMultiValueConverter Converter => _Converter ?? (_Converter = new ConverterInt());

        /// <summary>
        /// An entry is added when an element's level becomes defined and is removed only when that
        /// same element's level returns to Undefined.
        /// </summary>
        private static readonly List<Tuple<WeakReference<DependencyObject>, object, BaseValueSource>>
            _StoredState = new List<Tuple<WeakReference<DependencyObject>, object, BaseValueSource>>();

        private static IMultiValueConverter _Converter = null;

        #endregion Constants

        #region Functions

        public static Enumerations.EUIHierarchyLevel GetLevel(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            return (Enumerations.EUIHierarchyLevel)element.GetValue(LevelProperty);
        }

        public static void SetLevel(DependencyObject element, Enumerations.EUIHierarchyLevel value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            element.SetValue(LevelProperty, value);
        }

        #endregion Functions

        #region Classes

        /// <summary>
        /// Turns the former layout area and the current Level into the value shown in LayoutArea.
        /// </summary>
        private class ConverterInt : IMultiValueConverter
        {
            #region Functions

            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                // Any input other than exactly two values of the expected types returns
                // Binding.DoNothing, which leaves LayoutArea at its current value.
                if (values != DependencyProperty.UnsetValue && values != null && values.Length == 2)
                {
                    object
                        valueObject = values[0],
                        hierarchyObject = values[1];

                    if (valueObject is Enumerations.EUILayoutAreaType layoutArea &&
                        hierarchyObject is Enumerations.EUIHierarchyLevel hierarchy)
                    {
                        // Undefined passes the layout area through unchanged.
                        if (hierarchy == Enumerations.EUIHierarchyLevel.Undefined)
                        {
                            return layoutArea;
                        }

                        // Clears the lowest three bits and keeps the rest: 13 (binary 1101)
                        // becomes 8 (binary 1000). A level outside the four cases below returns
                        // this cleared value with no flag added.
                        layoutArea &= (Enumerations.EUILayoutAreaType)0xFFFFFFFFFFFFFFF8;

                        switch (hierarchy)
                        {
                            case First:
                                layoutArea |= FirstHierarchy;
                                break;

                            case Second:
                                layoutArea |= SecondHierarchy;
                                break;

                            case Third:
                                layoutArea |= ThirdHierarchy;
                                break;

                            case Fourth:
                                layoutArea |= FourthHierarchy;
                                break;
                        }

                        return layoutArea;
                    }
                }

                return Binding.DoNothing;
            }

            /// <summary>
            /// Throws; the MultiBinding is one-way, so WPF never calls this.
            /// </summary>
            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }

            #endregion Functions
        }

        #endregion Classes
    }
}
