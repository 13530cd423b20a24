/*
 * Adds step buttons, arrow-key bindings and mouse-wheel stepping on top of the numeric box it
 * derives from. OnApplyTemplate fetches the two repeat buttons and the text box from the template
 * and binds them to two static commands, passing the control and a step type (0, 1 or 2) in an
 * object array. Both commands end in IncreaseOrDecreaseControlValue, which picks the small or
 * large change, takes in any pending typed text and writes the coerced result back to Value.
 * Because every instance shares these commands, notifiers created on Loaded and removed on
 * Unloaded re-raise CanExecuteChanged whenever Value, Minimum or Maximum change.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Implements spinbox control with up/down range.
    /// </summary>
    [TemplatePart(Name = INCREASE_BUTTON_NAME, Type = typeof(RepeatButton))]
    [TemplatePart(Name = DECREASE_BUTTON_NAME, Type = typeof(RepeatButton))]
    public class UISpinBox : UINumericBox, IUIToolBarSpinItem
    {
        public enum UISpinBoxSpacing
        {
            Margin,
            Padding,
            LeftLabelPadding,
            RightLabelPadding,
            MinHeight
        }

        public enum LayerUISpinBoxActive
        {
            BgFill,
            BgStroke,
            Txt,
            Icn,
            Unit
        }

        public enum LayerUISpinBoxDefault
        {
            BgFill,
            BgStroke,
            Txt,
            Icn,
            Unit
        }

        /// <summary>
        /// Automation ids given to the template's increase and decrease buttons in OnApplyTemplate,
        /// so UI automation tools can find the buttons by these ids.
        /// </summary>
        public const string AUTOMATIONID_INCBTN = "UISpinBoxIncreaseButton";
        public const string AUTOMATIONID_DECBTN = "UISpinBoxDecreaseButton";

        /// <summary>
        /// Template part names, used in the TemplatePart attributes and as the keys OnApplyTemplate
        /// passes to GetTemplateChild; OnApplyTemplate throws if either part is absent.
        /// </summary>
        internal const string INCREASE_BUTTON_NAME = "PART_IncreaseButton";
        internal const string DECREASE_BUTTON_NAME = "PART_DecreaseButton";

        /// <summary>
        /// Created on first read and cached in the static field below, so every later read returns
        /// the same key instance.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static ResourceKey RepeatButtonUpStyleKey { get { return _RepeatButtonUpStyleKey ?? (_RepeatButtonUpStyleKey = new ComponentResourceKey(typeof(UISpinBox), "RepeatButtonUpStyle")); } }
        private static ComponentResourceKey _RepeatButtonUpStyleKey;
        /// <summary>
        /// Same lazy creation and caching as the increase style key.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static ResourceKey RepeatButtonDownStyleKey { get { return _RepeatButtonDownStyleKey ?? (_RepeatButtonDownStyleKey = new ComponentResourceKey(typeof(UISpinBox), "RepeatButtonDownStyle")); } }
        private static ComponentResourceKey _RepeatButtonDownStyleKey;

        #region [members]

        /// <summary>
        /// One command instance serves every spin box; its two type arguments match the control and
        /// step type placed in each CommandParameter array, so CanExecute and Execute are evaluated
        /// for the control that raised them.
        /// </summary>
        private static readonly RelayCommand<UISpinBox, Int32> _IncreaseCommand = new RelayCommand<UISpinBox, Int32>(OnIncreaseExecute, OnIncreaseCanExecute);
        private static readonly RelayCommand<UISpinBox, Int32> _DecreaseCommand = new RelayCommand<UISpinBox, Int32>(OnDecreaseExecute, OnDecreaseCanExecute);
        
        #endregion [members]

        #region bound-members

        private RepeatButton _IncreaseButton;
        private RepeatButton _DecreaseButton;
        private UITextBox _TextBox;
        /// <summary>
        /// These notifiers exist only between Loaded and Unloaded and are null before the first
        /// Loaded and after Unloaded.
        /// </summary>
        private DependencyPropertyChangedNotifier<UIRange, double?> _ValueChangedNotifier;
        private DependencyPropertyChangedNotifier<UIRange, double?> _MinimumChangedNotifier;
        private DependencyPropertyChangedNotifier<UIRange, double?> _MaximumChangedNotifier;

        #endregion bound-members

        #region .ctor, dtor

        public UISpinBox()
        {
            // The handler is called once directly, with null event args, so the commands re-query
            // button enablement for the current values at load rather than waiting for the first
            // change.
            Loaded += (sender, args) =>
            {
                _ValueChangedNotifier = new DependencyPropertyChangedNotifier<UIRange, double?>(this, ValueProperty);
                _MinimumChangedNotifier = new DependencyPropertyChangedNotifier<UIRange, double?>(this, MinimumProperty);
                _MaximumChangedNotifier = new DependencyPropertyChangedNotifier<UIRange, double?>(this, MaximumProperty);
                _ValueChangedNotifier.ValueChanged += OnPropertiesChanged;
                _MinimumChangedNotifier.ValueChanged += OnPropertiesChanged;
                _MaximumChangedNotifier.ValueChanged += OnPropertiesChanged;
                OnPropertiesChanged(sender, null);
            };
        }

        /// <summary>
        /// Each notifier is unsubscribed, disposed and nulled; the null checks cover an Unloaded
        /// that has no matching Loaded.
        /// </summary>
        protected override void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (_ValueChangedNotifier != null)
            {
                _ValueChangedNotifier.ValueChanged -= OnPropertiesChanged;
                _ValueChangedNotifier.Dispose();
                _ValueChangedNotifier = null;
            }
            if (_MinimumChangedNotifier != null)
            {
                _MinimumChangedNotifier.ValueChanged -= OnPropertiesChanged;
                _MinimumChangedNotifier.Dispose();
                _MinimumChangedNotifier = null;
            }
            if (_MaximumChangedNotifier != null)
            {
                _MaximumChangedNotifier.ValueChanged -= OnPropertiesChanged;
                _MaximumChangedNotifier.Dispose();
                _MaximumChangedNotifier = null;
            }
            base.OnUnloaded(sender, e);
        }

        #endregion .ctor, dtor

        #region [methods]

        /// <summary>
        /// The template can be applied more than once, so old parts are detached first: commands,
        /// parameters and the text box key bindings are cleared before the new parts are fetched,
        /// and the old elements stop holding the shared commands.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Remove old bindings
            if (_IncreaseButton != null)
            {
                _IncreaseButton.Command = null;
                _IncreaseButton.CommandParameter = null;
                _IncreaseButton = null;
            }
            if (_DecreaseButton != null)
            {
                _DecreaseButton.Command = null;
                _DecreaseButton.CommandParameter = null;
                _DecreaseButton = null;
            }
            if (_TextBox != null)
            {
                _TextBox.InputBindings.Clear();
                _TextBox = null;
            }
            // Apply new bindings
            base.OnApplyTemplate();

            // The as-cast yields null both when a part is missing and when it has the wrong type,
            // and either case throws a NullReferenceException here.
            _IncreaseButton = GetTemplateChild(INCREASE_BUTTON_NAME) as RepeatButton;

            if (_IncreaseButton == null)
            {
                throw new NullReferenceException("Unsuitable template. PART_IncreaseButton control is missing.");
            }

            _DecreaseButton = GetTemplateChild(DECREASE_BUTTON_NAME) as RepeatButton;

            if (_DecreaseButton == null)
            {
                throw new NullReferenceException("Unsuitable template. PART_DecreaseButton control is missing.");
            }

            // The text box part name comes from the _TextBoxName member, not from this class's
            // constants.
            _TextBox = GetTemplateChild(_TextBoxName) as UITextBox;

            if (_TextBox == null)
            {
                throw new NullReferenceException("Unsuitable template. PART_TextBox control is missing.");
            }

            AutomationProperties.SetAutomationId(_IncreaseButton, AUTOMATIONID_INCBTN);
            // The buttons pass step type 2: large change, unless Control is the only modifier
            // held, which gives the small change.
            _IncreaseButton.CommandParameter = new object[] { this, 2 };
            _IncreaseButton.Command = _IncreaseCommand;

            AutomationProperties.SetAutomationId(_DecreaseButton, AUTOMATIONID_DECBTN);
            _DecreaseButton.CommandParameter = new object[] { this, 2 };
            _DecreaseButton.Command = _DecreaseCommand;

            // Inside the text box, plain Up and Down pass type 1 (always the large change), while
            // Ctrl+Up and Ctrl+Down pass type 0 (always the small change).
            _TextBox.InputBindings.Add(new KeyBinding
            {
                Key = Key.Up,
                Command = _IncreaseCommand,
                CommandParameter = new object[] { this, 1 }
            });
            _TextBox.InputBindings.Add(new KeyBinding
            {
                Key = Key.Up,
                Modifiers = ModifierKeys.Control,
                Command = _IncreaseCommand,
                CommandParameter = new object[] { this, 0 }
            });

            _TextBox.InputBindings.Add(new KeyBinding
            {
                Key = Key.Down,
                Command = _DecreaseCommand,
                CommandParameter = new object[] { this, 1 }
            });
            _TextBox.InputBindings.Add(new KeyBinding
            {
                Key = Key.Down,
                Modifiers = ModifierKeys.Control,
                Command = _DecreaseCommand,
                CommandParameter = new object[] { this, 0 }
            });
        }

        /// <summary>
        /// Wheel stepping applies only while keyboard focus is inside the control. A positive Delta
        /// increases and a zero or negative Delta decreases, both with step type 2, so holding
        /// Control gives the small change. Execute runs only if CanExecute allows it and is
        /// followed by RaiseCanExecuteChanged, so the buttons re-query after the value moves.
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (IsKeyboardFocusWithin)
            {
                if (e.Delta > 0)
                {
                    e.Handled = _IncreaseCommand.CanExecute(this, 2);
                    if (e.Handled)
                    {
                        _IncreaseCommand.Execute(this, 2);
                        _IncreaseCommand.RaiseCanExecuteChanged();
                    }
                }
                else
                {
                    e.Handled = _DecreaseCommand.CanExecute(this, 2);
                    if (e.Handled)
                    {
                        _DecreaseCommand.Execute(this, 2);
                        _DecreaseCommand.RaiseCanExecuteChanged();
                    }
                }
                // TextBox 'IsReadOnly' property does not work good, when clicked control automatically change value on a 'dirty' value and shows ugly red outline.
                // To avoid uncertainity behavior we do not allow to change value when user clicked mouse wheel.
                if (!e.Handled)
                {
                    // Even when no step was possible, for example Value already at Maximum and not
                    // periodic, an editable control with a number still marks the event handled,
                    // so the routed wheel event stops here.
                    e.Handled = !IsReadOnly && !double.IsNaN(Value);
                }
            }
        }

        #endregion [methods]

        #region Static methods (Control logic)

        private static void OnIncreaseExecute(UISpinBox control, int type)
        {
            IncreaseOrDecreaseControlValue(control, type, true);
        }

        private static bool OnIncreaseCanExecute(UISpinBox control, int type)
        {
            // Increase is allowed only for an editable control with a numeric Value that is
            // periodic or strictly below Maximum; for example, Value 10 with Maximum 10 disables
            // it unless IsPeriodic is set. The step type plays no part here.
            return !control.IsReadOnly && !double.IsNaN(control.Value) && (control.IsPeriodic || control.Value < control.Maximum);
        }

        private static void OnDecreaseExecute(UISpinBox control, int type)
        {
            IncreaseOrDecreaseControlValue(control, type, false);
        }

        private static bool OnDecreaseCanExecute(UISpinBox control, int type)
        {
            // Mirrors the increase rule: Value must be strictly above Minimum unless the control
            // is periodic.
            return !control.IsReadOnly && !double.IsNaN(control.Value) && (control.IsPeriodic || control.Value > control.Minimum);
        }

        private static void IncreaseOrDecreaseControlValue(UISpinBox control, int type, bool increase)
        {
            // 1: large change, 0: small change, otherwise large change unless Control is pressed
            var large = type == 1 || type != 0 && Keyboard.Modifiers != ModifierKeys.Control;
            double change = large ? control.LargeChange : control.SmallChange;
            // The sign carries the direction, e.g. SmallChange 0.1 on a decrease gives change =
            // -0.1.
            change *= increase ? 1 : -1;
            double oldValue = control.Value;

            // IsTextChanged is a nullable bool, and only true means typed text not yet committed.
            // That text is parsed with the invariant culture; if it yields a double it replaces
            // Value as the step base. The base, coerced, is committed to Value before stepping,
            // and the converter is reset afterwards.
            if (control.IsTextChanged == true)
            {
                var convertedEditText = control._Converter.ConvertBack(control._TextBox.Text, typeof(double), null, CultureInfo.InvariantCulture);
                if (convertedEditText is double)
                {
                    double castedText = (double)convertedEditText;
                    oldValue = castedText;
                }
                control.UpdateBoundValue(ValueProperty, control.CoerceValue(oldValue));
                control._Converter.Reset();
            }
            // The step is applied to that base through MathHelpers.AddValueAsRaster with the
            // control's Precision, then coerced and written through UpdateBoundValue.
            var newValue = MathHelpers.AddValueAsRaster(oldValue, change, control.Precision);
            control.UpdateBoundValue(ValueProperty, control.CoerceValue(newValue));
            // If text changed, we do not want to reset it, it will be done later
            if (control.IsTextChanged != null)
            {
                // Any non-null state becomes true after a step, while null stays null.
                control.IsTextChanged = true;
            }
        }

        #endregion Static methods (Control logic)

        #region .NET events
 
        /// <summary>
        /// All three notifiers share this handler. Raising on the static commands notifies every
        /// source bound to them, across all spin box instances, not only this one.
        /// </summary>
        private void OnPropertiesChanged(object sender, EventArgs eventArgs)
        {
            _IncreaseCommand?.RaiseCanExecuteChanged();
            _DecreaseCommand?.RaiseCanExecuteChanged();
        }

        #endregion .NET events

        #region Interface implementation

        /// <summary>
        /// Explicit interface members forward to the control's own properties.
        /// </summary>
        bool IUIToolBarSpinItem.IsPeriodic
        {
            get { return IsPeriodic; }
        }

        double IUIToolBarSpinItem.SmallChange
        {
            get { return SmallChange; }
        }

        double IUIToolBarSpinItem.LargeChange
        {
            get { return LargeChange; }
        }

        uint IUIToolBarNumericItem.Precision
        {
            get { return Precision; }
        }

        string IUIToolBarNumericItem.EmptyLabel
        {
            // The as-cast yields null for any label content that is not a string.
            get { return EmptyLabel as string; }
        }

        string IUIToolBarNumericItem.RightLabel
        {
            get { return RightLabel as string; }
        }

        object IUIItem.ToolTip
        {
            // Returns whatever object the base ToolTip holds, without conversion.
            get { return base.ToolTip; }
        }

        #endregion Interface implementation
    }
}
