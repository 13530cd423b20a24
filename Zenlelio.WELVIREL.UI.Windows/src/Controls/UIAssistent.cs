/*
 * A content control with a header text and an info area that can be expanded or collapsed;
 * IsExpanded is kept in step with an optional toggle button in the template. OnApplyTemplate wires
 * the named template parts: it first drops the bindings of any earlier parts, then requires a
 * TextBlock header and a FrameworkElement info area and binds them to Header and IsExpanded. When
 * IsExpanded flips, OnIsExpandedChanged raises Expanded at once. It raises Collapsed either at
 * once or, when the info area carries an unlocked animation, later from that animation's completed
 * callback. IsVisibilityAnimationActive reports that an animation is running, and only the private
 * setter, which briefly lifts a coercion lock, can change it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Zenlelio.WELVIREL.UI.Windows.Helpers.Exceptions;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Defines a user interface assistent, containing a header and content area.
    /// </summary>
    [TemplatePart(Name = HeaderName, Type = typeof(TextBlock))]
    [TemplatePart(Name = ToggleButtonName, Type = typeof(ToggleButton))]
    [TemplatePart(Name = InfoAreaName, Type = typeof(FrameworkElement))]
    public class UIAssistent : ContentControl, IDisposable
    {
        #region Section: Variables

        /// <summary>
        /// Read once in the constructor; when true, OnApplyTemplate stops before looking up
        /// template parts, so the designer never reaches the missing-part exceptions.
        /// </summary>
        private readonly bool _IsInDesignMode;
        /// <summary>
        /// Coercion lock for IsVisibilityAnimationActive: while true, the coerce callback returns
        /// the current value and discards any new one. Only SetIsVisibilityAnimationActive clears
        /// it, and only for its own write.
        /// </summary>
        private bool _IsVisibilityAnimationActiveLocked = true;
        /// <summary>
        /// Parts of the currently applied template; OnApplyTemplate clears and re-reads them each
        /// time a template is applied.
        /// </summary>
        private TextBlock _Header;
        private ToggleButton _ToggleButton;
        private FrameworkElement _InfoArea;

        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string HeaderName = "PART_Header";
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string ToggleButtonName = "PART_ToggleButton";
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string InfoAreaName = "PART_InfoArea";

        #endregion

        #region Section: Public properties

        /// <summary>
        /// Gets or sets a header.
        /// </summary>
        [Category(nameof(UI))]
        [Description("Defines header.")]
        public string Header
        {
            get => (string)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        /// <summary>
        /// Gets or sets, if an assistent is expanded or not.
        /// </summary>
        [Category(nameof(UI))]
        [Description("Defines, if an assistent is expanded or not.")]
        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        /// <summary>
        /// Gets a value that determines whether some value is currently changing or not.
        /// </summary>
        [Category(nameof(UI))]
        [Description("Gets a value that determines whether some value is currently changing or not.")]
        public bool IsVisibilityAnimationActive
        {
            get => (bool)GetValue(IsVisibilityAnimationActiveProperty);
            // Every write through this setter throws; the value changes only through
            // SetIsVisibilityAnimationActive.
            set => throw new Exception("An attempt to modify read-only property IsVisibilityAnimationActive");
        }

        #endregion

        #region Section: Structures / Enumerations

        public enum LayerDefault
        {
            BgFill,
            BgStroke,
            TxtHeader,
            TxtContent
        }

        #endregion

        static UIAssistent()
        {
            // Both routed events use Direct routing, so only handlers attached to this control
            // receive them; they do not bubble to ancestors.
            ExpandedEvent =
                EventManager.RegisterRoutedEvent(nameof(Expanded), RoutingStrategy.Direct, typeof(RoutedEventHandler),
                    typeof(UIAssistent));
            CollapsedEvent =
                EventManager.RegisterRoutedEvent(nameof(Collapsed), RoutingStrategy.Direct, typeof(RoutedEventHandler),
                    typeof(UIAssistent));
            
            HeaderProperty = DependencyProperty.Register(
                nameof(Header),
                typeof(string),
                typeof(UIAssistent),
                new FrameworkPropertyMetadata(
                    default(string),
                    FrameworkPropertyMetadataOptions.AffectsRender
                )
            );

            // BindsTwoWayByDefault makes a plain binding on IsExpanded write back to its source,
            // for example when the toggle button changes it. The change callback forwards old and
            // new values to OnIsExpandedChanged.
            IsExpandedProperty = DependencyProperty.Register(
                nameof(IsExpanded),
                typeof(bool),
                typeof(UIAssistent),
                new FrameworkPropertyMetadata(
                    default(bool),
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsMeasure,
                    (o, args) => ((UIAssistent)o).OnIsExpandedChanged((bool)args.OldValue, (bool)args.NewValue)
                )
            );
            // The coerce callback is what enforces the lock: with
            // _IsVisibilityAnimationActiveLocked set, any SetValue resolves to the existing value.
            IsVisibilityAnimationActiveProperty = DependencyProperty.Register(
                nameof(IsVisibilityAnimationActive),
                typeof(bool),
                typeof(UIAssistent),
                new FrameworkPropertyMetadata(
                    default(bool),
                    FrameworkPropertyMetadataOptions.None,
                    default,
                    (o, value) => ((UIAssistent)o)._IsVisibilityAnimationActiveLocked
                        ? ((UIAssistent)o).IsVisibilityAnimationActive
                        : value
                )
            );
            // Points the default style key at this type, so the theme style that supplies the
            // PART_ elements is picked up.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UIAssistent), new FrameworkPropertyMetadata(typeof(UIAssistent)));
        }

        #region Section: Constructors / Destructor

        public UIAssistent()
        {
            UIAnimationBehaviours.SetIsAutoLockedOnStart(this, true);
            _IsInDesignMode = DesignerProperties.GetIsInDesignMode(this);
        }

        #endregion

        #region Section: Public methods

        public void Dispose()
        { }

        public override void OnApplyTemplate()
        {
            // Bindings on parts of a previously applied template are cleared first, so those old
            // elements stop following this control once they are replaced.
            if (_Header != null)
            {
                BindingOperations.ClearBinding(_Header, TextBlock.TextProperty);
                _Header = null;
            }
            if (_ToggleButton != null)
            {
                BindingOperations.ClearBinding(_ToggleButton, ToggleButton.IsCheckedProperty);
                _ToggleButton = null;
            }
            base.OnApplyTemplate();
            // In design mode the method stops after the base call, so no part lookup can throw.
            if (_IsInDesignMode)
            { return; }
            base.ApplyTemplate();
            _Header = GetTemplateChild(HeaderName) as TextBlock;
            if (_Header == null)
            {
                // Generate exception, if the template part is not from type TextBlock
                throw UIExceptions.ThrowUITemplateKeyException(HeaderName, typeof(TextBlock));
            }
            // One-way binding, so Header drives the TextBlock's text and the TextBlock never
            // writes back.
            var headerBinding = new Binding
            {
                Source = this,
                Mode = BindingMode.OneWay,
                Path = new PropertyPath(HeaderProperty)
            };
            BindingOperations.SetBinding(_Header, TextBlock.TextProperty, headerBinding);
            // The toggle button is optional; when present, its two-way IsChecked binding lets a
            // click set IsExpanded, and setting IsExpanded in code updates the button.
            _ToggleButton = GetTemplateChild(ToggleButtonName) as ToggleButton;
            if (_ToggleButton != null)
            {
                var toggleBinding = new Binding
                {
                    Source = this,
                    Mode = BindingMode.TwoWay,
                    Path = new PropertyPath(IsExpandedProperty)
                };
                BindingOperations.SetBinding(_ToggleButton, ToggleButton.IsCheckedProperty, toggleBinding);
            }
            _InfoArea = GetTemplateChild(InfoAreaName) as FrameworkElement;
            if (_InfoArea == null)
            {
                // Generate exception, if the template part is not from type FrameworkElement
                throw UIExceptions.ThrowUITemplateKeyException(InfoAreaName, typeof(FrameworkElement));
            }
            // The callback is registered only when the info area has an animation type defined.
            // When the animation completes, it clears IsVisibilityAnimationActive and, if the
            // control is collapsed by then, raises the Collapsed event that OnIsExpandedChanged
            // held back.
            if (UIAnimationBehaviours.GetTypeOfDefined(_InfoArea) != null)
                UIAnimationBehaviours.SetCompletedCallback(_InfoArea, name =>
                {
                    SetIsVisibilityAnimationActive(false);
                    if (!IsExpanded) // If collapsed
                        RaiseEvent(new RoutedEventArgs(CollapsedEvent));
                });
        }

        #endregion

        #region Section: Events

        /// <summary>
        /// Is raised, if the expander is expanded.
        /// </summary>
        public event RoutedEventHandler Expanded
        {
            add => AddHandler(ExpandedEvent, value);
            remove => RemoveHandler(ExpandedEvent, value);
        }

        /// <summary>
        /// Is raised, if the expander is collapsed.
        /// </summary>
        public event RoutedEventHandler Collapsed
        {
            add => AddHandler(CollapsedEvent, value);
            remove => RemoveHandler(CollapsedEvent, value);
        }

        #endregion

        #region Section: Private methods

        /// <summary>
        /// Clears the lock only around its own SetValue, so the coerce callback lets this one value
        /// through, and then restores it.
        /// </summary>
        private void SetIsVisibilityAnimationActive(bool value)
        {
            _IsVisibilityAnimationActiveLocked = false;
            SetValue(IsVisibilityAnimationActiveProperty, value);
            _IsVisibilityAnimationActiveLocked = true;
        }

        /// <summary>
        /// Nothing happens before a template has supplied _InfoArea. Collapsing with an animation
        /// defined on the info area and not locked sets the active flag and raises no event yet,
        /// because Collapsed comes from the completed callback. Expanding in that state sets the
        /// flag and raises Expanded at once. With no usable animation, either direction raises its
        /// event immediately and leaves the flag untouched.
        /// </summary>
        private void OnIsExpandedChanged(bool oldValue, bool newValue)
        {
            if (oldValue != newValue && _InfoArea != null)
            {
                var isAnimation =
                    UIAnimationBehaviours.GetTypeOfDefined(_InfoArea) != null &&
                    !UIAnimationBehaviours.GetIsLocked(_InfoArea);
                if (isAnimation)
                    SetIsVisibilityAnimationActive(true);
                if (!isAnimation || newValue) // If no animation or If expanded, raise event
                    RaiseEvent(new RoutedEventArgs(newValue ? ExpandedEvent : CollapsedEvent));
            }
        }

        #endregion

        #region Section: Routed events

        /// <summary>
        /// Is raised, if the expander is expanded.
        /// </summary>
        public static readonly RoutedEvent ExpandedEvent;

        /// <summary>
        /// Is raised, if the expander is collapsed.
        /// </summary>
        public static readonly RoutedEvent CollapsedEvent;

        #endregion

        #region Section: Dependency Properties

        /// <summary>
        /// Identifies the <see cref="Header"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty;

        /// <summary>
        /// Identifies the <see cref="IsExpanded"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty;

        /// <summary>
        /// Identifies the <see cref="IsVisibilityAnimationActive"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsVisibilityAnimationActiveProperty;

        #endregion
    }
}
