/*
 * Renders a selectable item with a header, description, icon and two command lists, and handles
 * in-place header editing and the fade-in of the additional commands. OnApplyTemplate collects the
 * template parts and may bind IsPrimary to an ancestor's Mode. OnLoaded wires the header and a
 * watcher for validation errors, and OnUnloaded or Dispose takes them down again.
 * IsHeaderInEditMode is coerced to false while read-only. Entering edit mode saves the header,
 * focuses the text box and selects its text on a short timer; Enter, losing focus or deselection
 * commit, and Escape restores the saved header. The nested converters give templates an icon
 * template selector and a progress percentage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Represents a selectable item used in <see cref="UITable"/> and <see cref="UIListBox"/> controls.
    /// </summary>
    [TemplatePart(Name = HeaderControlName, Type = typeof(UITextBox))]
    [TemplatePart(Name = DescriptionControlName, Type = typeof(UITextBlock))]
    [TemplatePart(Name = MainCommandsItemsControlName, Type = typeof(ItemsControl))]
    [TemplatePart(Name = AdditionalCommandsItemsControlName, Type = typeof(ItemsControl))]
    public class UIInfoItem : Control, IDisposable
    {
        /// <summary>
        /// The automation peer delivers this value to applications that check automation IDs
        /// to see whether the control has the correct identity; the application can rely on
        /// AutomationId if it uses the same value consistently.
        /// </summary>
        public const string AUTOMATIONID_HEADER = "UIInfoItemHeaderControl";

        /// <summary>
        /// The automation peer delivers this value to applications that check automation IDs
        /// to see whether the command has the correct identity; the application can rely on
        /// AutomationId if it uses the same value consistently.
        /// </summary>
        public const string AUTOMATIONID_COMMAND = "UIInfoItemCommand";

        /// <summary>
        /// The automation peer delivers this value to applications that check automation IDs
        /// to see whether the main commands have the correct identity; the application can rely on
        /// AutomationId if it uses the same value consistently.
        /// </summary>
        public const string AUTOMATIONID_MAIN_COMMANDS = "UIInfoItemMainCommands";

        /// <summary>
        /// The automation peer delivers this value to applications that check automation IDs
        /// to see whether the additional commands have the correct identity; the application can rely on
        /// AutomationId if it uses the same value consistently.
        /// </summary>
        public const string AUTOMATIONID_ADDITIONAL_COMMANDS = "UIInfoItemAdditionalCommands";

        /// <summary>
        /// Template part names read through GetTemplateChild. OnApplyTemplate throws when the
        /// additional-commands part is missing. A missing or differently typed header part only
        /// leaves the editing hooks unwired. The description and main-commands names are not looked
        /// up in this class.
        /// </summary>
        public const string HeaderControlName = "PART_Header";
        public const string DescriptionControlName = "PART_Description";
        public const string MainCommandsItemsControlName = "PART_MainCommandsItemsControl";
        public const string AdditionalCommandsItemsControlName = "PART_AdditionalCommandsItemsControl";

        /// <summary>
        /// Name and resource key for the tooltip that OnHasErrorsChanged puts on the header text
        /// box. The style is resolved with FindResource starting at that text box, and FindResource
        /// throws when the key cannot be found there.
        /// </summary>
        protected const string ERROR_TOOLTIP_NAME = "errorToolTip";
        protected const string ERROR_TOOLTIP_STYLE_KEY = "UIErrorToolTipStyle";

        /// <summary>
        /// Spacing style keys.
        /// </summary>
        public enum Spacing
        {
            ProjectPadding,
            ProtocolPadding
        }

        /// <summary>
        /// Non active layer style keys.
        /// </summary>
        public enum LayerDefault
        {
            HeaderFg,
            DescriptionFg,
            IcnFg,
            IcnBg,
            BtnIcn
        }

        /// <summary>
        ///  Active layer style keys.
        /// </summary>
        public enum LayerActive
        {
            HeaderFg
        }

        /// <summary>
        ///  Active primary layer style keys.
        /// </summary>
        public enum LayerActivePrimary
        {
            HeaderFg,
            DescriptionFg,
            BtnIcn
        }

        /// <summary>
        /// Duration of a full fade from opacity 0 to 1. UpdateAdditionalCommandsVisibility scales
        /// it by the distance still to cover: from opacity 0.25 the fade lasts 800 × (1 − 0.25) =
        /// 600 ms.
        /// </summary>
        private static readonly TimeSpan _AdditionalCommandsAnimationPeriod = new TimeSpan(0, 0, 0, 0, 800);
        private static readonly IEasingFunction _AdditionalCommandsAnimationEasing = new QuarticEase { EasingMode = EasingMode.EaseInOut };

        /// <summary>
        /// Captured once in the constructor. When true, OnApplyTemplate returns right after the
        /// base call and OnLoaded skips the header lookup, so no template parts, header handlers or
        /// ancestor bindings are set up.
        /// </summary>
        private readonly bool _IsInDesignMode;
        /// <summary>
        /// Header value saved when edit mode starts. Escape writes it back and a successful commit
        /// replaces it with the current Header. It is reset to null whenever edit mode turns off,
        /// so the next edit session saves a fresh value.
        /// </summary>
        private string _HeaderCurrentValue;
        /// <summary>
        /// Fetched with an "as TextBox" cast, so a header part of another type yields null and all
        /// header editing hooks are skipped.
        /// </summary>
        private TextBox _HeaderTextBox;
        private ItemsControl _AdditionalCommandsItemsControl;
        /// <summary>
        /// The clock is held weakly. Once it has been collected, GetRunningAnimation reports no
        /// running animation, and the next fade-in starts a new clock.
        /// </summary>
        private WeakReference<System.Windows.Media.Animation.AnimationClock> _AdditionalCommandsAnimationClock;
        /// <summary>
        /// Watches Validation.HasErrorProperty on this control. It is created in OnLoaded and
        /// disposed in OnUnloaded, so it exists only while the control is loaded.
        /// </summary>
        private Helpers.DependencyPropertyChangedNotifier<UIInfoItem, bool> _HasErrorsNotifier;

        public static readonly DependencyProperty AdditionalCommandsProperty = DependencyProperty.Register(nameof(AdditionalCommands), typeof(IEnumerable<IUIIconButtonItem>), typeof(UIInfoItem), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsArrange));
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register(nameof(Description), typeof(string), typeof(UIInfoItem), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(nameof(Header), typeof(string), typeof(UIInfoItem), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(nameof(Icon), typeof(object), typeof(UIInfoItem), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));
        /// <summary>
        /// Binds two-way by default, so a bound source sees every change in and out of edit mode.
        /// The coerce callback keeps it false while IsReadOnly is true. OnIsHeaderInEditModeChanged
        /// wires or unwires the header focus handlers.
        /// </summary>
        public static readonly DependencyProperty IsHeaderInEditModeProperty = DependencyProperty.Register(nameof(IsHeaderInEditMode), typeof(bool), typeof(UIInfoItem), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsRender, (d, e) => ((UIInfoItem)d).OnIsHeaderInEditModeChanged((bool)e.NewValue), (d, value) => ((UIInfoItem)d).CoerceIsHeaderInEditMode((bool)value)));
        /// <summary>
        /// IsHighlighted, IsHovered and IsPrimary each rerun UpdateAdditionalCommandsVisibility.
        /// Only IsHovered, IsSelected and ShowAdditionalCommandsOnHover decide the outcome, so
        /// changes to the other two simply reapply the current state.
        /// </summary>
        public static readonly DependencyProperty IsHighlightedProperty = DependencyProperty.Register(nameof(IsHighlighted), typeof(bool), typeof(UIInfoItem), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure, (o, args) => ((UIInfoItem)o).UpdateAdditionalCommandsVisibility()));
        public static readonly DependencyProperty IsHoveredProperty = DependencyProperty.Register(nameof(IsHovered), typeof(bool), typeof(UIInfoItem), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure, (o, args) => ((UIInfoItem)o).UpdateAdditionalCommandsVisibility()));
        public static readonly DependencyProperty IsPrimaryProperty = DependencyProperty.Register(nameof(IsPrimary), typeof(bool), typeof(UIInfoItem), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure, (o, args) => ((UIInfoItem)o).UpdateAdditionalCommandsVisibility()));
        /// <summary>
        /// Defaults to true, so header editing stays off until a caller sets it to false. Setting
        /// it back to true forces edit mode off through OnIsReadOnlyChanged.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(nameof(IsReadOnly), typeof(bool), typeof(UIInfoItem), new FrameworkPropertyMetadata(true, (d, e) => ((UIInfoItem)d).OnIsReadOnlyChanged((bool)e.NewValue)));
        /// <summary>
        /// OnIsSelectedChanged commits any pending header edit on deselection, then refreshes the
        /// commands' visibility.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(UIInfoItem), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure, (o, args) => ((UIInfoItem)o).OnIsSelectedChanged((bool)args.NewValue)));
        public static readonly DependencyProperty MainCommandsProperty = DependencyProperty.Register(nameof(MainCommands), typeof(IEnumerable<IUIIconButtonItem>), typeof(UIInfoItem), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsArrange));
        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register(nameof(Mode), typeof(EUIInfoItemModes), typeof(UIInfoItem), new FrameworkPropertyMetadata(EUIInfoItemModes.Normal, FrameworkPropertyMetadataOptions.AffectsMeasure));
        /// <summary>
        /// When true, hovering instead of selection decides whether the additional commands are
        /// shown.
        /// </summary>
        public static readonly DependencyProperty ShowAdditionalCommandsOnHoverProperty = DependencyProperty.Register(nameof(ShowAdditionalCommandsOnHover), typeof(bool), typeof(UIInfoItem), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender, (o, args) => ((UIInfoItem)o).UpdateAdditionalCommandsVisibility()));

        /// <summary>
        /// Multi-value converter for templates. Given a button template and a toggle-button
        /// template, it produces a CommandIconsSelector.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IMultiValueConverter CommandIconsSelectorProvider { get; } = new CommandIconsSelectorProviderInt();

        /// <summary>
        /// Converter that extracts Percentage from an IUIProgressMessage icon value.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IValueConverter IconToPercentageConverter { get; } = new ObjectIconToDoublePercentage();

        [Category(nameof(UI))]
        [Description(nameof(AdditionalCommands) + ".")]
        public IEnumerable<IUIIconButtonItem> AdditionalCommands
        {
            get { return (IEnumerable<IUIIconButtonItem>)GetValue(AdditionalCommandsProperty); }
            set { SetValue(AdditionalCommandsProperty, value); }
        }

        [Category(nameof(UI))]
        [Description(nameof(Description) + ".")]
        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }

        [Category(nameof(UI))]
        [Description(nameof(Header) + ".")]
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        [Category(nameof(UI))]
        [Description(nameof(Icon) + ".")]
        public object Icon
        {
            get { return GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public bool IsHeaderInEditMode
        {
            get { return (bool)GetValue(IsHeaderInEditModeProperty); }
            set { SetValue(IsHeaderInEditModeProperty, value); }
        }

        [Category(nameof(UI))]
        [Description(nameof(IsHighlighted) + ".")]
        public bool IsHighlighted
        {
            get { return (bool)GetValue(IsHighlightedProperty); }
            set { SetValue(IsHighlightedProperty, value); }
        }

        [Category(nameof(UI))]
        [Description(nameof(IsHovered) + ".")]
        public bool IsHovered
        {
            get { return (bool)GetValue(IsHoveredProperty); }
            set { SetValue(IsHoveredProperty, value); }
        }

        [Category(nameof(UI))]
        [Description(nameof(IsPrimary) + ".")]
        public bool IsPrimary
        {
            get { return (bool)GetValue(IsPrimaryProperty); }
            set { SetValue(IsPrimaryProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        [Category(nameof(UI))]
        [Description(nameof(IsSelected) + ".")]
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        [Category(nameof(UI))]
        [Description(nameof(MainCommands) + ".")]
        public IEnumerable<IUIIconButtonItem> MainCommands
        {
            get { return (IEnumerable<IUIIconButtonItem>)GetValue(MainCommandsProperty); }
            set { SetValue(MainCommandsProperty, value); }
        }

        [Category(nameof(UI))]
        [Description(nameof(Mode) + ".")]
        public EUIInfoItemModes Mode
        {
            get { return (EUIInfoItemModes)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        [Category(nameof(UI))]
        [Description(nameof(ShowAdditionalCommandsOnHover) + ".")]
        public bool ShowAdditionalCommandsOnHover
        {
            get { return (bool)GetValue(ShowAdditionalCommandsOnHoverProperty); }
            set { SetValue(ShowAdditionalCommandsOnHoverProperty, value); }
        }

        static UIInfoItem()
        {
            // Points default style lookup at this type, so the theme style keyed by UIInfoItem
            // applies instead of Control's.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(UIInfoItem), new FrameworkPropertyMetadata(typeof(UIInfoItem)));
        }

        /// <summary>
        /// Render-priority timer with a 10 ms interval. It runs SelectAll on the header box after
        /// focus or a double-click, once the current input handling has finished. The Tick handler
        /// stops it after one run.
        /// </summary>
        private DispatcherTimer _SelectAllTextTimer = new DispatcherTimer(DispatcherPriority.Render) { Interval = TimeSpan.FromMilliseconds(10) };

        /// <summary>
        /// Creates a new <see cref="UIInfoItem"/> instance.
        /// </summary>
        public UIInfoItem()
        {
            // Loaded and Unloaded can fire more than once as the element enters and leaves the
            // visual tree. OnLoaded recreates what OnUnloaded tore down.
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            _IsInDesignMode = DesignerProperties.GetIsInDesignMode(this);
        }
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // OnUnloaded clears _HeaderTextBox, so after a reload the header part is fetched and
            // wired here again. When OnApplyTemplate has already set it, this step is skipped and
            // no second subscription is made.
            if (_HeaderTextBox == null && !_IsInDesignMode)
            {
                _HeaderTextBox = GetTemplateChild(HeaderControlName) as TextBox;
                if (_HeaderTextBox != null)
                {
                    _HeaderTextBox.MouseLeftButtonDown += OnHeaderMouseLeftButtonDown;
                }
            }
            if (_HasErrorsNotifier is null)
            {
                _HasErrorsNotifier = new DependencyPropertyChangedNotifier<UIInfoItem, bool>(this, Validation.HasErrorProperty);
                _HasErrorsNotifier.ValueChanged += OnHasErrorsChanged;
                // If errors already exist at load time, the notifier reports no change. The
                // handler is therefore called directly, with the notifier as sender so it can read
                // Source.
                if (_HasErrorsNotifier.Value)
                {
                    OnHasErrorsChanged(_HasErrorsNotifier, null);
                }
            }
        }

        /// <summary>
        /// Also called by Dispose with a null RoutedEventArgs, so overrides must not rely on e.
        /// </summary>
        protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (_HeaderTextBox != null)
            {
                _HeaderTextBox.MouseLeftButtonDown -= OnHeaderMouseLeftButtonDown;
                _HeaderTextBox = null;
            }

            if (_HasErrorsNotifier != null)
            {
                _HasErrorsNotifier.ValueChanged -= OnHasErrorsChanged;
                _HasErrorsNotifier.Dispose();
                _HasErrorsNotifier = null;
            }
        }

        public void Dispose()
        {
            // Runs synchronously on the control's dispatcher. Unloaded is detached first so that a
            // later unload does not repeat the teardown. Nothing is dispatched when Dispatcher is
            // null.
            Dispatcher?.Invoke(new Action(() =>
            {
                Unloaded -= OnUnloaded;
                OnUnloaded(this, null);
            }));

            _SelectAllTextTimer.Stop();
            _SelectAllTextTimer = null;
        }

        /// <inheritdoc />
        public override void OnApplyTemplate()
        {
            // Before the new template's parts are taken, references to the old ones are dropped.
            // Any fade on the old commands part is stopped and its opacity set to 0.
            _HeaderTextBox = null;
            if (_AdditionalCommandsItemsControl != null)
            {
                StopRunningAnimation();
                _AdditionalCommandsItemsControl.Opacity = 0;
                _AdditionalCommandsItemsControl = null;
            }

            base.OnApplyTemplate();

            if (_IsInDesignMode) return;

            ApplyTemplate();

            _HeaderTextBox = GetTemplateChild(HeaderControlName) as TextBox;
            _AdditionalCommandsItemsControl = GetTemplateChild(AdditionalCommandsItemsControlName) as ItemsControl;

            if (_AdditionalCommandsItemsControl == null)
            {
                // A template without the additional-commands ItemsControl is rejected, because the
                // visibility logic depends on it.
                throw Helpers.Exceptions.UIExceptions.ThrowUITemplateKeyException(AdditionalCommandsItemsControlName, typeof(ItemsControl));
            }

            // Not animated, so a freshly applied template shows the commands at their correct
            // opacity at once.
            UpdateAdditionalCommandsVisibility(false);

            if (_HeaderTextBox != null)
            {
                _HeaderTextBox.MouseLeftButtonDown += OnHeaderMouseLeftButtonDown;
                AutomationProperties.SetAutomationId(_HeaderTextBox, AUTOMATIONID_HEADER);
            }

            // Skipped when IsPrimary already has a binding, so a caller's binding wins. Otherwise
            // IsPrimary is bound to the nearest UITable's Mode and is true when that Mode equals
            // EUISelectionType.Primary. The UIListBox lookup happens only when no UITable ancestor
            // is found.
            if (BindingOperations.GetBindingExpression(this, IsPrimaryProperty) == null)
            {
                DependencyObject ancestor = this.FindAncestor(typeof(UITable));
                if (ancestor != null)
                {
                    BindingOperations.SetBinding(this, IsPrimaryProperty, new Binding
                    {
                        Source = ancestor,
                        Path = new PropertyPath(UITable.ModeProperty),
                        Converter = IsEqualToParameter.Instance,
                        ConverterParameter = EUISelectionType.Primary
                    });
                }
                else
                {
                    ancestor = this.FindAncestor(typeof(UIListBox));
                    if (ancestor != null)
                    {
                        BindingOperations.SetBinding(this, IsPrimaryProperty, new Binding
                        {
                            Source = ancestor,
                            Path = new PropertyPath(UIListBox.ModeProperty),
                            Converter = IsEqualToParameter.Instance,
                            ConverterParameter = EUISelectionType.Primary
                        });
                    }
                }
            }
        }

        /// <inheritdoc />
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new UIInfoItemAutomationPeer(this);
        }

        /// <inheritdoc />
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Keys act only when the item is editable. Escape cancels the edit and restores the
            // saved header, Return or Enter commit it, and F2 enters edit mode if it is not
            // already on.
            base.OnKeyDown(e);

            if (IsReadOnly == false)
            {
                if (e.Key == Key.Escape || e.Key == Key.Return || e.Key == Key.Enter)
                {
                    ValidateHeaderUpdate(acceptValue: e.Key == Key.Return || e.Key == Key.Enter);
                }
                else if (e.Key == Key.F2 && IsHeaderInEditMode == false)
                {
                    this.UpdateBoundValue(IsHeaderInEditModeProperty, true);
                }
            }
        }

        /// <summary>
        /// Deselecting commits the edit. If validation errors exist, ValidateHeaderUpdate leaves
        /// edit mode on.
        /// </summary>
        private void OnIsSelectedChanged(bool newValue)
        {
            if (newValue == false)
            {
                ValidateHeaderUpdate(acceptValue: true);
            }

            UpdateAdditionalCommandsVisibility();
        }

        /// <summary>
        /// Edit mode is pushed to false explicitly, because coercion alone is not re-run when
        /// IsReadOnly changes.
        /// </summary>
        private void OnIsReadOnlyChanged(bool isReadOnly)
        {
            if (isReadOnly && IsHeaderInEditMode)
            {
                this.UpdateBoundValue(IsHeaderInEditModeProperty, false);
            }
        }

        /// <summary>
        /// Example: with IsReadOnly true, a request for true is coerced to false, while a request
        /// for false always passes through unchanged.
        /// </summary>
        private bool CoerceIsHeaderInEditMode(bool isHeaderInEditMode)
        {
            var coercedValue = isHeaderInEditMode;
            if (coercedValue && IsReadOnly)
            {
                coercedValue = false;
            }

            return coercedValue;
        }
        /// <summary>
        /// Leaving edit mode clears the saved header even when no header box exists. Without a box,
        /// that is the only work done.
        /// </summary>
        private void OnIsHeaderInEditModeChanged(bool isInEditMode)
        {
            if (!isInEditMode) _HeaderCurrentValue = null;
            if (_HeaderTextBox == null) return;

            // Makes the header box's Focusable binding, if any, re-read its source before Focus is
            // called below.
            BindingExpressionBase be = BindingOperations.GetBindingExpressionBase(_HeaderTextBox, UIElement.FocusableProperty);
            be?.UpdateTarget();

            if (isInEditMode)
            {
                // An existing saved value is kept, so the header from the start of the session
                // stays the one Escape restores.
                if (_HeaderCurrentValue == null)
                {
                    _HeaderCurrentValue = Header;
                }

                _HeaderTextBox.GotFocus += OnHeaderTextGotFocus;
                _HeaderTextBox.LostFocus += OnHeaderTextLostFocus;

                // Tick handler that selects all header text once and then stops the timer.
                _SelectAllTextTimer.Tick += (d, e) =>
                {
                    _HeaderTextBox.SelectAll();
                    _SelectAllTextTimer.Stop();
                };

                _HeaderTextBox.Focus();
            }
            else
            {
                _HeaderTextBox.GotFocus -= OnHeaderTextGotFocus;
                _HeaderTextBox.LostFocus -= OnHeaderTextLostFocus;
            }
        }

        /// <summary>
        /// Focus starts the select-all timer instead of selecting right away. The event is marked
        /// handled.
        /// </summary>
        private void OnHeaderTextGotFocus(object sender, RoutedEventArgs e)
        {
            _SelectAllTextTimer.Start();
            e.Handled = true;
        }

        /// <summary>
        /// Moving focus away from the header counts as accepting the edit.
        /// </summary>
        private void OnHeaderTextLostFocus(object sender, RoutedEventArgs e)
        {
            ValidateHeaderUpdate(acceptValue: true);
        }

        /// <summary>
        /// Does nothing outside edit mode. Accepting commits only when this control has no
        /// validation errors: the saved header is updated and edit mode ends, otherwise edit mode
        /// stays on. Cancelling restores the saved header and always ends edit mode. Example: the
        /// saved header is "A", the user types "B" and presses Escape, so Header becomes "A" again.
        /// </summary>
        private void ValidateHeaderUpdate(bool acceptValue = true)
        {
            if (IsHeaderInEditMode == false) return;

            if (acceptValue)
            {
                if (Validation.GetHasError(this) == false)
                {
                    _HeaderCurrentValue = Header;
                    this.UpdateBoundValue(IsHeaderInEditModeProperty, false);
                }
            }
            else
            {
                if (_HeaderCurrentValue != Header)
                {
                    this.UpdateBoundValue(HeaderProperty, _HeaderCurrentValue);
                }
                this.UpdateBoundValue(IsHeaderInEditModeProperty, false);
            }
        }
        private void UpdateAdditionalCommandsVisibility(bool isAnimated = true)
        {
            if (_AdditionalCommandsItemsControl != null)
            {
                // Target state: opaque when hovered if ShowAdditionalCommandsOnHover is true,
                // otherwise when selected.
                var isOpaque = ShowAdditionalCommandsOnHover ? IsHovered : IsSelected;

                // Only fading in is animated. Hiding, or any call with isAnimated false, stops the
                // clock and sets Opacity directly, so the commands disappear at once.
                if (isAnimated && isOpaque)
                {
                    var animationClock = GetRunningAnimation();

                    // A clock that is still alive is left alone, so repeated triggers during a
                    // fade do not restart it.
                    if (animationClock == null)
                    {
                        var animation = new System.Windows.Media.Animation.DoubleAnimation(
                            1,
                            new Duration(new TimeSpan((long)(_AdditionalCommandsAnimationPeriod.Ticks * (1 - _AdditionalCommandsItemsControl.Opacity)))))
                        {
                            EasingFunction = _AdditionalCommandsAnimationEasing,
                            FillBehavior = System.Windows.Media.Animation.FillBehavior.HoldEnd
                        };
                        // On completion, the current state is re-evaluated and written as the
                        // local Opacity. The base value then matches what should show once the
                        // clock is removed.
                        animation.Completed += (sender, args) => _AdditionalCommandsItemsControl.Opacity = (ShowAdditionalCommandsOnHover ? IsHovered : IsSelected) ? 1 : 0;

                        var clock = animation.CreateClock();

                        _AdditionalCommandsAnimationClock = new WeakReference<System.Windows.Media.Animation.AnimationClock>(clock);

                        _AdditionalCommandsItemsControl.ApplyAnimationClock(OpacityProperty, clock);
                    }
                }
                else
                {
                    StopRunningAnimation();
                    _AdditionalCommandsItemsControl.Opacity = isOpaque ? 1 : 0;
                }
            }
        }

        /// <summary>
        /// Returns null when no clock was stored or the weak reference's target has been collected.
        /// </summary>
        private System.Windows.Media.Animation.AnimationClock GetRunningAnimation()
        {
            System.Windows.Media.Animation.AnimationClock value = null;
            return _AdditionalCommandsAnimationClock?.TryGetTarget(out value) == true ? value : null;
        }

        /// <summary>
        /// Stopping and removing the clock through its controller takes the animated value off
        /// Opacity, so the local value shows again. The reference is cleared first.
        /// </summary>
        private void StopRunningAnimation()
        {
            var animationClock = GetRunningAnimation();
            if (animationClock?.Controller != null)
            {
                _AdditionalCommandsAnimationClock = null;

                animationClock.Controller.Stop();
                animationClock.Controller.Remove();
            }
        }

        /// <summary>
        /// Needs the notifier as sender to reach the watched element; with any other sender, source
        /// is null and nothing happens. It also returns when there is no header box or the box has
        /// no error template. Each change replaces the tooltip with a fresh one that lists the
        /// current errors, or clears it once the errors are gone.
        /// </summary>
        private void OnHasErrorsChanged(object sender, EventArgs e)
        {
            var sourceNotifier = sender as Helpers.DependencyPropertyChangedNotifier<UIInfoItem, bool>;
            var source = sourceNotifier?.Source;

            if (_HeaderTextBox is null || Validation.GetErrorTemplate(_HeaderTextBox) is null || source is null)
            {
                return;
            }

            if (Validation.GetHasError(source))
            {
                _HeaderTextBox.ToolTip = new Controls.UIToolTip
                {
                    Name = ERROR_TOOLTIP_NAME,
                    Content = Validation.GetErrors(source),
                    Style = _HeaderTextBox.FindResource(ERROR_TOOLTIP_STYLE_KEY) as Style
                };
            }
            else
            {
                _HeaderTextBox.ToolTip = null;
            }
        }

        /// <summary>
        /// Only double-clicks on an editable header count. The first double-click enters edit mode,
        /// and a later one while editing reselects all the text. The event is marked handled in
        /// both cases.
        /// </summary>
        private void OnHeaderMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsReadOnly) return;

            if (e.ClickCount == 2)
            {
                if (IsHeaderInEditMode)
                {
                    _SelectAllTextTimer.Start();
                }
                else
                {
                    this.UpdateBoundValue(IsHeaderInEditModeProperty, true);
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Picks icon templates for command items. Toggle items are checked first and fall back to
        /// the button template when no toggle template was given. Any other item uses the base
        /// selector.
        /// </summary>
        private class CommandIconsSelector : DataTemplateSelector
        {
            private readonly DataTemplate _ButtonIconTemplate;
            private readonly DataTemplate _ToggleButtonIconTemplate;
            public CommandIconsSelector(DataTemplate buttonIconTemplate, DataTemplate toggleButtonIconTemplate)
            {
                _ButtonIconTemplate = buttonIconTemplate;
                _ToggleButtonIconTemplate = toggleButtonIconTemplate;
            }

            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                DataTemplate retVal = null;

                if (item is IUIIconToggleButtonItem)
                {
                    retVal = _ToggleButtonIconTemplate ?? _ButtonIconTemplate;
                }
                else if (item is IUIIconButtonItem)
                {
                    retVal = _ButtonIconTemplate;
                }

                return retVal ?? base.SelectTemplate(item, container);
            }
        }

        private class CommandIconsSelectorProviderInt : IMultiValueConverter
        {
            /// <summary>
            /// Expects exactly two DataTemplates, the button template then the toggle template. For
            /// any other input it returns Binding.DoNothing, so the target keeps its previous
            /// value. A new selector is built on each evaluation.
            /// </summary>
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                if (values == null || values.Length != 2 || !(values[0] is DataTemplate) || !(values[1] is DataTemplate))
                {
                    return Binding.DoNothing;
                }

                return new CommandIconsSelector((DataTemplate)values[0], (DataTemplate)values[1]);
            }

            /// <summary>
            /// Conversion works one way only; binding back throws.
            /// </summary>
            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        private class ObjectIconToDoublePercentage : IValueConverter
        {
            /// <summary>
            /// An unset value or anything that is not an IUIProgressMessage yields
            /// Binding.DoNothing, leaving the bound target unchanged. Otherwise its Percentage is
            /// returned.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value == DependencyProperty.UnsetValue || !(value is IUIProgressMessage iconItem))
                {
                    return Binding.DoNothing;
                }

                return iconItem.Percentage;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
