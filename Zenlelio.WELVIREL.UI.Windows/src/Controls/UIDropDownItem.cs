/*
 * Provides a combo box item that can carry a command, tracks whether that command can run, folds
 * that into its enabled state, and reports its selection to an enclosing toolbar drop down. When
 * Command changes, UpdateCanExecute stores the CanExecute result in IsExecutable. The IsExecutable
 * callback pushes that value into IsEnabled while a flag is raised; at other times the IsEnabled
 * coercion combines the requested value with IsExecutable. The icon template part is looked up in
 * OnApplyTemplate and given the list icon appearance on Loaded.
 */
namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Zenlelio.WELVIREL.UI.Windows.Enumerations;
    using Zenlelio.WELVIREL.UI.Windows.Helpers;

    /// <summary>
    /// Defines a drop down item
    /// </summary>
    [TemplatePart(Name = _ICON_CONTROL_NAME, Type = typeof(UIIconControl))]
    public class UIDropDownItem : UIComboBoxItem, IUIDropDownItem
    {
        #region Members

        /// <summary>
        /// Must match the name of the icon element in the control template, because OnApplyTemplate
        /// finds the icon by this name.
        /// </summary>
        private const string _ICON_CONTROL_NAME = "PART_Icon";
        private UIIconControl _IconControl;
        /// <summary>
        /// Set only while the IsExecutable callback writes IsEnabled, so CoerceIsEnabled passes
        /// that written value through instead of combining it with IsExecutable again.
        /// </summary>
        private bool _InternalIsEnableChanged = false;

        #endregion

        /// <summary>
        /// Identifies the UIDropDownItem's Command dependency property
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(UIDropDownItem),
            new FrameworkPropertyMetadata(null, (DependencyObject d, DependencyPropertyChangedEventArgs e) =>
            {
                // Setting Command to null also re-evaluates IsExecutable and raises CommandChanged.
                if (!(d is UIDropDownItem item))
                {
                    return;
                }

                item.UpdateCanExecute();
                item.CommandChanged?.Invoke(item, EventArgs.Empty);
            }));

        /// <summary>
        /// Identifies the UIDropDownItem's CommandParameter dependency property
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(UIDropDownItem),
            new FrameworkPropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// Identifies the UIDropDownItem's IsExecutable dependency property
        /// </summary>
        internal static readonly DependencyProperty IsExecutableProperty = DependencyProperty.Register("IsExecutable", typeof(bool), typeof(UIDropDownItem),
            new PropertyMetadata(true, (DependencyObject d, DependencyPropertyChangedEventArgs e) =>
            {
                if (d is UIDropDownItem item)
                {
                    // The flag stays raised around the IsEnabled writes so the coercion returns
                    // the new value unchanged. It is lowered right after, so later IsEnabled sets
                    // from callers are coerced normally.
                    item._InternalIsEnableChanged = true;

                    if (!(bool)e.NewValue)
                    {
                        item.SetCurrentValue(UIElement.IsEnabledProperty, false);
                    }
                    else
                    {
                        item.SetCurrentValue(UIElement.IsEnabledProperty, true);
                    }

                    item._InternalIsEnableChanged = false;
                }
            }));

        #region Construction / Finalization

        static UIDropDownItem()
        {
            // Overriding the IsEnabled metadata for this type attaches CoerceIsEnabled, so every
            // value set on IsEnabled is filtered through IsExecutable. The default stays true.
            UIElement.IsEnabledProperty.OverrideMetadata(
                typeof(UIDropDownItem),
                new FrameworkPropertyMetadata(
                    true,
                    new PropertyChangedCallback(OnIsEnabledChanged),
                    new CoerceValueCallback(CoerceIsEnabled)));
        }

        /// <summary>
        /// Inizializes a new instance of the <see cref="UIDropDownItem"/> class.
        /// </summary>
        public UIDropDownItem()
        {
            this.Loaded += OnLoaded;
        }

        /// <summary>
        /// Inizializes a new instance of the <see cref="UIDropDownItem"/> class.
        /// </summary>
        /// <param name="icon"><see cref="UIIconBase"/> to display icon</param>
        /// <param name="content">Content to display on button</param>
        /// <param name="command">An <see cref="ICommand"/> property</param>
        /// <param name="commandParameter">A parameter to execute</param>
        public UIDropDownItem(UIIconBase icon, object content = null, ICommand command = null, object commandParameter = null)
            : base(icon, content)
        {
            this.Loaded += OnLoaded;
            // Assigning Command runs its change callback, which evaluates CanExecute at once.
            // CommandParameter is assigned on the next line, so that first evaluation sees the
            // parameter still at its default of null.
            this.Command = command;
            this.CommandParameter = commandParameter;
        }

        #endregion

        #region Event-Handling

        /// <summary>
        /// Handles the <see cref="FrameworkElement.Loaded"/> event of the <see cref="UIDropDownItem"/> item
        /// </summary>
        /// <param name="sender">The event source</param>
        /// <param name="routedEventArgs">The event data</param>
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // The field is null if the template has not been applied or has no icon part, and in
            // that case the appearance is not set.
            if (this._IconControl != null)
            {
                this._IconControl.IconAppearance = UIIconAppearance.Create(EUIIconAppearances.ListIcon);
            }
        }
        #endregion // Event-Handling

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The cast gives null if the part is absent or is not a UIIconControl.
            this._IconControl = this.GetTemplateChild(_ICON_CONTROL_NAME) as UIIconControl;
        }
        #region Methods

        /// <summary>
        /// A null Command counts as executable, so an item without a command keeps whatever
        /// IsEnabled it is given. In this file the method runs only from the Command change
        /// callback, so later CanExecute changes are picked up only when a caller invokes it again.
        /// </summary>
        public void UpdateCanExecute()
        {
            this.IsExecutable = this.Command?.CanExecute(this.CommandParameter) ?? true;
        }
        #endregion // Methods

        protected override void OnPreviewMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            // Acts only when the item is already marked selected at the moment the button is
            // released.
            if (this.IsSelected == true)
            {
                UIComboBox parent = ItemsControl.ItemsControlFromItemContainer(this) as UIComboBox;
                if (parent != null)
                {
                    // The walk starts above the owning combo box and stops at the first ancestor
                    // that implements IUIToolBarDropDownBaseItem. If that ancestor does not also
                    // implement IUICheckSelectedDropDownItem, the loop ends without calling
                    // anything, and higher ancestors are never tried.
                    for (DependencyObject item = ExtendedVisualTreeHelper.GetParent(parent); item != null; item = ExtendedVisualTreeHelper.GetParent(item))
                    {
                        IUIToolBarDropDownBaseItem comboBox = item as IUIToolBarDropDownBaseItem;
                        if (comboBox != null)
                        {
                            IUICheckSelectedDropDownItem combo = comboBox as IUICheckSelectedDropDownItem;
                            if (combo == null)
                            {
                                break;
                            }
                            combo.CheckItem(this);
                            break;
                        }
                    }
                }
            }
            base.OnPreviewMouseLeftButtonDown(e);
        }
        #region Properties

        /// <summary>
        /// Gets or sets the command
        /// </summary>
        public ICommand Command
        {
            get
            {
                return (ICommand)this.GetValue(CommandProperty);
            }
            set
            {
                this.SetValue(CommandProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the command parameter
        /// </summary>
        public object CommandParameter
        {
            get
            {
                return this.GetValue(CommandParameterProperty);
            }
            set
            {
                this.SetValue(CommandParameterProperty, value);
            }
        }

        /// <summary>
        /// Gets the command source
        /// </summary>
        public IInputElement CommandTarget
        {
            // The item is always its own command target.
            get { return this; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is executable
        /// </summary>
        internal bool IsExecutable
        {
            get
            {
                return (bool)this.GetValue(IsExecutableProperty);
            }
            private set
            {
                this.SetValue(IsExecutableProperty, value);
            }
        }
        #endregion // Properties

        /// <summary>
        /// Example: with IsExecutable false, setting IsEnabled to true yields false; with
        /// IsExecutable true, the requested value passes through unchanged. While the internal flag
        /// is raised, or for objects that are not UIDropDownItem, the base value is returned as is.
        /// </summary>
        private static object CoerceIsEnabled(DependencyObject d, object baseValue)
        {
            UIDropDownItem item = d as UIDropDownItem;
            if (item != null && !item._InternalIsEnableChanged)
            {
                return (item.IsExecutable && (bool)baseValue);
            }
            return baseValue;
        }

        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        #region Events

        public event EventHandler CommandChanged;

        /// <summary>
        /// These explicit interface members forward to the inherited WPF properties, so the item
        /// can be used through the shared item interfaces.
        /// </summary>
        object IUIContentItem.Content => base.Content;

        bool IUISelectableItem.IsSelected { 
            get => base.IsSelected;
            set => base.IsSelected = value;
        }

        /// <summary>
        /// Setting the value through IUIItem uses the normal IsEnabled setter, so it is still
        /// coerced against IsExecutable.
        /// </summary>
        bool IUIItem.IsEnabled { get => IsEnabled; set
        {
            this.IsEnabled = value;
        } }

        object IUIItem.ToolTip
        {
            get => base.ToolTip;
        }
        #endregion // Events
    }
}
