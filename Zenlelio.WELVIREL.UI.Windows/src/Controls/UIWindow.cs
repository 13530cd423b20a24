/*
 * Builds a borderless-style WPF window that draws its own chrome and drives it through per-window
 * routed commands, most of which hand a system command and the native handle to the native-methods
 * helper. OnApplyTemplate looks up the header, the control-box buttons and, in Application mode
 * only, the window menu and header context menu, binds the commands to them and writes their
 * localized texts. Language and window-state notifiers are created on Loaded and released on
 * Unloaded or Dispose, keeping tooltips and menu headers current. The window also tracks which
 * monitor it belongs to, moves itself there once its native source exists, and republishes its
 * bounds in ActualBounds on every move, resize or state change.
 */
namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Markup;
    using System.Windows.Media;
    using Zenlelio.WELVIREL.UI.Enumerations;
    using Zenlelio.WELVIREL.UI.Logging;
    using Enumerations;
    using Helpers;
    using Helpers.Exceptions;
    using Properties = Zenlelio.WELVIREL.UI.Windows.Properties;

    /// <summary>
    /// This class is the general window style of the project
    /// </summary>
    /// <seealso cref="System.Windows.Window" />
    [TemplatePart(Name = WindowMenuTemplateName, Type = typeof(Menu))]
    [TemplatePart(Name = WindowMenuRootItemTemplateName, Type = typeof(MenuItem))]
    [TemplatePart(Name = WindowMenuRestoreItemTemplateName, Type = typeof(MenuItem))]
    [TemplatePart(Name = WindowMenuMoveItemTemplateName, Type = typeof(MenuItem))]
    [TemplatePart(Name = WindowMenuResizeItemTemplateName, Type = typeof(MenuItem))]
    [TemplatePart(Name = WindowMenuMinimizeItemTemplateName, Type = typeof(MenuItem))]
    [TemplatePart(Name = WindowMenuMaximizeItemTemplateName, Type = typeof(MenuItem))]
    [TemplatePart(Name = WindowMenuCloseItemTemplateName, Type = typeof(MenuItem))]
    [TemplatePart(Name = HeaderTemplateName, Type = typeof(UIElement))]
    [TemplatePart(Name = MinimizeButtonTemplateName, Type = typeof(Button))]
    [TemplatePart(Name = MaximizeRestoreButtonTemplateName, Type = typeof(Button))]
    [TemplatePart(Name = CloseButtonTemplateName, Type = typeof(Button))]
    [TemplatePart(Name = ContextMenuTemplateName, Type = typeof(ContextMenu))]
    [TemplatePart(Name = RestoreItemTemplateName, Type = typeof(MenuItem))]
    [TemplatePart(Name = MoveItemTemplateName, Type = typeof(MenuItem))]
    [TemplatePart(Name = ResizeItemTemplateName, Type = typeof(MenuItem))]
    [TemplatePart(Name = MinimizeItemTemplateName, Type = typeof(MenuItem))]
    [TemplatePart(Name = MaximizeItemTemplateName, Type = typeof(MenuItem))]
    [TemplatePart(Name = CloseItemTemplateName, Type = typeof(MenuItem))]
    [TemplatePart(Name = PrimaryActionButtonTemplateName, Type = typeof(Button))]
    [TemplatePart(Name = SecondaryActionButtonTemplateName, Type = typeof(Button))]
    [TemplatePart(Name = ContentAreaTemplateName, Type = typeof(ContentControl))]
    [TemplatePart(Name = TabWindowContentAreaTemplateName, Type = typeof(System.Windows.Controls.Primitives.Selector))]
    public partial class UIWindow : Window, IDisposable, IDirectEventSource, IUICursorService
    {
        #region automation id constants

        // Public constants for the application menu and its items; being const they can be used
        // from XAML through x:Static and from other assemblies.
        public const string AUTOMATIONID_APP_MENU = "UIWindowApplicationMenu";
        public const string AUTOMATIONID_APP_MENU_ITEM = "UIWindowApplicationMenuItem";
        public const string AUTOMATIONID_APP_RESTORE_ITEM = "UIWindowRestoreMenuItem";
        public const string AUTOMATIONID_APP_MOVE_ITEM = "UIWindowMoveMenuItem";
        public const string AUTOMATIONID_APP_RESIZE_ITEM = "UIWindowResizeMenuItem";
        public const string AUTOMATIONID_APP_MINIMIZE_ITEM = "UIWindowMinimizeMenuItem";
        public const string AUTOMATIONID_APP_MAXIMIZE_ITEM = "UIWindowMaximizeMenuItem";
        public const string AUTOMATIONID_APP_CLOSE_ITEM = "UIWindowCloseMenuItem";

        // Identifiers for the control-box buttons and the home button, available in the same way
        // as the menu identifiers above.
        public const string AUTOMATIONID_MINIMIZE_BUTTON = "UIWindowMinimizeButton";
        public const string AUTOMATIONID_MAXIMIZE_BUTTON = "UIWindowMaximizeButton";
        public const string AUTOMATIONID_CLOSE_BUTTON = "UIWindowCloseButton";
        public const string AUTOMATIONID_HOME_BUTTON = "UIWindowHomeButton";

        #endregion automation id constants

        #region field members

        // Menu components
        private Menu _WindowMenu;
        // Root of the application menu; Alt+Space opens its submenu in OnPreviewKeyDown. It is
        // filled only in Application mode, so in other modes it stays null and that shortcut does
        // nothing.
        private MenuItem _WindowMenuRootItem;
        // These window-menu items only receive localized headers from UpdateLocalizableStrings; no
        // command is assigned to them in this class.
        private MenuItem _WindowMenuRestoreItem;
        private MenuItem _WindowMenuMoveItem;
        private MenuItem _WindowMenuResizeItem;
        private MenuItem _WindowMenuMinimizeItem;
        private MenuItem _WindowMenuMaximizeItem;
        private MenuItem _WindowMenuCloseItem;

        // Control box components
        private FrameworkElement _Header;
        // Header element that starts dragging and toggles maximize; SetUpHeader detaches the
        // handler from the previous instance before attaching it to the one from a reapplied
        // template.
        private Button _MinimizeButton;
        // Its tooltip switches between restore and maximize text with WindowState, written both by
        // UpdateLocalizableStrings and by LocalizeRestore.
        private Button _MaximizeRestoreButton;
        private Button _CloseButton;

        // Context Menu components
        private ContextMenu _ContextMenu;
        // The context-menu items are looked up only while their field is still null, so after the
        // first successful template application later applications keep the earlier references and
        // commands.
        private MenuItem _RestoreItem;
        private MenuItem _ResizeItem;
        private MenuItem _MoveItem;
        private MenuItem _MinimizeItem;
        private MenuItem _MaximizeItem;
        private MenuItem _CloseItem;

        // Device path of the monitor the window belongs to; null until the MonitorId setter or a
        // successful MoveToMonitor assigns it. While null, the MonitorId getter falls back to the
        // screen under the mouse cursor and OnLocationChanged does not refresh it.
        private string _MonitorId;
        // Taken from the window handle in OnSourceInitialized; the monitor move, size registration
        // and drop shadow there run only when it is not null.
        private HwndSource _HwndSource;
        // Both notifiers are created in OnLoaded and disposed and nulled in OnUnloaded, so they
        // exist only while the window is loaded.
        private DependencyPropertyChangedNotifier<UIWindow, XmlLanguage> _LanguageNotifier;
        private DependencyPropertyChangedNotifier<UIWindow, WindowState> _WindowStateNotifier;

        // Starts true; the IsShadowVisible setter also resets _IsDwmDropShadowApplied so the
        // drop-shadow step is retried or skipped.
        private bool _IsShadowVisible = true;
        // Created in the constructor; the window registers itself with it in OnSourceInitialized,
        // once a native handle exists.
        private readonly IWindowSizeManager _WindowSizeManager;
        // All native work goes through this object: posting system commands, the DWM drop shadow,
        // and converting between screens and device paths.
        private readonly INativeMethods _NativeMethods;
        // Created on first use by the InputEventRouter property and reused afterwards.
        private IDirectEventSource _InputEventsRouter;
        // The explicit IUICursorService members of this class forward to this instance.
        private readonly IUICursorService _CursorService;
        // Captured in OnSourceInitialized; until then it holds zero, and the command handlers pass
        // whatever value it holds to PostSystemCommand.
        private nint _WindowHandle;
        // Stores the result of DwmDropShadow so the shadow is applied at most once across
        // OnApplyTemplate and OnSourceInitialized; a false result lets the next of those calls try
        // again.
        private bool _IsDwmDropShadowApplied;

        // Static fields
        public const double HeaderHeightDefault = 32.0;
        public const double HeaderHeightDialog = 28.0; // Dialog layout mode
        // Template part names that match the TemplatePart attributes on the class. The window-menu
        // parts are fetched with GetTemplateChildOrThrow, so in Application mode a template
        // lacking any of them makes OnApplyTemplate throw.
        private const string WindowMenuTemplateName = "PART_WindowMenu";
        private const string WindowMenuRootItemTemplateName = "PART_WindowMenuRootItem";
        private const string WindowMenuRestoreItemTemplateName = "PART_WindowMenuRestoreItem";
        private const string WindowMenuMoveItemTemplateName = "PART_WindowMenuMoveItem";
        private const string WindowMenuResizeItemTemplateName = "PART_WindowMenuResizeItem";
        private const string WindowMenuMinimizeItemTemplateName = "PART_WindowMenuMinimizeItem";
        private const string WindowMenuMaximizeItemTemplateName = "PART_WindowMenuMaximizeItem";
        private const string WindowMenuCloseItemTemplateName = "PART_WindowMenuCloseItem";

        // PART_Header is required whenever IsDragMoveAllowed is true at template time; the three
        // button parts are optional and simply left unwired when absent.
        private const string HeaderTemplateName = "PART_Header";
        private const string MinimizeButtonTemplateName = "PART_Minimize";
        private const string MaximizeRestoreButtonTemplateName = "PART_MaximizeRestore";
        private const string CloseButtonTemplateName = "PART_Close";

        // The context menu and its items are required in Application mode and ignored in every
        // other mode.
        private const string ContextMenuTemplateName = "PART_ContextMenu";
        private const string RestoreItemTemplateName = "PART_RestoreItem";
        private const string MoveItemTemplateName = "PART_MoveItem";
        private const string ResizeItemTemplateName = "PART_ResizeItem";
        private const string MinimizeItemTemplateName = "PART_MinimizeItem";
        private const string MaximizeItemTemplateName = "PART_MaximizeItem";
        private const string CloseItemTemplateName = "PART_CloseItem";

        private const string PrimaryActionButtonTemplateName = "PART_PrimaryActionButton";
        private const string SecondaryActionButtonTemplateName = "PART_SecondaryActionButton";
        private const string ContentAreaTemplateName = "PART_ContentArea";

        private const string TabWindowContentAreaTemplateName = "PART_TabWindowContentArea";

        // Instance fields rather than static commands, so each window owns its own command
        // objects; the buttons and menu items get these exact instances assigned in code and the
        // bindings in CreateCommandBindings match them.
        private readonly RoutedUICommand _MinimizeCommand = new RoutedUICommand("Minimize", "Minimize", typeof(UIWindow));
        private readonly RoutedUICommand _MaximizeRestoreCommand = new RoutedUICommand("MaximizeRestore", "MaximizeRestore", typeof(UIWindow));
        private readonly RoutedUICommand _MaximizeCommand = new RoutedUICommand("Maximize", "Maximize", typeof(UIWindow));
        private readonly RoutedUICommand _RestoreCommand = new RoutedUICommand("Restore", "Restore", typeof(UIWindow));
        private readonly RoutedUICommand _ResizeCommand = new RoutedUICommand("Resize", "Resize", typeof(UIWindow));
        private readonly RoutedUICommand _MoveCommand = new RoutedUICommand("Move", "Move", typeof(UIWindow));

        // Read-only registration; the private key is used only by the private ActualBounds setter.
        private static readonly DependencyPropertyKey ActualBoundsPropertyKey;
        public static readonly DependencyProperty ActualBoundsProperty;

        // Read-only, inheritable icon properties: the keys are private, so only this class can set
        // values, and FrameworkPropertyMetadataOptions.Inherits passes a value set on the window
        // down to elements in its tree.
        private static readonly DependencyPropertyKey ApplicationCloseButtonIconPropertyKey;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static readonly DependencyProperty ApplicationCloseButtonIconProperty;

        private static readonly DependencyPropertyKey ApplicationContextMenuIconPropertyKey;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static readonly DependencyProperty ApplicationContextMenuIconProperty;

        private static readonly DependencyPropertyKey ApplicationDefaultButtonIconPropertyKey;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static readonly DependencyProperty ApplicationDefaultButtonIconProperty;

        private static readonly DependencyPropertyKey ApplicationIconPropertyKey;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static readonly DependencyProperty ApplicationIconProperty;

        private static readonly DependencyPropertyKey ApplicationIconInactivePropertyKey;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static readonly DependencyProperty ApplicationIconInactiveProperty;

        private static readonly DependencyPropertyKey ApplicationMenuIconPropertyKey;
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static readonly DependencyProperty ApplicationMenuIconProperty;

        // Registered without metadata, so its default is the zero value of EButtonStates.
        public static readonly DependencyProperty ButtonStateProperty;

        // A change calls CommandManager.InvalidateRequerySuggested so the Close binding
        // re-evaluates CanExecute; the same value also decides whether Alt+F4 is swallowed in
        // OnPreviewKeyDown.
        public static readonly DependencyProperty CanCloseProperty;

        // Combined with CanClose in the Close binding; unlike CanClose it has no effect on Alt+F4.
        public static readonly DependencyProperty CloseCommandCanExecuteProperty;

        public static readonly DependencyProperty HeaderProperty;

        public static readonly DependencyProperty HeaderBackgroundProperty;

        public static readonly DependencyProperty IconProperty;

        public static readonly DependencyProperty IsContentScrollableProperty;

        public static readonly DependencyProperty IsHelpButtonVisibleProperty;

        // Defaults to Dialog. Mode decides whether the window menu and context menu are set up,
        // whether the drop shadow and monitor move run, and whether CoerceContent rejects content.
        public static readonly DependencyProperty ModeProperty;

        // Defaults: PrimaryAction is "OK" and SecondaryAction is "Cancel".
        public static readonly DependencyProperty PrimaryActionProperty;

        public static readonly DependencyProperty PrimaryActionCommandProperty;

        public static readonly DependencyProperty SecondaryActionProperty;

        [Category("UI")]
        [Description("Gets or sets a Command for the secondary action button")]
        public static readonly DependencyProperty SecondaryActionCommandProperty;

        public static readonly DependencyProperty SecondaryHeaderProperty;

        public static readonly DependencyProperty HomeButtonProperty;

        public static readonly DependencyProperty IsDimmedProperty;

        // Bubbling routed events of type RoutedEventHandler, registered with UIWindow as owner.
        public static readonly RoutedEvent PrimaryActionButtonClickEvent;

        public static readonly RoutedEvent SecondaryActionButtonClickEvent;

        #endregion field members

        #region properties

        // Read when the template is applied by SetUpHeader and on each click by the internal
        // OnMouseLeftButtonDown; being a plain CLR property, changing it later does not detach a
        // header handler that is already attached.
        public bool IsDragMoveAllowed { get; set; } = true;

        // Recomputed by GetActualBounds on every location, state and render-size change; it stays
        // Rect.Empty until the first such change and whenever the window is minimized.
        [Description("Gets a value of the actual bounds")]
        [Category("UI")]
        public Rect ActualBounds
        {
            get { return (Rect)GetValue(ActualBoundsProperty); }
            private set { SetValue(ActualBoundsPropertyKey, value); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public UIIconAppearanceBase ApplicationCloseButtonIcon
        {
            get { return (UIIconAppearanceBase)GetValue(ApplicationCloseButtonIconProperty); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public UIIconAppearanceBase ApplicationContextMenuIcon
        {
            get { return (UIIconAppearanceBase)GetValue(ApplicationContextMenuIconProperty); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public UIIconAppearanceBase ApplicationDefaultButtonIcon
        {
            get { return (UIIconAppearanceBase)GetValue(ApplicationDefaultButtonIconProperty); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public UIIconAppearanceBase ApplicationIcon
        {
            get { return (UIIconAppearanceBase)GetValue(ApplicationIconProperty); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public UIIconAppearanceBase ApplicationIconInactive
        {
            get { return (UIIconAppearanceBase)GetValue(ApplicationIconInactiveProperty); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public UIIconAppearanceBase ApplicationMenuIcon
        {
            get { return (UIIconAppearanceBase)GetValue(ApplicationMenuIconProperty); }
        }

        [Category("UI")]
        [Description("Gets or sets a value indicating whether the secondary action button should be visible or not")]
        public EButtonStates ButtonState
        {
            get => (EButtonStates)GetValue(ButtonStateProperty);
            set => SetValue(ButtonStateProperty, value);
        }


        [Category("UI")]
        [Description("Gets or sets a value that determines whether the window can be closed through the close button or eventName combination")]
        public bool CanClose
        {
            get => (bool)GetValue(CanCloseProperty);
            set => SetValue(CanCloseProperty, value);
        }

        public bool CloseCommandCanExecute
        {
            get => (bool)GetValue(CloseCommandCanExecuteProperty);
            set => SetValue(CloseCommandCanExecuteProperty, value);
        }

        [Category("UI")]
        [Description("Gets or sets content for the header part")]
        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        [Category("UI")]
        [Description("Gets or sets a background brush for the header area")]
        public Brush HeaderBackground
        {
            get => (Brush)GetValue(HeaderBackgroundProperty);
            set => SetValue(HeaderBackgroundProperty, value);
        }

        [Category("UI")]
        [Description("Gets or sets the application icon")]
        public UIIconBase Icon
        {
            get => (UIIconBase)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        [Category("UI")]
        [Description("Gets or sets a value indicating whether the content should be scrollable or not")]
        public bool IsContentScrollable
        {
            get => (bool)GetValue(IsContentScrollableProperty);
            set => SetValue(IsContentScrollableProperty, value);
        }

        [Category("UI")]
        [Description("Gets or sets a value indicating whether the help button should be visible or not")]
        public bool IsHelpButtonVisible
        {
            get => (bool)GetValue(IsHelpButtonVisibleProperty);
            set => SetValue(IsHelpButtonVisibleProperty, value);
        }

        [Category("UI")]
        [Description("Gets or sets a window mode")]
        public EWindowMode Mode
        {
            get => (EWindowMode)GetValue(ModeProperty);
            set => SetValue(ModeProperty, value);
        }

        [Category("UI")]
        [Description("Gets or sets a string value for the primary action button")]
        public string PrimaryAction
        {
            get => (string)GetValue(PrimaryActionProperty);
            set => SetValue(PrimaryActionProperty, value);
        }

        [Category("UI")]
        [Description("Gets or sets a Command for the primary action button")]
        public ICommand PrimaryActionCommand
        {
            get => (ICommand)GetValue(PrimaryActionCommandProperty);
            set => SetValue(PrimaryActionCommandProperty, value);
        }

        [Category("UI")]
        [Description("Gets or sets a string value for the secondary action button")]
        public string SecondaryAction
        {
            get => (string)GetValue(SecondaryActionProperty);
            set => SetValue(SecondaryActionProperty, value);
        }

        public ICommand SecondaryActionCommand
        {
            get => (ICommand)GetValue(SecondaryActionCommandProperty);
            set => SetValue(SecondaryActionCommandProperty, value);
        }

        [Category("UI")]
        [Description("Gets or sets content for the header part")]
        public object SecondaryHeader
        {
            get => GetValue(SecondaryHeaderProperty);
            set => SetValue(SecondaryHeaderProperty, value);
        }

        [Category("UI")]
        [Description("Gets or sets the HomeButton content part")]
        public IUIWindowHomeButton HomeButton
        {
            get => (IUIWindowHomeButton)GetValue(HomeButtonProperty);
            set => SetValue(HomeButtonProperty, value);
        }

        [Category("UI")]
        [Description("Gets or sets whether window should be dimmed")]
        public bool IsDimmed
        {
            get => (bool)GetValue(IsDimmedProperty);
            set => SetValue(IsDimmedProperty, value);
        }

        // Add and remove go straight to the cursor service, so the window keeps no handler list of
        // its own.
        event EventHandler IUICursorService.ActiveCursorChanged
        {
            add => _CursorService.ActiveCursorChanged += value;
            remove => _CursorService.ActiveCursorChanged -= value;
        }

        #endregion properties

        #region constructors

        // Registers all dependency properties and routed events once per type, points the default
        // style key at UIWindow and adds a coercion callback to Content that delegates to the
        // virtual CoerceContent.
        static UIWindow()
        {
            // Rect.Empty marks bounds that have not been computed yet.
            ActualBoundsPropertyKey = DependencyProperty.RegisterReadOnly("ActualBounds", typeof(Rect), typeof(UIWindow), new PropertyMetadata(Rect.Empty));
            ActualBoundsProperty = ActualBoundsPropertyKey.DependencyProperty;

            ApplicationCloseButtonIconPropertyKey = DependencyProperty.RegisterReadOnly(
                "ApplicationCloseButtonIcon",
                typeof(UIIconAppearanceBase),
                typeof(UIWindow),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
            ApplicationCloseButtonIconProperty = ApplicationCloseButtonIconPropertyKey.DependencyProperty;

            ApplicationContextMenuIconPropertyKey = DependencyProperty.RegisterReadOnly(
                "ApplicationContextMenuIcon",
                typeof(UIIconAppearanceBase),
                typeof(UIWindow),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
            ApplicationContextMenuIconProperty = ApplicationContextMenuIconPropertyKey.DependencyProperty;

            ApplicationDefaultButtonIconPropertyKey = DependencyProperty.RegisterReadOnly(
                "ApplicationDefaultButtonIcon",
                typeof(UIIconAppearanceBase),
                typeof(UIWindow),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
            ApplicationDefaultButtonIconProperty = ApplicationDefaultButtonIconPropertyKey.DependencyProperty;

            ApplicationIconPropertyKey = DependencyProperty.RegisterReadOnly(
                "ApplicationIcon",
                typeof(UIIconAppearanceBase),
                typeof(UIWindow),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
            ApplicationIconProperty = ApplicationIconPropertyKey.DependencyProperty;

            ApplicationIconInactivePropertyKey = DependencyProperty.RegisterReadOnly(
                "ApplicationIconInactive",
                typeof(UIIconAppearanceBase),
                typeof(UIWindow),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
            ApplicationIconInactiveProperty = ApplicationIconInactivePropertyKey.DependencyProperty;

            ApplicationMenuIconPropertyKey = DependencyProperty.RegisterReadOnly(
                "ApplicationMenuIcon",
                typeof(UIIconAppearanceBase),
                typeof(UIWindow),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
            ApplicationMenuIconProperty = ApplicationMenuIconPropertyKey.DependencyProperty;

            ButtonStateProperty = DependencyProperty.Register("ButtonState", typeof(EButtonStates), typeof(UIWindow));

            // CanClose starts true, so a new window can be closed unless a caller turns it off.
            CanCloseProperty = DependencyProperty.Register(
                "CanClose",
                typeof(bool),
                typeof(UIWindow),
                new PropertyMetadata(
                    true,
                    (d, a) => CommandManager.InvalidateRequerySuggested()));

            CloseCommandCanExecuteProperty = DependencyProperty.Register(
                "CloseCommandCanExecute",
                typeof(bool),
                typeof(UIWindow),
                new FrameworkPropertyMetadata(
                    true,
                    (d, a) => CommandManager.InvalidateRequerySuggested()));

            HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(UIWindow));
            HeaderBackgroundProperty = DependencyProperty.Register("HeaderBackground", typeof(Brush), typeof(UIWindow), new PropertyMetadata(Brushes.Transparent));
            IconProperty = DependencyProperty.Register("Icon", typeof(UIIconBase), typeof(UIWindow), new FrameworkPropertyMetadata(UIIconBase.NoType));
            IsContentScrollableProperty = DependencyProperty.Register("IsContentScrollable", typeof(bool), typeof(UIWindow), new PropertyMetadata(false));
            IsHelpButtonVisibleProperty = DependencyProperty.Register("IsHelpButtonVisible", typeof(bool), typeof(UIWindow), new PropertyMetadata(false));

            // Whenever Mode changes, the new mode name is registered as the description of the
            // thread that owns the window's dispatcher; setting Mode to Application, for example,
            // registers "Application" for that thread id.
            ModeProperty = DependencyProperty.Register(
                "Mode",
                typeof(EWindowMode),
                typeof(UIWindow),
                new FrameworkPropertyMetadata(
                    EWindowMode.Dialog,
                    (o, e) =>
                    {
                        if (o != null)
                        {
                            if (e.NewValue is EWindowMode windowMode)
                            {
                                UILoggerExtensions.RegisterThreadDescription(o.Dispatcher.Thread.ManagedThreadId, windowMode.ToString());
                            }
                        }
                    }));

            PrimaryActionProperty = DependencyProperty.Register("PrimaryAction", typeof(string), typeof(UIWindow), new PropertyMetadata("OK"));
            PrimaryActionCommandProperty = DependencyProperty.Register("PrimaryActionCommand", typeof(ICommand), typeof(UIWindow));
            SecondaryActionProperty = DependencyProperty.Register("SecondaryAction", typeof(string), typeof(UIWindow), new PropertyMetadata("Cancel"));
            SecondaryActionCommandProperty = DependencyProperty.Register("SecondaryActionCommand", typeof(ICommand), typeof(UIWindow));
            SecondaryHeaderProperty = DependencyProperty.Register("SecondaryHeader", typeof(object), typeof(UIWindow));
            HomeButtonProperty = DependencyProperty.Register("HomeButton", typeof(IUIWindowHomeButton), typeof(UIWindow));
            IsDimmedProperty = DependencyProperty.Register("IsDimmed", typeof(bool), typeof(UIWindow));

            PrimaryActionButtonClickEvent = EventManager.RegisterRoutedEvent("PrimaryActionButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(UIWindow));
            SecondaryActionButtonClickEvent = EventManager.RegisterRoutedEvent("SecondaryActionButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(UIWindow));

            // Makes implicit style lookup use the UIWindow type as key unless a derived class
            // overrides this again.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UIWindow), new FrameworkPropertyMetadata(typeof(UIWindow)));
            // Keeps a null default and no change callback; only the coercion step is added, so
            // every Content assignment passes through CoerceContent.
            ContentProperty.OverrideMetadata(
                    typeof (UIWindow),
                    new FrameworkPropertyMetadata(
                        null,
                        null,
                        (d, e) => ((UIWindow)d).CoerceContent(e)));
        }

        // Passes its own type, so the Style follows the resource keyed by typeof(UIWindow).
        public UIWindow() : this(typeof(UIWindow))
        {
        }

        // SetResourceReference keeps Style bound to the resource keyed by windowType, so a
        // subclass can pass its own type to get its own style, and a later change to that resource
        // restyles the window. Command bindings are created here, before any template exists, so
        // the buttons and menu items wired in OnApplyTemplate already find handlers.
        public UIWindow(Type windowType)
        {
            SetResourceReference(StyleProperty, windowType);
            _WindowSizeManager = new WindowSizeManager();
            _NativeMethods = new NativeMethods();
            Unloaded += OnUnloaded;
            Loaded += OnLoaded;
            CreateCommandBindings();
            // The cursor service receives this window, and the explicit IUICursorService members
            // forward to it.
            _CursorService = new UICursorService(this);
            Focus();
        }

        #endregion constructors

        #region overrides

        // Notifiers are created only when absent, so a window that is loaded again after an unload
        // gets fresh ones and handlers do not pile up.
        protected virtual void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_LanguageNotifier == null)
            {
                _LanguageNotifier = new DependencyPropertyChangedNotifier<UIWindow, XmlLanguage>(this, LanguageProperty);
                // A language change rewrites every localized tooltip and menu header.
                _LanguageNotifier.ValueChanged += (s, args) => UpdateLocalizableStrings();
            }
            if (_WindowStateNotifier == null)
            {
                _WindowStateNotifier = new DependencyPropertyChangedNotifier<UIWindow, WindowState>(this, WindowStateProperty);
                // A window-state change only refreshes the maximize/restore tooltip.
                _WindowStateNotifier.ValueChanged += LocalizeRestore;
            }
        }

        // Neither argument is read, which lets Dispose call this with a null e; overrides must
        // cope with that. Nulling the fields lets the next OnLoaded recreate the notifiers.
        protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (_LanguageNotifier != null)
            {
                _LanguageNotifier.Dispose();
                _LanguageNotifier = null;
            }
            if (_WindowStateNotifier != null)
            {
                _WindowStateNotifier.ValueChanged -= LocalizeRestore;
                _WindowStateNotifier.Dispose();
                _WindowStateNotifier = null;
            }
        }

        // Runs on the window's dispatcher thread through Invoke, which blocks the caller until
        // done. OnUnloaded is detached first so a later Unloaded event does not release the
        // notifiers a second time, then it is run once directly.
        public virtual void Dispose()
        {
            Dispatcher?.Invoke(() =>
            {
                Unloaded -= OnUnloaded;
                OnUnloaded(this, null);
            });
        }

        // In DialogWithTabs mode only null or the object that is currently the DataContext is
        // accepted, compared by reference; with DataContext set to a view model, assigning that
        // view model passes while assigning a new Grid throws NotSupportedException. Coercion runs
        // when Content is set, so content assigned before Mode changes to DialogWithTabs is not
        // checked again.
        protected virtual object CoerceContent(object newValue)
        {
            if (Mode == EWindowMode.DialogWithTabs && newValue != null && newValue != DataContext)
            {
                throw new NotSupportedException("Property 'Content' is not supported, if 'DialogWithTabs' is used.");
            }
            return newValue;
        }

        // Part lookup is skipped in the designer, where required parts may be missing and would
        // otherwise throw.
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                SetUpChildElements();
            }
            // The shadow is tried here and again in OnSourceInitialized; whichever call succeeds
            // first sets the flag and stops later attempts.
            if (!_IsDwmDropShadowApplied && Mode == EWindowMode.Application)
            {
                _IsDwmDropShadowApplied = _NativeMethods.DwmDropShadow(this);
            }
        }

        // Clears the active cursor on left-button release only while the simplified dark theme is
        // active and the window is a MessageBox or Dialog; it is also reached through the internal
        // overload used by other elements.
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (IsZuiTheme)
            {
                if (Mode == EWindowMode.MessageBox || Mode == EWindowMode.Dialog)
                {
                    _CursorService.ActiveCursor = null;
                }
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            // While Alt is held WPF reports Key.System and puts the real key in SystemKey, so both
            // shortcuts below need the unwrapped key.
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            // Modifiers must be exactly Alt, so Ctrl+Alt+Space is ignored; the menu opens only
            // when its root item exists, that is in Application mode, and is not already open.
            if (Keyboard.Modifiers == ModifierKeys.Alt && key == Key.Space)
            {
                if (_WindowMenuRootItem != null && !_WindowMenuRootItem.IsSubmenuOpen)
                {
                    _WindowMenuRootItem.IsSubmenuOpen = true;
                    _WindowMenuRootItem.Focus();
                }
            }
            else if (key == Key.F4 && ((Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt))
            {
                // Any extra modifiers are accepted with Alt+F4; marking the key handled when
                // CanClose is false keeps the system close from happening.
                e.Handled = !CanClose;
            }
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);

            // Only a window that already has a recorded monitor updates it, so once MoveToMonitor
            // or the setter has run, the id follows the screen the window is moved to;
            // Screen.FromHandle picks the screen holding the largest part of the window, and a
            // handle of zero resets the id to null.
            if (_MonitorId != null)
            {
                var handle = new WindowInteropHelper(this).Handle;
                _MonitorId = handle.ToInt32() > 0 ? _NativeMethods.GetDevicePathFromScreen(System.Windows.Forms.Screen.FromHandle(handle)) : null;
            }
            // Recomputed after the monitor update, because GetActualBounds reads MonitorId for a
            // maximized window.
            ActualBounds = GetActualBounds();
        }

        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);
            // A state change alone can switch the bounds between the window rectangle, the monitor
            // working area and Rect.Empty.
            ActualBounds = GetActualBounds();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Size changes matter only in Normal state, where ActualWidth and ActualHeight feed
            // the bounds.
            ActualBounds = GetActualBounds();
        }

        // Runs once the native window exists, which is the earliest point where the handle, the
        // HwndSource and screen lookups are available.
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // Stored for the command bindings, which post system commands to this handle.
            _WindowHandle = new WindowInteropHelper(this).Handle;
            _HwndSource = HwndSource.FromHwnd(_WindowHandle);

            if (_HwndSource != null)
            {
                if (Mode == EWindowMode.Application)
                {
                    // If no monitor was recorded, the MonitorId getter returns the device path of
                    // the screen under the mouse cursor, so a new Application window is moved to
                    // that screen.
                    MoveToMonitor(MonitorId);
                }
                _WindowSizeManager.RegisterWindow(this);
                // Scaling is refreshed after the monitor move so it reflects the screen the window
                // ended up on.
                ApplicationResources.Instance.WorkspaceScaling.UpdateScaling();

                if (!_IsDwmDropShadowApplied && Mode == EWindowMode.Application)
                {
                    _IsDwmDropShadowApplied = _NativeMethods.DwmDropShadow(this);
                }
            }
        }

        // Entry point for other elements: only single clicks pass, so a double click arriving here
        // never toggles maximize, it only starts a drag through the header handler.
        internal void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsDragMoveAllowed && e.ClickCount == 1)
            {
                OnHeaderMouseLeftButtonDown(this, e);
            }
        }

        /// <summary>
        /// A double click on the header maximizes or restores a resizable window; a single click
        /// drags the window.
        /// </summary>
        private void OnHeaderMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // NoResize and CanMinimize block the toggle; marking the event handled stops the click
            // from bubbling further.
            if (e.ClickCount == 2 && (ResizeMode == ResizeMode.CanResize || ResizeMode == ResizeMode.CanResizeWithGrip))
            {
                WindowState = WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
                e.Handled = true;
            }
            else if (e.ClickCount == 1 && e.ButtonState == MouseButtonState.Pressed)
            {
                // DragMove requires the left button to be down, hence the ButtonState check; it
                // runs a modal move loop until the button is released.
                DragMove();
                e.Handled = true;
            }
        }

        // Lets other elements trigger the cursor reset of the protected override.
        internal void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            OnMouseLeftButtonUp(e);
        }

        #endregion overrides

        #region private methods

        // Every command except MaximizeRestore hands an SC value and the stored handle to
        // PostSystemCommand instead of changing WindowState directly. CanExecute rules: Minimize
        // needs ShowInTaskbar, Maximize needs a resizable non-maximized window, Restore a
        // resizable maximized one, Close needs CanClose and CloseCommandCanExecute, and Resize and
        // Move need a non-maximized window.
        private void CreateCommandBindings()
        {
            CommandBindings.Add(new CommandBinding(_MinimizeCommand, (a, b) => _NativeMethods.PostSystemCommand(_WindowHandle, SC.MINIMIZE), (a, b) => { b.CanExecute = ShowInTaskbar; }));
            CommandBindings.Add(new CommandBinding(_MaximizeCommand, (a, b) => _NativeMethods.PostSystemCommand(_WindowHandle, SC.MAXIMIZE), (a, b) => { b.CanExecute = ResizeMode != ResizeMode.NoResize && WindowState != WindowState.Maximized; }));
            CommandBindings.Add(new CommandBinding(_RestoreCommand, (a, b) => _NativeMethods.PostSystemCommand(_WindowHandle, SC.RESTORE), (a, b) => { b.CanExecute = ResizeMode != ResizeMode.NoResize && WindowState == WindowState.Maximized; }));
            // Sets WindowState directly: from Normal or Minimized the argument is true and the
            // window maximizes, from Maximized it is false and the window returns to Normal.
            CommandBindings.Add(new CommandBinding(_MaximizeRestoreCommand, (a, b) => SwitchMaximizedRestore(WindowState != WindowState.Maximized), (a, b) => { b.CanExecute = ResizeMode != ResizeMode.NoResize; }));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, (a, b) => _NativeMethods.PostSystemCommand(_WindowHandle, SC.CLOSE), (a, b) => { b.CanExecute = CanClose && CloseCommandCanExecute; }));
            CommandBindings.Add(new CommandBinding(_ResizeCommand, (a, b) => _NativeMethods.PostSystemCommand(_WindowHandle, SC.SIZE), (a, b) => { b.CanExecute = WindowState != WindowState.Maximized; }));
            CommandBindings.Add(new CommandBinding(_MoveCommand, (a, b) => _NativeMethods.PostSystemCommand(_WindowHandle, SC.MOVE), (a, b) => { b.CanExecute = WindowState != WindowState.Maximized; }));
        }

        // Parts are fetched before UpdateLocalizableStrings runs, because it writes texts only
        // into elements that have already been found.
        private void SetUpChildElements()
        {
            SetupWindowHeaderButtons();
            SetUpWindowMenu();
            SetUpHeader();
            SetUpContent();
            SetUpHeaderContextMenu();
            UpdateLocalizableStrings();
        }

        // Every element is null-checked because the buttons are optional and the menu items exist
        // only in Application mode.
        private void UpdateLocalizableStrings()
        {
            if (_MinimizeButton != null)
            {
                _MinimizeButton.ToolTip = Properties.Resources.UIWindowMinimizeText;
            }
            if (_MaximizeRestoreButton != null)
            {
                // The tooltip names the action the button performs next: restore when maximized,
                // maximize otherwise.
                _MaximizeRestoreButton.ToolTip = WindowState == WindowState.Maximized ? Properties.Resources.UIWindowButtonsRestoreText : Properties.Resources.UIWindowMaximizeText;
            }
            if (_CloseButton != null)
            {
                _CloseButton.ToolTip = Properties.Resources.UIWindowCloseText;
            }
            if (_RestoreItem != null)
            {
                _RestoreItem.Header = Properties.Resources.UIWindowRestoreText;
            }
            if (_MoveItem != null)
            {
                _MoveItem.Header = Properties.Resources.UIWindowMoveText;
            }
            if (_ResizeItem != null)
            {
                _ResizeItem.Header = Properties.Resources.UIWindowResizeText;
            }
            if (_MinimizeItem != null)
            {
                _MinimizeItem.Header = Properties.Resources.UIWindowMinimizeText;
            }
            if (_MaximizeItem != null)
            {
                _MaximizeItem.Header = Properties.Resources.UIWindowMaximizeText;
            }
            if (_CloseItem != null)
            {
                _CloseItem.Header = Properties.Resources.UIWindowCloseText;
            }
            if (_WindowMenuRestoreItem != null)
            {
                _WindowMenuRestoreItem.Header = Properties.Resources.UIWindowRestoreText;
            }
            if (_WindowMenuMoveItem != null)
            {
                _WindowMenuMoveItem.Header = Properties.Resources.UIWindowMoveText;
            }
            if (_WindowMenuResizeItem != null)
            {
                _WindowMenuResizeItem.Header = Properties.Resources.UIWindowResizeText;
            }
            if (_WindowMenuMinimizeItem != null)
            {
                _WindowMenuMinimizeItem.Header = Properties.Resources.UIWindowMinimizeText;
            }
            if (_WindowMenuMaximizeItem != null)
            {
                _WindowMenuMaximizeItem.Header = Properties.Resources.UIWindowMaximizeText;
            }
            if (_WindowMenuCloseItem != null)
            {
                _WindowMenuCloseItem.Header = Properties.Resources.UIWindowCloseText;
            }
        }

        // Lookups here do not throw; a missing button simply gets no command, and assigning a
        // command makes each button's enabled state follow its binding's CanExecute.
        private void SetupWindowHeaderButtons()
        {
            _MinimizeButton = this.GetTemplateChildInternal<Button>(MinimizeButtonTemplateName);
            if (_MinimizeButton != null)
            {
                _MinimizeButton.Command = _MinimizeCommand;
            }
            _MaximizeRestoreButton = this.GetTemplateChildInternal<Button>(MaximizeRestoreButtonTemplateName);
            if (_MaximizeRestoreButton != null)
            {
                _MaximizeRestoreButton.Command = _MaximizeRestoreCommand;
            }
            _CloseButton = this.GetTemplateChildInternal<Button>(CloseButtonTemplateName);
            if (_CloseButton != null)
            {
                _CloseButton.Command = ApplicationCommands.Close;
            }
        }

        // Returns early outside Application mode, leaving the menu fields untouched; otherwise any
        // missing part throws.
        private void SetUpWindowMenu()
        {
            if (Mode != EWindowMode.Application)
            {
                return;
            }

            // Detaching from the previous menu keeps a reapplied template from leaving handlers on
            // discarded elements.
            if (_WindowMenu != null)
            {
                _WindowMenu.MouseMove -= OnWindowMenuMouseMove;
            }

            _WindowMenu = this.GetTemplateChildOrThrow<Menu>(WindowMenuTemplateName);
            _WindowMenuRootItem = this.GetTemplateChildOrThrow<MenuItem>(WindowMenuRootItemTemplateName);
            _WindowMenuRestoreItem = this.GetTemplateChildOrThrow<MenuItem>(WindowMenuRestoreItemTemplateName);
            _WindowMenuMoveItem = this.GetTemplateChildOrThrow<MenuItem>(WindowMenuMoveItemTemplateName);
            _WindowMenuResizeItem = this.GetTemplateChildOrThrow<MenuItem>(WindowMenuResizeItemTemplateName);
            _WindowMenuMinimizeItem = this.GetTemplateChildOrThrow<MenuItem>(WindowMenuMinimizeItemTemplateName);
            _WindowMenuMaximizeItem = this.GetTemplateChildOrThrow<MenuItem>(WindowMenuMaximizeItemTemplateName);
            _WindowMenuCloseItem = this.GetTemplateChildOrThrow<MenuItem>(WindowMenuCloseItemTemplateName);

            // Marking MouseMove handled stops it from bubbling from the menu to ancestor handlers
            // that do not ask for handled events.
            _WindowMenu.MouseMove += OnWindowMenuMouseMove;
        }

        private void OnWindowMenuMouseMove(object sender, MouseEventArgs e)
        {
            if (e != null)
            {
                e.Handled = true;
            }
        }

        // With drag disabled no header part is required and no handler is attached.
        private void SetUpHeader()
        {
            if (!IsDragMoveAllowed)
            {
                return;
            }

            if (_Header != null)
            {
                _Header.MouseLeftButtonDown -= OnHeaderMouseLeftButtonDown;
            }

            _Header = this.GetTemplateChildOrThrow<FrameworkElement>(HeaderTemplateName);
            _Header.MouseLeftButtonDown += OnHeaderMouseLeftButtonDown;
        }

        private void SetUpContent()
        {
        }

        // Outside Application mode nothing is looked up; otherwise each missing part throws, and
        // each item gets its command only on the first lookup.
        private void SetUpHeaderContextMenu()
        {
            if (Mode != EWindowMode.Application)
            {
                return;
            }

            if (_ContextMenu == null)
            {
                _ContextMenu = this.GetTemplateChildOrThrow<ContextMenu>(ContextMenuTemplateName);
            }
            if (_RestoreItem == null)
            {
                _RestoreItem = this.GetTemplateChildOrThrow<MenuItem>(RestoreItemTemplateName);
                _RestoreItem.Command = _RestoreCommand;
            }
            if (_ResizeItem == null)
            {
                _ResizeItem = this.GetTemplateChildOrThrow<MenuItem>(ResizeItemTemplateName);
                _ResizeItem.Command = _ResizeCommand;
            }
            if (_MoveItem == null)
            {
                _MoveItem = this.GetTemplateChildOrThrow<MenuItem>(MoveItemTemplateName);
                _MoveItem.Command = _MoveCommand;
            }
            if (_MinimizeItem == null)
            {
                _MinimizeItem = this.GetTemplateChildOrThrow<MenuItem>(MinimizeItemTemplateName);
                _MinimizeItem.Command = _MinimizeCommand;
            }
            if (_MaximizeItem == null)
            {
                _MaximizeItem = this.GetTemplateChildOrThrow<MenuItem>(MaximizeItemTemplateName);
                _MaximizeItem.Command = _MaximizeCommand;
            }
            if (_CloseItem == null)
            {
                _CloseItem = this.GetTemplateChildOrThrow<MenuItem>(CloseItemTemplateName);
                _CloseItem.Command = ApplicationCommands.Close;
            }
        }

        // A part that is missing, or of the wrong type, ends in an exception built from the part
        // name and expected type.
        private T GetTemplateChildOrThrow<T>(string controlName)
            where T : DependencyObject
        {
            var item = this.GetTemplateChildInternal<T>(controlName);
            if (item == null)
            {
                throw UIExceptions.ThrowUITemplateKeyException(controlName, typeof(T), null);
            }
            return item;
        }

        // The as cast turns a part of the wrong type into null, the same result as a missing part.
        private T GetTemplateChildInternal<T>(string controlName)
            where T : DependencyObject
        {
            return GetTemplateChild(controlName) as T;
        }

        // Without an argument the window is restored to Normal; with true it is maximized.
        private void SwitchMaximizedRestore(bool state = false)
        {
            WindowState = state ? WindowState.Maximized : WindowState.Normal;
        }

        // Moves the window to the screen whose device path is monitorId while keeping its relative
        // placement. Null or empty ids, a missing handle, an HwndSource without a composition
        // target or an unknown device path all leave the window and _MonitorId unchanged.
        private void MoveToMonitor(string monitorId)
        {
            if (string.IsNullOrEmpty(monitorId))
            {
                return;
            }

            var handle = new WindowInteropHelper(this).Handle;
            // The handle is zero before the native window exists, so nothing is moved then.
            if (handle.ToInt32() > 0)
            {
                // For lower cost, we are fine to iterate through an IEnumerable
                var source = PresentationSource.CurrentSources
                    .Cast<HwndSource>()
                    .FirstOrDefault(source1 => source1.Handle == handle);

                // The composition target supplies the DPI matrices for converting between DIPs and
                // device pixels.
                if (source != null && source.CompositionTarget != null)
                {
                    var screen = _NativeMethods.GetScreenFromDevicePath(monitorId);

                    if (screen != null)
                    {
                        // Note: We need to change the position and size values from DIPs to device pixels,
                        // because the interop methods work with device pixels. In case we are restoring to a
                        // maximized window, we need to handle the transformation differently

                        switch (WindowState)
                        {
                            case WindowState.Normal:
                                {
                                    var topLeft = source.CompositionTarget.TransformToDevice.Transform(new Point(Left, Top));
                                    var bottomRight = source.CompositionTarget.TransformToDevice.Transform(new Point(Width, Height));

                                    var system = System.Windows.Forms.Screen.FromHandle(handle);

                                    // Placement becomes fractions of the current working area.
                                    // Example: working area 1920x1040 at (0,0), window at device
                                    // (480,260) sized 960x520 gives fractions 0.25, 0.25, 0.5 and
                                    // 0.5.
                                    var normalizedX = (topLeft.X - system.WorkingArea.Left) / system.WorkingArea.Width;
                                    var normalizedY = (topLeft.Y - system.WorkingArea.Top) / system.WorkingArea.Height;
                                    var normalizedWidth = bottomRight.X / system.WorkingArea.Width;
                                    var normalizedHeight = bottomRight.Y / system.WorkingArea.Height;

                                    // The fractions are applied to the target working area and
                                    // converted back to DIPs. With the example fractions and a
                                    // target area of 2560x1400 at (1920,0), the device position is
                                    // (2560,350) and the size 1280x700 before conversion.
                                    var left = source.CompositionTarget.TransformFromDevice.Transform(new Point(screen.WorkingArea.Left + (normalizedX * screen.WorkingArea.Width), screen.WorkingArea.Top + (normalizedY * screen.WorkingArea.Height)));
                                    var right = source.CompositionTarget.TransformFromDevice.Transform(new Point(normalizedWidth * screen.WorkingArea.Width, normalizedHeight * screen.WorkingArea.Height));

                                    Left = left.X;
                                    Top = left.Y;
                                    Width = right.X;
                                    Height = right.Y;

                                    break;
                                }
                            case WindowState.Minimized:
                                {
                                    // Restoring first lets the new position and size apply to the
                                    // normal window; the minimized state is set again afterwards.
                                    SwitchMaximizedRestore();

                                    var topLeft = source.CompositionTarget.TransformToDevice.Transform(new Point(Left, Top));
                                    var bottomRight = source.CompositionTarget.TransformToDevice.Transform(new Point(Width, Height));

                                    var system = System.Windows.Forms.Screen.FromHandle(handle);

                                    var normalizedX = (topLeft.X - system.WorkingArea.Left) / system.WorkingArea.Width;
                                    var normalizedY = (topLeft.Y - system.WorkingArea.Top) / system.WorkingArea.Height;
                                    var normalizedWidth = bottomRight.X / system.WorkingArea.Width;
                                    var normalizedHeight = bottomRight.Y / system.WorkingArea.Height;

                                    var left = source.CompositionTarget.TransformFromDevice.Transform(new Point(screen.WorkingArea.Left + (normalizedX * screen.WorkingArea.Width), screen.WorkingArea.Top + (normalizedY * screen.WorkingArea.Height)));
                                    var right = source.CompositionTarget.TransformFromDevice.Transform(new Point(normalizedWidth * screen.WorkingArea.Width, normalizedHeight * screen.WorkingArea.Height));

                                    Left = left.X;
                                    Top = left.Y;
                                    Width = right.X;
                                    Height = right.Y;

                                    WindowState = WindowState.Minimized;

                                    break;
                                }
                            default:
                                {
                                    // Maximized case: the target working area is converted to
                                    // DIPs, the window is restored, sized to fill that area and
                                    // maximized again, so it maximizes on the target screen.
                                    var topLeft = source.CompositionTarget.TransformFromDevice.Transform(new Point(screen.WorkingArea.Left, screen.WorkingArea.Top));
                                    var size = source.CompositionTarget.TransformFromDevice.Transform(new Point(screen.WorkingArea.Width, screen.WorkingArea.Height));

                                    SwitchMaximizedRestore();

                                    Left = topLeft.X;
                                    Top = topLeft.Y;
                                    Width = size.X;
                                    Height = size.Y;

                                    SwitchMaximizedRestore(true);

                                    break;
                                }
                        }
                        // Recorded only after a move, so an unknown device path leaves the
                        // previous id in place.
                        _MonitorId = monitorId;
                    }
                }
            }
        }

        // Normal gives the window rectangle in DIPs, Maximized the working area of the monitor
        // converted from device pixels to DIPs, and any other state Rect.Empty. Example: at 150%
        // scaling a working area of 2560x1400 at (1920,0) becomes Rect(1280, 0, 1706.67, 933.33).
        private Rect GetActualBounds()
        {
            switch (WindowState)
            {
                case WindowState.Normal:
                    {
                        return new Rect(Left, Top, ActualWidth, ActualHeight);
                    }
                case WindowState.Maximized:
                    {
                        System.Drawing.Rectangle screenBounds;
                        // The MonitorId getter falls back to the screen under the mouse cursor
                        // when no monitor is recorded, so without a recorded id the bounds follow
                        // the cursor's screen.
                        var monitorId = MonitorId;
                        var screen = _NativeMethods.GetScreenFromDevicePath(monitorId);
                        if (screen != null)
                        {
                            screenBounds = screen.WorkingArea;
                        }
                        else
                        {
                            // When the device path is unknown, the window's own screen is used, or
                            // the primary screen if no handle exists yet.
                            var handle = new WindowInteropHelper(this).Handle;
                            screenBounds = handle.ToInt32() > 0 ? System.Windows.Forms.Screen.FromHandle(handle).WorkingArea : System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
                        }
                        // Without a presentation source the matrix is unavailable, and the working
                        // area is returned in device pixels without conversion.
                        var source = PresentationSource.FromVisual(this)
                                     ?? PresentationSource.CurrentSources.Cast<HwndSource>()
                                         .FirstOrDefault();

                        if (source != null && source.CompositionTarget != null)
                        {
                            var matrix = source.CompositionTarget.TransformFromDevice;
                            var rightBottom = matrix.Transform(new Point(screenBounds.Width, screenBounds.Height));
                            var leftTop = matrix.Transform(new Point(screenBounds.Left, screenBounds.Top));
                            return new Rect(leftTop.X, leftTop.Y, rightBottom.X, rightBottom.Y);
                        }

                        return new Rect(screenBounds.Left, screenBounds.Top, screenBounds.Width, screenBounds.Height);
                    }
                default:
                    {
                        return Rect.Empty;
                    }
            }
        }

        // Bound to the window-state notifier; it refreshes only the maximize/restore tooltip, with
        // the same rule as UpdateLocalizableStrings.
        private void LocalizeRestore(object sender, EventArgs args)
        {
            if (_MaximizeRestoreButton != null)
            {
                _MaximizeRestoreButton.ToolTip = WindowState == WindowState.Maximized ? Properties.Resources.UIWindowButtonsRestoreText : Properties.Resources.UIWindowMaximizeText;
            }
        }

        #endregion private methods

        #region UIWindow implementation

        // The getter returns the recorded id or, when none is recorded, the device path of the
        // screen under the mouse cursor.
        public string MonitorId
        {
            get
            {
                if (_MonitorId != null)
                {
                    return _MonitorId;
                }
                return _NativeMethods.GetDevicePathFromScreen(System.Windows.Forms.Screen.FromPoint(System.Windows.Forms.Cursor.Position));
            }
            // The id is stored before MoveToMonitor runs, so an id with no matching screen is kept
            // even though the window does not move, and OnLocationChanged during a move already
            // sees a non-null id.
            set
            {
                if (_MonitorId == null || _MonitorId != value)
                {
                    _MonitorId = value;
                    MoveToMonitor(_MonitorId);
                }
            }
        }

        // Setting the value does no native work: true clears the applied flag so the next
        // OnApplyTemplate or OnSourceInitialized in Application mode calls DwmDropShadow again,
        // and false marks the shadow as applied so those calls skip it.
        public bool IsShadowVisible
        {
            get
            {
                return _IsShadowVisible;
            }
            set
            {
                if (_IsShadowVisible != value)
                {
                    _IsShadowVisible = value;
                    _IsDwmDropShadowApplied = !value;
                }
            }
        }

        // The router is created on first use with this window as its source and reused afterwards.
        private IDirectEventSource InputEventRouter => _InputEventsRouter ?? (_InputEventsRouter = new RegisteredElementInputEventRouter(this));

        // The == true comparison turns the nullable result of the ?. call into a plain bool, false
        // when there is no router.
        bool IDirectEventSource.Register(string eventName, FrameworkElement element)
        {
            return InputEventRouter?.Register(eventName, element) == true;
        }

        bool IDirectEventSource.Unregister(string eventName, FrameworkElement element)
        {
            return InputEventRouter?.Unregister(eventName, element) == true;
        }

        // Reads and writes go straight to the cursor service, so the window stores no cursor state
        // itself.
        EUICursors? IUICursorService.ActiveCursor
        {
            get => _CursorService.ActiveCursor;
            set => _CursorService.ActiveCursor = value;
        }

        // The returned task is the cursor service's own task, passed through unchanged.
        Task<bool> IUICursorService.ScheduleProcessingCursorAsync(EUICursors? processingCursor, EUICursors? idleCursor)
        {
            return _CursorService.ScheduleProcessingCursorAsync(processingCursor, idleCursor);
        }

        #endregion UIWindow implementation

        public enum SpacingDialog
        {
            CaptionMargin
        }

        // Public nested enums, referenced from outside as UIWindow.LayerWindow, UIWindow.Spacing
        // and so on.
        public enum LayerWindow
        {
            BgFill,
            HeaderFill,
            AppIcn,
            TitleDivider,
            HeaderMenuToggleBg,
            TitleTxt
        }

        public enum Spacing
        {
            Settings,
            AppIcn
        }

        public enum LayerDialog
        {
            BgFill,
            BtnStroke,
            BtnFill,
            BtnFirstLineTxt,
            BtnSecondLineTxt,
            HeaderFg,
            Dimmer
        }

        public enum LayerActiveDialog
        {
            BtnFirstLineTxt
        }

        // The theme is read on each access, so a theme change takes effect at the next mouse-up
        // without further notification.
        private static bool IsZuiTheme
        {
            get
            {
                var theme = ApplicationResources.Instance.ActiveThemeType;
                return theme == EUITheme.ZenlelioSimplifiedDarkTheme;
            }
        }
    }
}
