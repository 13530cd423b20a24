using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// This class supports the inside logic to follow the state of a validation
    /// for cross ui components.
    /// </summary>
    public class UIValidationLinkBehaviour : DependencyObject
    {

        /// <summary>
        /// Identifies the <see cref="HasError" /> attached property.
        /// </summary>
        public static readonly DependencyProperty HasErrorProperty =
                DependencyProperty.RegisterAttached("HasError", typeof(bool), typeof(UIValidationLinkBehaviour),
                new PropertyMetadata(false, (o, args) => (o as IUIValidationLinkBehaviourControl)?.OnHasErrorChanged(args.OldValue as bool?, args.NewValue as bool?)));

        /// <summary>
        /// Identifies the <see cref="Target" /> attached property.
        /// </summary>
        public static readonly DependencyProperty TargetProperty =
                DependencyProperty.RegisterAttached("Target", typeof(DependencyObject), typeof(UIValidationLinkBehaviour), new FrameworkPropertyMetadata(TargetChanged));

        /// <summary>
        /// Identifies the <see cref="TargetList" /> attached property.
        /// </summary>
        public static readonly DependencyProperty TargetListProperty =
                DependencyProperty.RegisterAttached("TargetList", typeof(UITargetCollection), typeof(UIValidationLinkBehaviour),
                new PropertyMetadata(null, (o, args) =>
                {
                    // A null owner has nothing to bind, so the callback ends before touching any
                    // binding.
                    if (o == null)
                    {
                        return;
                    }

                    // Target and TargetList both drive the same HasError binding, so a binding set
                    // by either one is cleared before the new list is applied. Without this, a
                    // single Target binding would stay in place next to the list.
                    if ((args.OldValue is UITargetCollection) || (o.GetValue(TargetProperty) != null))
                    {
                        BindingOperations.ClearBinding(o, HasErrorProperty);
                    }

                    // Only Binding entries are used; any other kind of item in the collection is
                    // skipped without notice.
                    var targetBindings = (args.NewValue as UITargetCollection)?.OfType<Binding>().ToList();
                    // A null or empty list leaves HasError with no binding at all, so it falls
                    // back to its local or default value of false.
                    if (targetBindings?.Count > 0)
                    {
                        // The aggregate is true as soon as any linked control reports an error;
                        // LogicalOr gets one value for each target binding.
                        var binding = new MultiBinding { Converter = Helpers.LogicalOr.Instance };
                        foreach (var targetBinding in targetBindings)
                        {
                            // The path of each supplied binding is overwritten, so callers only
                            // set Source or ElementName. The binding objects in the collection are
                            // changed in place, once: a binding already used is sealed and keeps
                            // the path set on its first use, e.g. when a shared style applies the
                            // same list again.
                            if (targetBinding.Path?.PathParameters.FirstOrDefault() != System.Windows.Controls.Validation.HasErrorProperty)
                            {
                                targetBinding.Path = new PropertyPath(System.Windows.Controls.Validation.HasErrorProperty);
                            }
                            binding.Bindings.Add(targetBinding);
                        }
                        // SetBinding replaces whatever binding is already on HasError, so the last
                        // change to Target or TargetList wins.
                        BindingOperations.SetBinding(o, HasErrorProperty, binding);
                    }
                }));

        /// <summary>
        /// Gets or sets whether a validation error is available or not.
        /// This Property is use internally to react on the linked controls.
        /// </summary>
        [Category("UI")]
        [Description("Gets or sets whether a validation error is available or not. This Property is use internally to react on the linked controls.")]
        internal bool HasError
        {
            get { return (bool)GetValue(HasErrorProperty); }
            set { SetValue(HasErrorProperty, value); }
        }

        /// <summary>
        /// Gets whether a validation error is available or not.
        /// This Property is use internally to react to the linked controls.
        /// </summary>
        [Category("UI")]
        [Description("Gets whether a validation error is available or not. This Property is use internally to react to the linked controls.")]
        public static bool GetHasError(FrameworkElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }
            return (bool)element.GetValue(HasErrorProperty);
        }

        /// <summary>
        /// Sets whether a validation error is available or not.
        /// This Property is use internally to react to the linked controls.
        /// </summary>
        [Category("UI")]
        [Description("Sets whether a validation error is available or not. This Property is use internally to react to the linked controls.")]
        public static void SetHasError(FrameworkElement element, bool value)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }
            element.SetValue(HasErrorProperty, value);
        }

        /// <summary>
        /// Gets or sets the linked control whose validation state should be observed.
        /// </summary>
        [Category("UI")]
        [Description("Gets or sets the linked control whose validation state should be observed.")]
        public DependencyObject Target
        {
            get { return (DependencyObject)GetValue(TargetProperty); }
            set { SetValue(TargetProperty, value); }
        }

        /// <summary>
        /// Gets the linked control whose validation state should be observed.
        /// </summary>
        [Category("UI")]
        [Description("Gets the linked control whose validation state should be observed.")]
        public static DependencyObject GetTarget(FrameworkElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }
            return (DependencyObject)element.GetValue(TargetProperty);
        }

        /// <summary>
        /// Sets the linked control whose validation state should be observed.
        /// </summary>
        [Category("UI")]
        [Description("Sets the linked control whose validation state should be observed.")]
        public static void SetTarget(FrameworkElement element, DependencyObject value)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }
            element.SetValue(TargetProperty, value);
        }

        /// <summary>
        /// Gets or sets the collection of bindings to controls whose validation state should be observed.
        /// </summary>
        [Category("UI")]
        [Description("Gets or sets the collection of bindings to controls whose validation state should be observed.")]
        public UITargetCollection TargetList
        {
            get { return (UITargetCollection)GetValue(TargetListProperty); }
            set { SetValue(TargetListProperty, value); }
        }

        /// <summary>
        /// Gets the collection of bindings to controls whose validation state should be observed.
        /// </summary>
        [Category("UI")]
        [Description("Gets the collection of bindings to controls whose validation state should be observed.")]
        public static UITargetCollection GetTargetList(FrameworkElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }
            return (UITargetCollection)element.GetValue(TargetListProperty);
        }

        /// <summary>
        /// Sets the collection of bindings to controls whose validation state should be observed.
        /// </summary>
        [Category("UI")]
        [Description("Sets the collection of bindings to controls whose validation state should be observed.")]
        public static void SetTargetList(FrameworkElement element, UITargetCollection value)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }
            element.SetValue(TargetListProperty, value);
        }

        private static void TargetChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // This mirrors the TargetList callback. Setting Target clears a binding made from a
            // list, and setting Target to null removes the old single binding and adds nothing.
            if ((e.OldValue is DependencyObject) || (sender.GetValue(TargetListProperty) != null))
            {
                BindingOperations.ClearBinding(sender, HasErrorProperty);
            }

            if (e.NewValue is DependencyObject target)
            {
                // The parenthesised path reads the attached Validation.HasError of the target, so
                // any DependencyObject can be observed, not only controls.
                Binding binding = new Binding
                {
                    Path = new PropertyPath("(Validation.HasError)"),
                    Source = target,
                };
                BindingOperations.SetBinding(sender, HasErrorProperty, binding);
            }
        }
    }
}
