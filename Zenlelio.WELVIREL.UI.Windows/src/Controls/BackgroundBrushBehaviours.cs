namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.Windows.Threading;

    using Zenlelio.WELVIREL.UI.Windows.Helpers;

    /// <summary>
    /// This class contains attached dependency properties that can be used to retrieve the background brush of any
    /// element (no matter how deeply nested) and set it as the background brush of an arbitrary target, for example a
    /// shape.
    /// </summary>
    [Obsolete("This class is no longer supported. (Functionality will be removed with version 15.0)")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class BackgroundBrushBehaviours
    {
        #region Properties

        /// <summary>
        /// Defines the retrieval argument for the background brush of this element. This dependency property can bet
        /// set on any framework element, and the retrieval argument may be the name of any other framework element,
        /// it will use the <see cref="ElementName"/> attribute of a binding to it.
        /// </summary>
        public static readonly DependencyProperty BackgroundElementProperty = DependencyProperty.RegisterAttached(
            "BackgroundElement",
            typeof(FrameworkElement),
            typeof(BackgroundBrushBehaviours),
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.AffectsRender,
                (o, arg) =>
                {
                    // This callback handles both attaching and detaching. It runs before the new
                    // value is passed on, so a manager exists by the time it is needed.
                    var element = (FrameworkElement)o;
                    var manager = GetManager(element);

                    // A manager is created only on the first non-null assignment. Its constructor
                    // reads the current BackgroundElement and BrushPropertyPath itself.
                    if (arg.NewValue != null && manager == null)
                    {
                        SetManager(element, new Manager(element));
                    }
                    else if (arg.NewValue == null && manager != null)
                    {
                        // Only the attached reference is removed here. The local `manager` still
                        // holds the instance, so the call below can unsubscribe from the old
                        // element and clear the brush.
                        SetManager(element, null);
                    }

                    // This is null when the manager was just created, since its constructor already
                    // attached the element, or when no manager existed and the new value is null,
                    // so clearing an unset property does nothing.
                    manager?.OnBackgroundElementChanged(arg.OldValue as FrameworkElement, arg.NewValue as FrameworkElement);
                }));

        /// <summary>
        /// Defines the target brush property of this element. This dependency property can bet set on any target, and
        /// the brush that is being retrieved will automatically be set to the brush property defined. The default
        /// value of this dependency property is <see cref="Shape.FillProperty"/> to target the fill property of a
        /// shape element.
        /// </summary>
        public static readonly DependencyProperty BrushPropertyPathProperty = DependencyProperty.RegisterAttached(
            "BrushPropertyPath",
            typeof(PropertyPath),
            typeof(BackgroundBrushBehaviours),
            new FrameworkPropertyMetadata(
                new PropertyPath(Shape.FillProperty),
                FrameworkPropertyMetadataOptions.AffectsRender,
                (o, arg) => GetManager((FrameworkElement)o)?.OnBrushPropertyPathChanged(arg.OldValue as PropertyPath, arg.NewValue as PropertyPath)));

        /// <summary>
        /// Defines the private manager that is responsible to apply the background brush retrieved from the set
        /// element to the target element defined by the target brush property.
        /// </summary>
        private static readonly DependencyProperty ManagerProperty = DependencyProperty.RegisterAttached(
            "Manager",
            typeof(Manager),
            typeof(BackgroundBrushBehaviours),
            new PropertyMetadata(null));

        /// <summary>
        /// Returns a framework element to use to retrieve the background brush from.
        /// </summary>
        public static FrameworkElement GetBackgroundElement(FrameworkElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return (FrameworkElement)element.GetValue(BackgroundElementProperty);
        }

        /// <summary>
        /// Sets a framework element to use to retrieve the background brush from.
        /// </summary>
        public static void SetBackgroundElement(FrameworkElement element, FrameworkElement value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            element.SetValue(BackgroundElementProperty, value);
        }

        /// <summary>
        /// Returns a property path of the target brush property.
        /// </summary>
        public static PropertyPath GetBrushPropertyPath(FrameworkElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return (PropertyPath)element.GetValue(BrushPropertyPathProperty);
        }

        /// <summary>
        /// Sets a property path of the target brush property.
        /// </summary>
        public static void SetBrushPropertyPath(FrameworkElement element, PropertyPath value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            element.SetValue(BrushPropertyPathProperty, value);
        }

        /// <summary>
        /// Returns the current manager of the set target element.
        /// </summary>
        private static Manager GetManager(FrameworkElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return (Manager)element.GetValue(ManagerProperty);
        }

        /// <summary>
        /// Sets the current manager of the set target element.
        /// </summary>
        private static void SetManager(FrameworkElement element, Manager value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            element.SetValue(ManagerProperty, value);
        }
        #endregion

        #region Type: Manager

        /// <summary>
        /// This internal type contains the logic to retrieve a background brush and apply it to the target element.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private class Manager : DependencyObject
        {
            /// <summary>
            /// Defines the background brush that is being retrieved.
            /// </summary>
            private static readonly DependencyProperty BackgroundBrushProperty = DependencyProperty.Register(
                "BackgroundBrush",
                typeof(Brush),
                typeof(Manager),
                new FrameworkPropertyMetadata(
                    null,
                    FrameworkPropertyMetadataOptions.None,
                    null,
                    (o, value) =>
                    {
                        var manager = (Manager)o;
                        // While locked, any value written from outside is coerced back to the
                        // current brush. Only `SetBackgroundBrush` can change it, because it
                        // briefly clears the lock.
                        return !manager._BackgroundBrushLocked ? value : manager.BackgroundBrush;
                    }));

            /// <summary>
            /// The target framework element the retrieved background brush is applied to.
            /// </summary>
            private readonly FrameworkElement _Element;

            /// <summary>
            /// Gets the background brush that is being retrieved.
            /// </summary>
            public Brush BackgroundBrush
            {
                get
                {
                    return (Brush)this.GetValue(BackgroundBrushProperty);
                }
                set
                {
                    // The brush is exposed for reading only. All writes go through
                    // `SetBackgroundBrush`, which handles the lock.
                    throw new Exception("An attempt to modify read-only property BackgroundBrush");
                }
            }

            /// <summary>
            /// Flag indicating whether this brush has been locked.
            /// </summary>
            private bool _BackgroundBrushLocked = true;

            /// <summary>
            /// Initializes a new instance of the <see cref="BackgroundBrushBehaviours.Manager"/> class.
            /// </summary>
            public Manager(FrameworkElement element)
            {
                if ((_Element = element) == null)
                {
                    throw new ArgumentNullException("element");
                }

                // The binding is set up before the background element is attached. That way the
                // first captured brush already flows to the target property.
                this.OnBrushPropertyPathChanged(null, GetBrushPropertyPath(_Element));
                this.OnBackgroundElementChanged(null, GetBackgroundElement(_Element));
            }

            /// <summary>
            /// Called when the property <see cref="BackgroundBrushBehaviours.BrushPropertyPathProperty"/> changes.
            /// </summary>
            public void OnBrushPropertyPathChanged(PropertyPath oldValue, PropertyPath newValue)
            {
                if (oldValue != null)
                {
                    // The previous binding is removed first, so at most one target property
                    // receives the brush.
                    BindingOperations.ClearBinding(this, BackgroundBrushProperty);
                }

                if (newValue != null)
                {
                    // OneWayToSource pushes the manager's brush into the target element's
                    // property, such as `Shape.Fill` by default. Nothing flows back from the
                    // target.
                    BindingOperations.SetBinding(
                        this,
                        BackgroundBrushProperty,
                        new Binding()
                        {
                            Source = _Element,
                            Path = newValue,
                            Mode = BindingMode.OneWayToSource
                        });
                }
            }

            /// <summary>
            /// Called when the dependency property
            /// <see cref="BackgroundBrushBehaviours.BackgroundElementProperty"/> changes.
            /// </summary>
            public void OnBackgroundElementChanged(FrameworkElement oldValue, FrameworkElement newValue)
            {
                if (oldValue != null)
                {
                    oldValue.SizeChanged -= this.OnBackgroundElementSizeChanged;
                    // Detaching clears the brush, so the target never keeps a cut-out of an
                    // element it no longer follows.
                    this.SetBackgroundBrush(null);
                }

                if (newValue != null)
                {
                    newValue.SizeChanged += this.OnBackgroundElementSizeChanged;
                    // This does an immediate capture for the newly attached element. The handler
                    // reads only `sender`, so null event args are fine here.
                    this.OnBackgroundElementSizeChanged(newValue, null);
                }
            }

            /// <summary>
            /// Sets the background brush to the value specified.
            /// </summary>
            private void SetBackgroundBrush(Brush value)
            {
                // The lock is lifted only around this one write. If `SetValue` throws, the lock
                // stays open until the next successful call.
                _BackgroundBrushLocked = false;
                this.SetValue(BackgroundBrushProperty, value);
                _BackgroundBrushLocked = true;
            }

            /// <summary>
            /// Called when size changes of the background element have occured.
            /// </summary>
            private void OnBackgroundElementSizeChanged(object sender, SizeChangedEventArgs args)
            {
                var backgroundElement = (FrameworkElement)sender;
                // The capture is queued at Render priority instead of running inside the
                // size-change event. Reading `RenderSize` and `TranslatePoint` here would use the
                // current layout pass.
                backgroundElement.Dispatcher.InvokeAsync(() =>
                {
                    var bitmapSource = backgroundElement.GetAsBitmapSource();
                    if (bitmapSource != null)
                    {
                        // The rectangle is the target's bounds in the background element's
                        // coordinates. For example, a 50×30 target whose top-left is at (10,20)
                        // inside the background cuts out Rect(10,20,50,30).
                        var brush = new ImageBrush(
                            bitmapSource.CutOut(new Rect(
                                _Element.TranslatePoint(new Point(0, 0), backgroundElement),
                                _Element.RenderSize)));
                        // Freezing makes the brush unmodifiable, so it can be shared as a property
                        // value without change tracking.
                        brush.Freeze();

                        this.SetBackgroundBrush(brush);

                        // The background element is shown only when a bitmap could be produced.
                        // Otherwise it is hidden with opacity 0.
                        backgroundElement.Opacity = 1;
                    }
                    else
                    {
                        backgroundElement.Opacity = 0;
                    }
                }, DispatcherPriority.Render);
            }
        }

        #endregion
    }
}
