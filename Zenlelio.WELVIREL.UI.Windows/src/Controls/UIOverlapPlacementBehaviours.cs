/*
 * Lays an element over another element inside a shared root element by rewriting the first
 * element's Margin. Setting RootElement creates a private Manager and stores it in an attached
 * slot. Offset, PlacementElement and PlacementElementName changes go to that Manager, and are
 * ignored while no Manager exists. The Manager holds the root and placement elements weakly and
 * listens to their Loaded and SizeChanged events. On each change it queues a recalculation that
 * measures the placement element relative to the root, and the result reaches the element through
 * a one-way-to-source binding from the Manager's own locked Margin property.
 */
namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    using System;
    using System.Linq;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Threading;
    using System.Windows.Data;

    using Zenlelio.WELVIREL.UI.Windows.Helpers;

    /// <summary>
    /// The UIOverlapPlacementBehaviours class.
    /// </summary>
    public static class UIOverlapPlacementBehaviours
    {
        #region Fields

        /// <summary>
        /// Private slot holding each element's Manager. Only the RootElement change callback fills
        /// or clears it.
        /// </summary>
        private static readonly DependencyProperty ManagerProperty = DependencyProperty.RegisterAttached("Manager", typeof(Manager), typeof(UIOverlapPlacementBehaviours), new PropertyMetadata(null));

        /// <summary>
        /// Added to the matching side of the computed margin. A change re-runs the size handler, so
        /// a new offset is applied without waiting for a resize.
        /// </summary>
        public static readonly DependencyProperty OffsetProperty = DependencyProperty.RegisterAttached("Offset", typeof(Thickness), typeof(UIOverlapPlacementBehaviours), new FrameworkPropertyMetadata(new Thickness(), FrameworkPropertyMetadataOptions.AffectsParentArrange, (o, arg) => GetManager((FrameworkElement)o)?.OnOffsetChanged()));
        /// <summary>
        /// Explicit placement target. Setting it while a Manager exists switches tracking at once,
        /// and a null value detaches the previous target and zeroes the margin.
        /// </summary>
        public static readonly DependencyProperty PlacementElementProperty = DependencyProperty.RegisterAttached("PlacementElement", typeof(FrameworkElement), typeof(UIOverlapPlacementBehaviours), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsParentArrange, (o, arg) => GetManager((FrameworkElement)o)?.OnPlacementElementChanged(arg.NewValue as FrameworkElement)));
        /// <summary>
        /// Names a visual descendant of the root, used when PlacementElement is null at load. Each
        /// change starts a new search, and no match resolves to null, which detaches the current
        /// target.
        /// </summary>
        public static readonly DependencyProperty PlacementElementNameProperty = DependencyProperty.RegisterAttached("PlacementElementName", typeof(string), typeof(UIOverlapPlacementBehaviours), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsParentArrange, (o, arg) => GetManager((FrameworkElement)o)?.OnPlacementElementNameChanged()));
        /// <summary>
        /// A non-null root creates the Manager on first use, and null disposes it and clears the
        /// slot, so a Manager exists only while a RootElement is set. Replacing one root with
        /// another keeps the same Manager and retargets it.
        /// </summary>
        public static readonly DependencyProperty RootElementProperty = DependencyProperty.RegisterAttached("RootElement", typeof(FrameworkElement), typeof(UIOverlapPlacementBehaviours), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsParentArrange, (o, arg) =>
        {
            var element = (FrameworkElement)o;
            var manager = GetManager(element);
            if (arg.NewValue != null && manager == null)
            {
                SetManager(element, manager = new Manager(element));
            }
            else if (arg.NewValue == null && manager != null)
            {
                manager.Dispose();
                SetManager(element, null);
                manager = null;
            }

            // Skipped after disposal because manager was set to null above, so a disposed Manager
            // is never given a new root.
            manager?.OnRootElementChanged(arg.NewValue as FrameworkElement);
        }));

        #endregion

        #region Methods

        private static Manager GetManager(FrameworkElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            return (Manager)element.GetValue(ManagerProperty);
        }

        private static void SetManager(FrameworkElement element, Manager value)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            element.SetValue(ManagerProperty, value);
        }

        [Category("UI"), Description("Gets the offset.")]
        public static Thickness GetOffset(FrameworkElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            return (Thickness)element.GetValue(OffsetProperty);
        }

        [Category("UI"), Description("Sets the offset.")]
        public static void SetOffset(FrameworkElement element, Thickness value)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            element.SetValue(OffsetProperty, value);
        }

        [Category("UI"), Description("Gets the placement element.")]
        public static FrameworkElement GetPlacementElement(FrameworkElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            return (FrameworkElement)element.GetValue(PlacementElementProperty);
        }

        [Category("UI"), Description("Sets the placement element.")]
        public static void SetPlacementElement(FrameworkElement element, FrameworkElement value)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            element.SetValue(PlacementElementProperty, value);
        }

        [Category("UI"), Description("Gets the placement element name.")]
        public static string GetPlacementElementName(FrameworkElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            return (string)element.GetValue(PlacementElementNameProperty);
        }

        [Category("UI"), Description("Sets the placement element name.")]
        public static void SetPlacementElementName(FrameworkElement element, string value)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            element.SetValue(PlacementElementNameProperty, value);
        }

        [Category("UI"), Description("Gets the root element.")]
        public static FrameworkElement GetRootElement(FrameworkElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            return (FrameworkElement)element.GetValue(RootElementProperty);
        }

        [Category("UI"), Description("Sets the root element.")]
        public static void SetRootElement(FrameworkElement element, FrameworkElement value)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            element.SetValue(RootElementProperty, value);
        }

        #endregion

        #region Type Manager

        /// <summary>
        /// Holds per-element state behind the attached properties. It keeps the target element
        /// strongly but the root and placement elements only through weak references, and
        /// subscribes to their events through WeakEventManager.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private class Manager : DependencyObject, IDisposable
        {
            #region Fields

            private readonly FrameworkElement _Element;

            private WeakReference<FrameworkElement> _RootElementRef;
            private WeakReference<FrameworkElement> _PlacementElementRef;

            /// <summary>
            /// Coercion returns the current value while _MarginLocked is true, so outside writes
            /// are discarded. Only SetMargin, which unlocks around its own SetValue, can change the
            /// value.
            /// </summary>
            private static readonly DependencyProperty MarginProperty = DependencyProperty.Register("Margin", typeof(Thickness), typeof(Manager), new FrameworkPropertyMetadata(new Thickness(), FrameworkPropertyMetadataOptions.None, null, (o, value) =>
            {
                var x = (Manager)o;
                return x._MarginLocked ? x.Margin : value;
            }));

            public Thickness Margin
            {
                get
                {
                    return (Thickness)GetValue(MarginProperty);
                }
                // Assigning through this property always throws. Changes must go through
                // SetMargin.
                set
                {
                    throw new Exception($"An attempt to modify read-only property {nameof(Margin)}");
                }
            }

            private bool _MarginLocked = true;

            #endregion
            #region Constructors

            public Manager(FrameworkElement element)
            {
                _Element = element ?? throw new ArgumentNullException(nameof(element));

                // The OneWayToSource binding writes every value the Manager stores in its Margin
                // to the element's Margin, and never reads the element's Margin back.
                BindingOperations.SetBinding(this, MarginProperty, new Binding { Source = element, Path = new PropertyPath(FrameworkElement.MarginProperty), Mode = BindingMode.OneWayToSource });
            }

            #endregion
            #region Methods

            public void OnRootElementChanged(FrameworkElement newValue)
            {
                // The old root is unhooked only if it is still alive. Either way the margin is
                // zeroed so a layout based on the old root does not remain.
                if (_RootElementRef != null && _RootElementRef.TryGetTarget(out var x))
                {
                    _RootElementRef = null;
                    WeakEventManager<FrameworkElement, SizeChangedEventArgs>.RemoveHandler(x, nameof(FrameworkElement.SizeChanged), OnElementsSizeChanged);
                    WeakEventManager<FrameworkElement, RoutedEventArgs>.RemoveHandler(x, nameof(FrameworkElement.Loaded), OnRootElementLoaded);
                    SetMargin(new Thickness());
                }

                if (newValue != null)
                {
                    _RootElementRef = new WeakReference<FrameworkElement>(newValue);
                    WeakEventManager<FrameworkElement, SizeChangedEventArgs>.AddHandler(newValue, nameof(FrameworkElement.SizeChanged), OnElementsSizeChanged);
                    WeakEventManager<FrameworkElement, RoutedEventArgs>.AddHandler(newValue, nameof(FrameworkElement.Loaded), OnRootElementLoaded);
                    // Called directly because the root may already be loaded, in which case no
                    // further Loaded event would arrive to start tracking.
                    OnRootElementLoaded(newValue, null);
                }
            }

            public void OnPlacementElementChanged(FrameworkElement newValue)
            {
                // Mirrors the root handling: a live previous target is detached and the margin
                // zeroed before the new target is attached.
                if (_PlacementElementRef != null && _PlacementElementRef.TryGetTarget(out var x))
                {
                    _PlacementElementRef = null;
                    WeakEventManager<FrameworkElement, SizeChangedEventArgs>.RemoveHandler(x, nameof(FrameworkElement.SizeChanged), OnElementsSizeChanged);
                    WeakEventManager<FrameworkElement, RoutedEventArgs>.RemoveHandler(x, nameof(FrameworkElement.Loaded), OnPlacementElementLoaded);
                    SetMargin(new Thickness());
                }

                if (newValue != null)
                {
                    _PlacementElementRef = new WeakReference<FrameworkElement>(newValue);
                    WeakEventManager<FrameworkElement, SizeChangedEventArgs>.AddHandler(newValue, nameof(FrameworkElement.SizeChanged), OnElementsSizeChanged);
                    WeakEventManager<FrameworkElement, RoutedEventArgs>.AddHandler(newValue, nameof(FrameworkElement.Loaded), OnPlacementElementLoaded);
                    OnPlacementElementLoaded(newValue, null);
                }
            }

            public void OnPlacementElementNameChanged()
            {
                if (_RootElementRef != null && _RootElementRef.TryGetTarget(out var x))
                {
                    // Searches the root's visual descendants for the first FrameworkElement whose
                    // Name matches PlacementElementName under invariant-culture comparison.
                    // Without a live root it does nothing.
                    OnPlacementElementChanged(ExtendedVisualTreeHelper.FindVisualChildren<FrameworkElement>(x).FirstOrDefault(e => string.Equals(e.Name, GetPlacementElementName(_Element), StringComparison.InvariantCulture)));
                }
            }

            public void OnOffsetChanged()
            {
                // Null arguments are enough because the size handler reads everything it needs
                // from the stored references.
                OnElementsSizeChanged(null, null);
            }

            /// <summary>
            /// Detaches root, then placement, then zeroes the margin, leaving the element with a
            /// zero Margin.
            /// </summary>
            public void Dispose()
            {
                OnRootElementChanged(null);
                OnPlacementElementChanged(null);
                SetMargin(new Thickness());
            }

            private void SetMargin(Thickness value)
            {
                // Unlocks only around this one SetValue so the coercion callback accepts the
                // value.
                _MarginLocked = false;
                SetValue(MarginProperty, value);
                _MarginLocked = true;
            }

            private void OnRootElementLoaded(object sender, RoutedEventArgs args)
            {
                if (((FrameworkElement)sender)?.IsLoaded == true)
                {
                    // With no tracked target, it resolves one from PlacementElement, falling back
                    // to a name search that needs the loaded root's visual tree. With a target
                    // already tracked, it only recomputes.
                    if(_PlacementElementRef == null)
                    {
                        var placementElement = GetPlacementElement(_Element);
                        if (placementElement != null)
                        {
                            OnPlacementElementChanged(placementElement);
                        }
                        else
                        {
                            OnPlacementElementNameChanged();
                        }
                    }
                    else
                    {
                        OnElementsSizeChanged(sender, null);
                    }
                }
            }

            private void OnPlacementElementLoaded(object sender, RoutedEventArgs args)
            {
                if (((FrameworkElement)sender)?.IsLoaded == true)
                {
                    OnElementsSizeChanged(sender, null);
                }
            }

            private void OnElementsSizeChanged(object sender, SizeChangedEventArgs args)
            {
                // Recomputes only when both weak references are alive and both elements are
                // loaded. Otherwise the margin keeps its last value.
                if (_RootElementRef != null && _RootElementRef.TryGetTarget(out var rootElement) && rootElement.IsLoaded && _PlacementElementRef != null && _PlacementElementRef.TryGetTarget(out var placementElement) && placementElement.IsLoaded)
                {
                    // Offset is read before dispatch, so the queued work uses the value current
                    // when it was scheduled.
                    var offset = GetOffset(_Element);
                    // Queued at Render priority rather than run inline, so the measurement happens
                    // in a later dispatcher pass instead of inside the triggering event.
                    rootElement.Dispatcher.InvokeAsync(() =>
                    {
                        var position = placementElement.TranslatePoint(new Point(), rootElement);

                        // Left and top are the target's position in root coordinates. Right and
                        // bottom are the gaps between the target's far edges and the root's far
                        // edges, and each side adds its Offset. Example: a root of 400x300 with a
                        // 100x50 target at (20,30) and zero offset gives a Margin of
                        // (20,30,280,220).
                        SetMargin(new Thickness(offset.Left + position.X, offset.Top + position.Y, offset.Right + rootElement.ActualWidth - placementElement.ActualWidth - position.X, offset.Bottom + rootElement.ActualHeight - placementElement.ActualHeight - position.Y));
                    }, DispatcherPriority.Render);
                }
            }

            #endregion
        }

        #endregion
    }
}
