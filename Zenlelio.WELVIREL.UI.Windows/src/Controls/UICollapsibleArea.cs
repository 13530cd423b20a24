/*
 * Implements an area that can be expanded and collapsed through IsExpanded, an expander toggle
 * button, a double click on the header background, or a fixed State. State decides whether the
 * user may toggle: when it is not TwoWay, IsExpanded is coerced to a fixed value and both buttons
 * stop taking hits. Initialize wires the template parts and then replays the current IsExpanded so
 * the collapsible element starts in the matching visibility. When the collapsible element carries
 * an animation behaviour, IsVisibilityAnimationActive is true while the animation runs and
 * Collapsed is raised only once it completes; Expanded is raised at once.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    using UI.Enumerations;

    /// <summary>
    /// Represents a collapsible area.
    /// </summary>
    [TemplatePart(Name = EXPANDER_TOGGLE_BUTTON_NAME, Type = typeof(ToggleButton))]
    [TemplatePart(Name = HEADER_BACKGROUND_BUTTON_NAME, Type = typeof(Button))]
    [TemplatePart(Name = COLLAPSIBLE_ELEMENT_NAME, Type = typeof(FrameworkElement))]
    public abstract partial class UICollapsibleArea : UIArea
    {
        #region FIELDS
        private ToggleButton _ExpanderToggleButton;
        private Button _HeaderBackgroundButton;
        private FrameworkElement _CollapsibleElement;
        /// <summary>
        /// Starts true so that coercion of IsVisibilityAnimationActive rejects every outside
        /// SetValue; only SetIsVisibilityAnimationActive lifts it briefly.
        /// </summary>
        private bool _IsVisibilityAnimationActiveLocked = true;
        #endregion
        #region ATTACHED EVENTS
        /// <summary>
        /// Identifies the ExpandedEvent routed event.
        /// </summary>
        public static readonly RoutedEvent ExpandedEvent = EventManager.RegisterRoutedEvent(
            name: nameof(Expanded),
            routingStrategy: RoutingStrategy.Direct,
            handlerType: typeof(RoutedEventHandler),
            ownerType: typeof(UICollapsibleArea));
        /// <summary>
        /// Identifies the CollapsedEvent routed event.
        /// </summary>
        public static readonly RoutedEvent CollapsedEvent = EventManager.RegisterRoutedEvent(
            name: nameof(Collapsed),
            routingStrategy: RoutingStrategy.Direct,
            handlerType: typeof(RoutedEventHandler),
            ownerType: typeof(UICollapsibleArea));
        #endregion
        #region ATTACHED PROPERTIES
        /// <summary>
        /// Identifies the dependency property IsExpanded.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register(
            name: nameof(IsExpanded),
            propertyType: typeof(bool),
            ownerType: typeof(UICollapsibleArea),
            typeMetadata: new FrameworkPropertyMetadata(
                defaultValue: false,
                flags: FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsMeasure,
                propertyChangedCallback: (o, args) => ((UICollapsibleArea)o).OnIsExpandedChanged((bool)args.OldValue, (bool)args.NewValue),
                coerceValueCallback: (o, value) => ((UICollapsibleArea)o).CoerceIsExpanded(value is bool ? (bool)value : ((UICollapsibleArea)o).IsExpanded)));
        /// <summary>
        /// Identifies the dependency property IsVisibilityAnimationActive.
        /// </summary>
        public static readonly DependencyProperty IsVisibilityAnimationActiveProperty = DependencyProperty.Register(
            name: nameof(IsVisibilityAnimationActive),
            propertyType: typeof(bool),
            ownerType: typeof(UICollapsibleArea),
            typeMetadata: new FrameworkPropertyMetadata(
                defaultValue: false,
                flags: FrameworkPropertyMetadataOptions.None,
                propertyChangedCallback: null,
                coerceValueCallback: (o, value) => ((UICollapsibleArea)o)._IsVisibilityAnimationActiveLocked ? ((UICollapsibleArea)o).IsVisibilityAnimationActive : value));
        /// <summary>
        /// Identifies the dependency property State.
        /// </summary>
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register(
            name: nameof(State),
            propertyType: typeof(EUICollapsibleAreaExpanderState),
            ownerType: typeof(UICollapsibleArea),
            typeMetadata: new FrameworkPropertyMetadata(
                defaultValue: EUICollapsibleAreaExpanderState.TwoWay,
                flags: FrameworkPropertyMetadataOptions.AffectsMeasure,
                propertyChangedCallback: (o, args) => ((UICollapsibleArea)o).OnStateChanged((EUICollapsibleAreaExpanderState)args.OldValue, (EUICollapsibleAreaExpanderState)args.NewValue)));
        #endregion
        #region DEFINITIONS
        /// <summary>
        /// Use in control templates to enable them to be usable by derived types.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected internal const string EXPANDER_TOGGLE_BUTTON_NAME = "PART_ExpanderToggleButton";
        /// <summary>
        /// Name of the optional button whose double click toggles IsExpanded.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected internal const string HEADER_BACKGROUND_BUTTON_NAME = "PART_HeaderBackgroundButton";
        /// <summary>
        /// Name of the optional element whose visibility follows IsExpanded.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected internal const string COLLAPSIBLE_ELEMENT_NAME = "PART_CollapsibleElement";

        /// <summary>
        /// Defines the available increment keys.
        /// </summary>
        public enum SpacingUICollapsibleArea
        {
            HeaderOverlap,
            ToggleButtonWidth
        }

        /// <summary>
        /// Defines the available content icon brush keys.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public enum LayerUICollapsibleAreaDefault
        {
            Icn
        }
        #endregion
        #region STATIC METHODS
        /// <summary>
        /// Gets a predefined animation behaviours initializer, that handles the double animation rotation transform of the given element.
        /// </summary>
        public static UIAnimationBehavioursTargetInitializerType UICollapsibleAreaDoubleAnimationOfRotateTransformInitializer { get; } = (element, path, state) =>
        {
            // The rotation angle comes from the element's configured From and To values of its
            // double animation behaviour.
            var to = UIDoubleAnimationBehaviours.GetTo(element);
            var from = UIDoubleAnimationBehaviours.GetFrom(element);

            // If either bound is NaN, a plain RotateTransform with angle 0 is installed.
            if (double.IsNaN(@to) || double.IsNaN(from))
            {
                element.RenderTransform = new RotateTransform();
            }
            else
            {
                // Forward starts at To, any other state at From; for example From 0 and To 180
                // give 180 degrees when Forward and 0 otherwise.
                element.RenderTransform = new RotateTransform(state == EUIAnimationBehavioursExecutionState.Forward ? @to : from);
            }
        };
        #endregion
        #region PUBLIC PROPERTIES
        /// <summary>
        /// Gets or sets a value indicating whether this area is expanded.
        /// </summary>
        [Category("UI")]
        [Description("Gets or sets a value indicating whether this area is expanded.")]
        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        /// <summary>
        /// Gets a value that determines whether some value is currently changing or not.
        /// </summary>
        [Category("UI")]
        [Description("Gets a value that determines whether some value is currently changing or not.")]
        public bool IsVisibilityAnimationActive
        {
            get => (bool) GetValue(IsVisibilityAnimationActiveProperty);
            // The setter always throws; the value changes only through
            // SetIsVisibilityAnimationActive, and coercion also holds it against direct SetValue
            // calls.
            set => throw new Exception($"An attempt to modify read-only property {nameof(IsVisibilityAnimationActive)}");
        }

        /// <summary>
        /// Gets or sets the expand state.
        /// </summary>
        [Category("UI")]
        [Description("Gets or sets the expand state.")]
        public EUICollapsibleAreaExpanderState State
        {
            get { return (EUICollapsibleAreaExpanderState)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }
        #endregion
        #region PUBLIC EVENTS
        /// <summary>
        /// Occurs when this area is expanded.
        /// </summary>
        public event RoutedEventHandler Expanded
        {
            add { AddHandler(ExpandedEvent, value); }
            remove { RemoveHandler(ExpandedEvent, value); }
        }
        /// <summary>
        /// Occurs when this area is collapsed.
        /// </summary>
        public event RoutedEventHandler Collapsed
        {
            add { AddHandler(CollapsedEvent, value); }
            remove { RemoveHandler(CollapsedEvent, value); }
        }
        #endregion
        #region CONSTRUCTORS
        /// <summary>
        /// Initializes a new instance of the area.
        /// </summary>
        protected UICollapsibleArea()
        {
            // Sets UIAnimationBehaviours' auto-lock-on-start flag on this area when it is
            // constructed.
            UIAnimationBehaviours.SetIsAutoLockedOnStart(this, true);
        }
        #endregion
        #region PROTECTED METHODS
        /// <summary>
        /// Called when the area is initialized.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // ReSharper disable VirtualMemberCallInConstructor

            // Expander toggle button.
            _ExpanderToggleButton = this.GetTemplateChild<ToggleButton>(EXPANDER_TOGGLE_BUTTON_NAME);
            
            // Two-way, so clicking the toggle button writes IsExpanded and a programmatic change
            // updates the button; the write still passes CoerceIsExpanded. The toggle button is
            // bound without a null check, unlike the other two parts.
            BindingOperations.SetBinding(
                target: _ExpanderToggleButton,
                dp: ToggleButton.IsCheckedProperty,
                binding: new Binding
                {
                    Source = this,
                    Path = new PropertyPath(IsExpandedProperty),
                    Mode = BindingMode.TwoWay
                });
            // The button takes hits only while State equals TwoWay, so a fixed State cannot be
            // toggled by the user.
            BindingOperations.SetBinding(
                target: _ExpanderToggleButton,
                dp: IsHitTestVisibleProperty,
                binding: new Binding
                {
                    Source = this,
                    Path = new PropertyPath(StateProperty),
                    Converter = Helpers.IsEqualToParameter.Instance,
                    ConverterParameter = EUICollapsibleAreaExpanderState.TwoWay
                });
            // Visibility follows the button's own IsHitTestVisible, so the button is collapsed
            // whenever State is not TwoWay.
            BindingOperations.SetBinding(
                target: _ExpanderToggleButton,
                dp: VisibilityProperty,
                binding: new Binding
                {
                    RelativeSource = new RelativeSource(RelativeSourceMode.Self),
                    Path = new PropertyPath(IsHitTestVisibleProperty),
                    Converter = Helpers.BoolToVisibilityCollapsed.Instance
                });
            
            // Background header button.
            _HeaderBackgroundButton = GetTemplateChild(HEADER_BACKGROUND_BUTTON_NAME) as Button;

            if (_HeaderBackgroundButton != null)
            {
                // Same TwoWay gate as the toggle button, so a fixed State also ignores clicks on
                // the header background.
                BindingOperations.SetBinding(
                    target: _HeaderBackgroundButton,
                    dp: IsHitTestVisibleProperty,
                    binding: new Binding
                    {
                        Source = this,
                        Path = new PropertyPath(StateProperty),
                        Converter = Helpers.IsEqualToParameter.Instance,
                        ConverterParameter = EUICollapsibleAreaExpanderState.TwoWay
                    });

                _HeaderBackgroundButton.MouseDoubleClick += OnHeaderBackgroundButtonMouseDoubleClick;
            }

            // Collapsible element.
            _CollapsibleElement = GetTemplateChild(COLLAPSIBLE_ELEMENT_NAME) as FrameworkElement;

            // The completion callback is registered only when an animation behaviour type is
            // defined on the element; without one, OnIsExpandedChanged raises both events itself.
            if (_CollapsibleElement != null && UIAnimationBehaviours.GetTypeOfDefined(_CollapsibleElement) != null)
            {
                UIAnimationBehaviours.SetCompletedCallback(_CollapsibleElement, name =>
                {
                    // Runs when the element's animation finishes: clears the active flag and, if
                    // the area ended collapsed, raises the Collapsed event that
                    // OnIsExpandedChanged held back.
                    SetIsVisibilityAnimationActive(false);

                    if (IsExpanded == false)
                    {
                        RaiseEvent(new RoutedEventArgs(CollapsedEvent));
                    }
                });
            }

            // Old and new values are made to differ on purpose, so the guard in
            // OnIsExpandedChanged cannot skip this first pass and the element's visibility and
            // events match the initial IsExpanded.
            OnIsExpandedChanged(!IsExpanded, IsExpanded);

            // ReSharper restore VirtualMemberCallInConstructor
        }

        /// <summary>
        /// Called when the area instance is disposing.
        /// </summary>
        protected override void Release()
        {
            if (_ExpanderToggleButton != null)
            {
                BindingOperations.ClearBinding(_ExpanderToggleButton, ToggleButton.IsCheckedProperty);
                _ExpanderToggleButton = null;
            }

            if (_HeaderBackgroundButton != null)
            {
                _HeaderBackgroundButton.MouseDoubleClick -= OnHeaderBackgroundButtonMouseDoubleClick;
                _HeaderBackgroundButton = null;
            }

            if (_CollapsibleElement != null)
            {
                if (UIAnimationBehaviours.GetTypeOfDefined(_CollapsibleElement) != null)
                {
                    UIAnimationBehaviours.SetCompletedCallback(_CollapsibleElement, null);
                }
                _CollapsibleElement = null;
            }

            base.Release();
        }
        
        /// <summary>
        /// Changes callback, that is called when the <seealso cref="IsExpanded"/> property changed.
        /// </summary>
        protected virtual void OnIsExpandedChanged(bool oldValue, bool newValue)
        {
            // Before the template is applied there is no collapsible element, so changes are
            // ignored until Initialize replays the current value.
            if (oldValue == newValue || _CollapsibleElement == null)
            {
                return;
            }
            
            Type type = UIAnimationBehaviours.GetTypeOfDefined(_CollapsibleElement);
            // An animation counts only when a behaviour type is defined and the element is not
            // locked; a locked element is treated as having no animation.
            bool hasAnimation = type != null && UIAnimationBehaviours.GetIsLocked(_CollapsibleElement) == false;

            if (hasAnimation)
            {
                SetIsVisibilityAnimationActive(true);
            }

            // Visibility is set directly when there is no behaviour or the behaviour is
            // UIVisibilityAnimationBehaviours; for any other behaviour type Visibility is not
            // touched here.
            if (type == null || type == typeof(UIVisibilityAnimationBehaviours))
            {
                _CollapsibleElement.Visibility = newValue ? Visibility.Visible : Visibility.Collapsed;
            }

            // Expanding always raises Expanded now, while collapsing raises Collapsed now only
            // without a running animation. Example: collapsing with an unlocked animation sets the
            // active flag, raises nothing here, and leaves Collapsed to the completion callback.
            if ((hasAnimation == false) | newValue)
            {
                RaiseEvent(new RoutedEventArgs(newValue ? ExpandedEvent : CollapsedEvent));
            }
        }

        /// <summary>
        /// Coercion callback, that is called when the <seealso cref="IsExpanded"/> property is being coerced.
        /// </summary>
        protected virtual bool CoerceIsExpanded(bool value) => (State == EUICollapsibleAreaExpanderState.TwoWay) ? value : State == EUICollapsibleAreaExpanderState.One;
        /// <summary>
        /// Changes callback, that is called when the <seealso cref="State"/> property changed.
        /// </summary>
        protected virtual void OnStateChanged(EUICollapsibleAreaExpanderState oldValue, EUICollapsibleAreaExpanderState newValue)
        {
            // Re-coercing applies the new State at once: switching to One expands the area, and
            // switching back to TwoWay lets the requested value apply again.
            CoerceValue(IsExpandedProperty);
        }
        #endregion
        #region PRIVATE METHODS
        /// <summary>
        /// Coercion runs inside SetValue, so the lock must be lifted before the call and restored
        /// right after; otherwise the coercion callback would return the old value.
        /// </summary>
        private void SetIsVisibilityAnimationActive(bool value)
        {
            _IsVisibilityAnimationActiveLocked = false;
            SetValue(IsVisibilityAnimationActiveProperty, value);
            _IsVisibilityAnimationActiveLocked = true;
        }

        private void OnHeaderBackgroundButtonMouseDoubleClick(object sender, MouseButtonEventArgs args)
        {
            // The new value still passes CoerceIsExpanded, so with a fixed State the toggle has no
            // effect.
            IsExpanded = !IsExpanded;
        }
        #endregion
    }
}
