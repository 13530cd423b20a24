namespace Zenlelio.WELVIREL.UI.Windows
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.IO;
    using System.Reflection;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Navigation;
    using System.Windows.Threading;
    using System.Windows.Interop;
    using Zenlelio.WELVIREL.UI.Enumerations;
    using Zenlelio.WELVIREL.UI.Windows.Controls;
    using Zenlelio.WELVIREL.UI.Windows.Enumerations;
    using Zenlelio.WELVIREL.UI.Windows.Helpers;

    /// <summary>
    /// An implementation of the <see cref="ResourceDictionary"/> class providing the application wide theme resources, schemes and layer storages.
    /// </summary>
    public sealed class ApplicationResources : ResourceDictionary, IUILayersStorage, IDisposable, INotifyPropertyChanged
    {
        #region Private Fields

        /// <summary>
        /// Contains a reference to the <see cref="Application"/>.
        /// </summary>
        private static Application _Application;

        /// <summary>
        /// Contains a reference to the <see cref="VisualTreeRoot"/>.
        /// </summary>
        private static Control _VisualTreeRoot;

        /// <summary>
        /// Contains an instance of the <see cref="ApplicationResources"/> class.
        /// </summary>
        private static ApplicationResources _Instance = null;

        /// <summary>
        /// Contains the desired <see cref="EUIColorScheme"/>.
        /// </summary>
        private static EUIColorScheme? _ColorScheme = null;

        /// <summary>
        /// Contains the desired <see cref="CultureInfo"/>.
        /// </summary>
        private static CultureInfo _Culture = null;

        /// <summary>
        /// Contains the desired <see cref="EUISpacingScheme"/>.
        /// </summary>
        private static EUISpacingScheme? _SpacingScheme = null;

        /// <summary>
        /// Contains the active <see cref="ITheme"/>.
        /// </summary>
        private static ITheme _ActiveTheme = null;

        /// <summary>
        /// Contains the <see cref="ResourceDictionary"/> for colors.
        /// </summary>
        private static ResourceDictionary _Colors = null;

        /// <summary>
        /// Contains the <see cref="ResourceDictionary"/> for effects.
        /// </summary>
        private static ResourceDictionary _Effects = null;

        /// <summary>
        /// Contains the <see cref="ResourceDictionary"/> for icons.
        /// </summary>
        private static ResourceDictionary _Icons = null;

        /// <summary>
        /// Contains the storage for layers mapping layers to their appearance.
        /// </summary>
        private static Dictionary<Enum, object> _Layers = null;

        /// <summary>
        /// Contains the storage for layers mapping layers to their spacing.
        /// </summary>
        private static Dictionary<Enum, object> _Spacings = null;

        /// <summary>
        /// Identifies the <see cref="ColorScheme"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ColorSchemeProperty = DependencyProperty.RegisterAttached("ColorScheme", typeof(EUIColorScheme), typeof(ApplicationResources), new FrameworkPropertyMetadata(EUIColorScheme.Light, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits, (o, args) => { (o as IUIColorSchemeControl)?.OnColorSchemeChanged(args.OldValue as EUIColorScheme?, args.NewValue as EUIColorScheme?); }));

        /// <summary>
        /// Identifies the <see cref="Culture"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CultureProperty = DependencyProperty.RegisterAttached("Culture", typeof(CultureInfo), typeof(ApplicationResources), new FrameworkPropertyMetadata(CultureInfo.InstalledUICulture, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Identifies the IsInTestMode attached dependency property.
        /// </summary>
        public static readonly DependencyProperty IsInTestModeProperty = DependencyProperty.RegisterAttached("IsInTestMode", typeof(bool), typeof(ApplicationResources), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits, (o, args) => { (o as IUITestableControl)?.OnIsInTestModeChanged(args.OldValue as bool?, args.NewValue as bool?); }));

        /// <summary>
        /// Identifies the <see cref="SpacingScheme"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SpacingSchemeProperty = DependencyProperty.RegisterAttached("SpacingScheme", typeof(EUISpacingScheme), typeof(ApplicationResources), new FrameworkPropertyMetadata(EUISpacingScheme.Compact, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.Inherits, (o, args) => { (o as IUISpacingSchemeControl)?.OnSpacingSchemeChanged(args.OldValue as EUISpacingScheme?, args.NewValue as EUISpacingScheme?); }));

        internal const string CHARTS_ASSEMBLY_NAME = "Zenlelio.WELVIREL.UI.Windows.Charts.dll";

        /// <summary>
        /// Contains the <see cref="ResourceDictionary"/> of the active theme.
        /// </summary>
        private readonly ResourceDictionary _ThemeDictionary;

        /// <summary>
        /// Determines whether the theme is completely initialized.
        /// </summary>
        private bool _IsInitialized;

        /// <summary>
        /// Determines whether the automatism to set density scheme based on screen resolution is disabled.
        /// </summary>
        private bool _IgnoreSpacingAutomatism;

        private readonly RemoteSessionService _RemoteSessionService = new RemoteSessionService();

        private readonly INativeMethods _NativeMethods = new NativeMethods();

        private const double _MAX_RESOLUTION_WIDTH = 1920;

        /// <summary>
        /// A converter that resolves a specific <see cref="UILayer"/> coping with states as well as areas.
        /// </summary>
        internal static IValueConverter LayerConverter { get; } = new UILayerConverter();

        /// <summary>
        /// A converter that resolves a specific <see cref="UILayer"/> coping with states as well as areas.
        /// </summary>
        internal static IMultiValueConverter LayerAutoStateConverter { get; } = new UILayerAutoStateConverter();

        /// <summary>
        /// A converter that resolves a specific <see cref="UISpacing"/> coping with layer states as well as the current spacing scheme and area.
        /// </summary>
        internal static IValueConverter SpacingConverter { get; } = new UISpacingConverter();

        /// <summary>
        /// A multi value converter that calculates the current area thickness for a given area hierarchy.
        /// </summary>
        internal static IMultiValueConverter SpacingAutoAreaConverter { get; } = new UISpacingAutoAreaConverter();

        #endregion Private Fields

        #region Events

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Events

        #region Public Properties

        /// <summary>
        /// Gets an instance of 'Zenlelio.WELVIREL.UI.Windows.ApplicationResources'.
        /// </summary>
        [Category("UI"), Description("Gets an instance of 'Zenlelio.WELVIREL.UI.Windows.ApplicationResources'.")]
        public static ApplicationResources Instance
        {
            get { return (_Instance) ?? (_Instance = new ApplicationResources()); }
        }

        #endregion Public Properties

        /// <summary>
        /// Gets the visual tree root.
        /// </summary>
        /// <value>The visual tree root.</value>
        public Control VisualTreeRoot
        {
            // Reading this getter has a side effect: while no root is set, it assigns the
            // application's main window through the setter, so the first read can attach handlers,
            // push schemes and walk dictionaries.
            get { return _VisualTreeRoot ?? (VisualTreeRoot = _Application.MainWindow); }
            set
            {
                if (_VisualTreeRoot != value)
                {
                    if (_VisualTreeRoot != null)
                    {
                        // The handler is detached from the old root so replacing the root does not
                        // leave a walk triggered by a window that is no longer in use.
                        _VisualTreeRoot.Loaded -= Instance.WalkDictionaries;
                    }

                    // Remote session tracking is dropped for the old window before the root
                    // changes; it is registered again for the main window only once the new root
                    // is loaded.
                    _RemoteSessionService.Unregister();
                    WorkspaceScaling.UpdateScaling();

                    _VisualTreeRoot = value;

                    if (_VisualTreeRoot != null)
                    {
                        // The automatic density choice is skipped once a caller has set
                        // SpacingScheme explicitly, so a user choice is never overridden by the
                        // screen size.
                        if (!_IgnoreSpacingAutomatism && _Application?.MainWindow != null)
                        {
                            var windowHandle = new WindowInteropHelper(_Application.MainWindow).Handle;
                            var monitor = _NativeMethods.MonitorFromWindow(windowHandle, MonitorOptions.MONITOR_DEFAULTTONEAREST);
                            var info = _NativeMethods.GetMonitorInfo(monitor);

                            // A work area at most 1920 units wide switches the spacing scheme to
                            // NeoUI; for example a 1920-wide work area qualifies and a 2560-wide
                            // one keeps the previous or default scheme.
                            if (info.WorkArea.Width <= _MAX_RESOLUTION_WIDTH)
                            {
                                _SpacingScheme = EUISpacingScheme.NeoUI;
                            }
                        }

                        // Schemes and culture are pushed onto the new root as inheriting attached
                        // properties, so every descendant picks them up; unset fields fall back to
                        // the registered metadata defaults.
                        SetColorScheme(_VisualTreeRoot, _ColorScheme ?? (EUIColorScheme)ColorSchemeProperty.DefaultMetadata.DefaultValue);
                        SetSpacingScheme(_VisualTreeRoot, _SpacingScheme ?? (EUISpacingScheme)SpacingSchemeProperty.DefaultMetadata.DefaultValue);
                        SetCulture(_VisualTreeRoot, _Culture ?? (CultureInfo)CultureProperty.DefaultMetadata.DefaultValue);

                        if (SystemParameters.MenuDropAlignment)
                        {
                            // SystemParameters exposes no setter for menu drop alignment, so the
                            // cached private static field is overwritten by reflection to force
                            // menus to open left-aligned; if the field is not found, the
                            // null-conditional call leaves the system setting in effect.
                            var _menuDropAlignmentField = typeof(SystemParameters).GetField("_menuDropAlignment", BindingFlags.NonPublic | BindingFlags.Static);
                            _menuDropAlignmentField?.SetValue(null, false);
                        }

                        // A root that is already loaded is walked immediately because its Loaded
                        // event will not fire again; otherwise the walk is deferred until Loaded.
                        if (_VisualTreeRoot.IsLoaded)
                        {
                            Instance.WalkDictionaries(_VisualTreeRoot, null);

                            if (_Application?.MainWindow != null)
                            {
                                _RemoteSessionService.RegisterWindow(_Application.MainWindow);
                            }
                        }
                        else
                        {
                            _VisualTreeRoot.Loaded += Instance.WalkDictionaries;
                        }
                    }

                    OnPropertyChanged();
                }
            }
        }

        public IRemoteSessionService RemoteSessionService => _RemoteSessionService;

        public IUIWorkspaceScaling WorkspaceScaling { get; } = new WorkspaceScaling();

        public double WorkspaceZoom
        {
            get { return WorkspaceScaling.DesiredWorkspaceZoom; }
            set
            {
                if (WorkspaceScaling.DesiredWorkspaceZoom.Compare(value) != 0)
                {
                    WorkspaceScaling.DesiredWorkspaceZoom = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or set the active theme object.
        /// </summary>
        [Category("UI"), Description("Gets or set the active theme object.")]
        public ITheme ActiveTheme
        {
            get { return _ActiveTheme; }
            set
            {
                // Only the singleton instance may change shared state; secondary instances created
                // from XAML share the theme dictionary but their setters are ignored.
                if (_Instance == this && !Equals(_ActiveTheme, value))
                {
                    _ActiveTheme = value;
                    // The order matters: dictionaries and layer caches must be rebuilt from the
                    // new theme before the forced walk, which resets the initialized flag and
                    // re-freezes the new resources.
                    UpdateDictionaries();
                    ForceInitialization(false);
                    WorkspaceScaling.UpdateScaling();

                    OnPropertyChanged();
                    OnPropertyChanged(nameof(ActiveThemeType));
                }
            }
        }

        /// <summary>
        /// Gets the active theme type.
        /// </summary>
        [Category("UI"), Description("Gets the active theme type.")]
        public EUITheme? ActiveThemeType => ActiveTheme is ZuiTheme ? EUITheme.Zui : null;

        [Category("UI"), Description("Gets or sets a color scheme.")]
        public EUIColorScheme ColorScheme
        {
            // When the root exists, the value is read from the root's inherited attached property
            // on its dispatcher thread, since dependency properties may only be read on the owning
            // thread; the stored field is used only while no root exists.
            get { return VisualTreeRoot is null ? _ColorScheme ?? (EUIColorScheme)ColorSchemeProperty.DefaultMetadata.DefaultValue : VisualTreeRoot.Dispatcher.CheckAccess() ? GetColorScheme(VisualTreeRoot) : VisualTreeRoot.Dispatcher.Invoke(() => ApplicationResources.GetColorScheme(VisualTreeRoot)); }
            set
            {
                // The comparison is against the stored field, not the root's current value, so a
                // scheme set directly on the root is not detected here.
                if (_Instance == this && _ColorScheme != value)
                {
                    _ColorScheme = value;

                    if (!(VisualTreeRoot is null))
                    {
                        if (VisualTreeRoot.Dispatcher.CheckAccess())
                        {
                            SetColorScheme(VisualTreeRoot, _ColorScheme.Value);
                        }
                        else
                        {
                            VisualTreeRoot.Dispatcher.Invoke(() => SetColorScheme(VisualTreeRoot, _ColorScheme.Value));
                        }
                    }

                    OnPropertyChanged();
                }
            }
        }

        [Category("UI"), Description("Gets or sets a spacing scheme.")]
        public EUISpacingScheme SpacingScheme
        {
            get { return VisualTreeRoot is null ? _SpacingScheme ?? (EUISpacingScheme)SpacingSchemeProperty.DefaultMetadata.DefaultValue : VisualTreeRoot.Dispatcher.CheckAccess() ? GetSpacingScheme(VisualTreeRoot) : VisualTreeRoot.Dispatcher.Invoke(() => ApplicationResources.GetSpacingScheme(VisualTreeRoot)); }
            set
            {
                if (_Instance == this && _SpacingScheme != value)
                {
                    // An explicit spacing choice permanently disables the screen-width automatism
                    // for later root changes.
                    _IgnoreSpacingAutomatism = true;
                    _SpacingScheme = value;

                    if (!(VisualTreeRoot is null))
                    {
                        if (VisualTreeRoot.Dispatcher.CheckAccess())
                        {
                            SetSpacingScheme(VisualTreeRoot, _SpacingScheme.Value);
                        }
                        else
                        {
                            VisualTreeRoot.Dispatcher.Invoke(() => SetSpacingScheme(VisualTreeRoot, _SpacingScheme.Value));
                        }
                    }

                    OnPropertyChanged();
                }
            }
        }

        [Category("UI"), Description("Gets or sets the current VisualTreeRoot culture.")]
        public CultureInfo Culture
        {
            get { return VisualTreeRoot is null ? _Culture ?? (CultureInfo)CultureProperty.DefaultMetadata.DefaultValue : VisualTreeRoot.Dispatcher.CheckAccess() ? GetCulture(VisualTreeRoot) : VisualTreeRoot.Dispatcher.Invoke(() => ApplicationResources.GetCulture(VisualTreeRoot)); }
            set
            {
                // Equals handles a null culture on either side; assigning null stores null, and
                // later root assignments then fall back to the installed UI culture.
                if (_Instance == this && !Equals(_Culture, value))
                {
                    _Culture = value;

                    if (!(VisualTreeRoot is null))
                    {
                        if (VisualTreeRoot.Dispatcher.CheckAccess())
                        {
                            SetCulture(VisualTreeRoot, _Culture);
                        }
                        else
                        {
                            VisualTreeRoot.Dispatcher.Invoke(() => SetCulture(VisualTreeRoot, _Culture));
                        }
                    }

                    OnPropertyChanged();
                }
            }
        }

        #region Internal Properties

        internal IDirectEventSource DirectEventSource { get { return VisualTreeRoot as IDirectEventSource; } }

        internal IUICursorService CursorService { get { return VisualTreeRoot as IUICursorService; } }

        internal ResourceDictionary Colors { get { return _Colors; } }
        internal ResourceDictionary Effects { get { return _Effects; } }
        internal ResourceDictionary Icons { get { return _Icons; } }

        /// <summary>
        /// Gets a value indicating whether the current working mode is Microsoft Visual Studio designer.
        /// </summary>
        internal static bool IsInDesignMode => (bool)DependencyPropertyDescriptor.FromProperty(DesignerProperties.IsInDesignModeProperty, typeof(System.Windows.DependencyObject)).Metadata.DefaultValue;

        /// <summary>
        /// Gets the storage for layers mapping layers to their appearance.
        /// </summary>
        private IDictionary<Enum, object> Layers
        {
            get
            {
                if (_Layers is null)
                {
                    // The storage is built lazily from the active theme and cached;
                    // UpdateDictionaries clears it on a theme change so the next lookup rebuilds
                    // it. A theme without layer appearances yields null, and lookups then throw.
                    _Layers = CreateLayers();

                    if (!(_Layers is null))
                    {
                        foreach (var pair in _Layers)
                        {
                            IReadOnlyCollection<EUILayerState> states = null;

                            if (pair.Value is UILayerAppearance appearance)
                            {
                                // Reading the states of every appearance while building the
                                // storage forces their evaluation once; the result itself is
                                // discarded.
                                states = appearance.GetStates();
                            }
                        }
                    }
                }

                return _Layers;
            }
        }

        /// <summary>
        /// Gets the storage for layers mapping layers to their spacing.
        /// </summary>
        private IDictionary<Enum, object> Spacings
        {
            // Cached like Layers and reset on theme change; a theme without spacings yields null,
            // after which lookups throw.
            get { return _Spacings ?? (_Spacings = CreateSpacings()); }
        }

        #endregion Internal Properties

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationResources"/> class.
        /// </summary>
        public ApplicationResources()
        {
            // In case we already have an instance, no additional one needs to be created. Instead,
            // we only have to consume the already existing one.
            if (_Instance != null)
            {
                // Every later instance, for example one declared in XAML, reuses the first
                // instance's theme dictionary so theme switches reach all of them through one
                // shared object.
                _ThemeDictionary = _Instance._ThemeDictionary;
                MergedDictionaries.Insert(0, _ThemeDictionary);
            }
            else
            {
                _Instance = this;
                // The theme dictionary sits at index 0 so the application's own resources,
                // inserted at index 1, are merged after it and take precedence in lookups.
                MergedDictionaries.Insert(0, _ThemeDictionary = new ResourceDictionary());

                if (Application.Current != null)
                {
                    _Application = Application.Current;

                    // Merging the application's resources into itself would create a cycle, so
                    // this is skipped when this instance already is the application's resource
                    // dictionary.
                    if ((_Application.Resources != null) && (_Application.Resources != this))
                    {
                        MergedDictionaries.Insert(1, _Application.Resources);
                    }

                    // Each of these events tries to pick up the main window as root; whichever
                    // fires first with a window available sets it, and each handler unsubscribes
                    // itself after its first call.
                    _Application.Startup += OnApplicationStartup;
                    _Application.LoadCompleted += OnApplicationLoadCompleted;
                    _Application.Activated += OnApplicationActivated;
                }
                else
                {
                    // Without a running application, for example in tests or when hosted
                    // elsewhere, a private application is created that only shuts down explicitly;
                    // Dispose shuts it down again.
                    _Application = new Application() { Resources = this, ShutdownMode = ShutdownMode.OnExplicitShutdown };
                }

                // Assigning the theme here loads the theme dictionaries; it runs after the
                // singleton and application fields are set because the setter depends on both.
                ActiveTheme = new ZuiTheme();
            }

            _RemoteSessionService.IsInRemoteSessionChanged += RemoteSessionServiceOnIsInRemoteSessionChanged;

            // Add is called on every construction with the same key; whether a duplicate key is
            // tolerated depends on that collection.
            UILocalization.ResourceManagers.Add(UILocalization.ResourceManagerUiWindowsKey, Properties.Resources.ResourceManager);
            
            // try to load charts dll for localization of charts ressources placed within another assembly
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, CHARTS_ASSEMBLY_NAME);
            // Chart resources live in a separate optional assembly; it is loaded from the
            // application base directory only if the file exists, so its absence just leaves chart
            // strings unregistered.
            if(File.Exists(path))
                UILocalization.ResourceManagers.Add(UILocalization.ResourceManagerUiWindowsChartsKey, new ResourceManager("Zenlelio.WELVIREL.UI.Windows.Charts.Properties.Resources", Assembly.LoadFile(path)));
        }

        public void Dispose()
        {
            // Clearing the singleton makes the next Instance access create a fresh instance, while
            // the static caches and root stay as they are.
            _Instance = null;

            _RemoteSessionService.Unregister();
            _RemoteSessionService.IsInRemoteSessionChanged -= RemoteSessionServiceOnIsInRemoteSessionChanged;

            // Only an application created by this class is shut down; when a real current
            // application exists it is left running.
            if ((_Application != null) && (Application.Current == null))
            {
                var application = _Application;
                _Application = null;

                application.Shutdown();
            }
        }

        #endregion Ctor

        #region Public Methods

        public static ITheme GetTheme(string theme)
        {
            // Both branches return the Zui theme, so any name, including an unknown one, yields
            // it.
            if (theme == "Zui")
            {
                return new ZuiTheme();
            }
            else
            {
                return new ZuiTheme();
            }
        }

        public static ITheme GetTheme(EUITheme theme)
        {
            return GetTheme(theme.ToString());
        }

        public static EUIColorScheme GetColorScheme(DependencyObject dependencyObject)
        {
            if (dependencyObject is null)
            {
                // This overload and the other scheme and test-mode accessors throw
                // NullReferenceException for a null object, while the culture accessors throw
                // ArgumentNullException.
                throw new NullReferenceException("The passed parameter dependencyObject was a null reference.");
            }

            return (EUIColorScheme)dependencyObject.GetValue(ColorSchemeProperty);
        }

        public static void SetColorScheme(DependencyObject dependencyObject, EUIColorScheme value)
        {
            if (dependencyObject is null)
            {
                throw new NullReferenceException("The passed parameter dependencyObject was a null reference.");
            }

            dependencyObject.SetValue(ColorSchemeProperty, value);
        }

        public static CultureInfo GetCulture(DependencyObject dependencyObject)
        {
            if (dependencyObject is null)
            {
                throw new ArgumentNullException(nameof(dependencyObject), "The passed parameter was a null reference.");
            }

            return (CultureInfo)dependencyObject.GetValue(CultureProperty);
        }

        public static void SetCulture(DependencyObject dependencyObject, CultureInfo value)
        {
            if (dependencyObject is null)
            {
                throw new ArgumentNullException(nameof(dependencyObject), "The passed parameter was a null reference.");
            }

            dependencyObject.SetValue(CultureProperty, value);
        }

        public static bool GetIsInTestMode(DependencyObject dependencyObject)
        {
            if (dependencyObject is null)
            {
                throw new NullReferenceException("The passed parameter dependencyObject was a null reference.");
            }

            return (bool)dependencyObject.GetValue(IsInTestModeProperty);
        }

        public static void SetIsInTestMode(DependencyObject dependencyObject, bool value)
        {
            if (dependencyObject is null)
            {
                throw new NullReferenceException("The passed parameter dependencyObject was a null reference.");
            }

            dependencyObject.SetValue(IsInTestModeProperty, value);
        }

        public static EUISpacingScheme GetSpacingScheme(DependencyObject dependencyObject)
        {
            if (dependencyObject is null)
            {
                throw new NullReferenceException("The passed parameter dependencyObject was a null reference.");
            }

            return (EUISpacingScheme)dependencyObject.GetValue(SpacingSchemeProperty);
        }

        public static void SetSpacingScheme(DependencyObject dependencyObject, EUISpacingScheme value)
        {
            if (dependencyObject is null)
            {
                throw new NullReferenceException("The passed parameter dependencyObject was a null reference.");
            }

            dependencyObject.SetValue(SpacingSchemeProperty, value);
        }

        #endregion Public Methods

        #region Internal Methods

        internal void ForceInitialization(bool oneTime = true)
        {
            // Without a root the main window is assigned, which may already walk the dictionaries
            // once through the setter.
            if (_VisualTreeRoot is null)
            {
                VisualTreeRoot = _Application.MainWindow;
            }

            if (_VisualTreeRoot != null)
            {
                // Clearing the flag forces a full walk again; with the default one-time call the
                // walk runs only if it has not run yet.
                if (!oneTime)
                {
                    _IsInitialized = false;
                }

                Instance.WalkDictionaries(_VisualTreeRoot, null);
            }
        }

        #endregion Internal Methods

        #region IUILayersStorage

        /// <summary>
        /// Gets the appearance of the specified layer.
        /// </summary>
        /// <param name="layerKey">The key of the layer.</param>
        /// <returns>The appearance of the layer.</returns>
        object IUILayersStorage.GetLayerAppearance(Enum layerKey)
        {
            if (Layers.TryGetValue(layerKey, out var layerObj))
            {
                return layerObj;
            }

            // An undefined layer key throws rather than returning null, so bindings to layers
            // missing from the active theme fail loudly.
            throw new Exception($"Layer {layerKey} is not defined.");
        }

        /// <summary>
        /// Tries to get the appearance of the specified layer as the requested type.
        /// </summary>
        /// <param name="layerKey">The key of the layer.</param>
        /// <param name="layerObj">The appearance of the layer if found.</param>
        /// <returns><c>true</c> if an appearance of the requested type was found; otherwise <c>false</c>.</returns>
        bool IUILayersStorage.TryGetLayerAppearance<TObj>(Enum layerKey, out TObj layerObj)
        {
            // A missing key and a value of another type both return false with the default value.
            if (Layers.TryGetValue(layerKey, out var value) && value is TObj typedValue)
            {
                layerObj = typedValue;
                return true;
            }

            layerObj = default(TObj);
            return false;
        }

        /// <summary>
        /// Gets the spacing of the specified layer.
        /// </summary>
        /// <param name="spacingKey">The key of the layer.</param>
        /// <returns>The spacing of the layer.</returns>
        object IUILayersStorage.GetLayerSpacing(Enum spacingKey)
        {
            if (Spacings.TryGetValue(spacingKey, out var spacingObj))
            {
                return spacingObj;
            }

            throw new Exception($"Layer {spacingKey} is not defined.");
        }

        /// <summary>
        /// Tries to get the spacing of the specified layer as the requested type.
        /// </summary>
        /// <param name="spacingKey">The key of the layer.</param>
        /// <param name="spacingObj">The spacing of the layer if found.</param>
        /// <returns><c>true</c> if a spacing of the requested type was found; otherwise <c>false</c>.</returns>
        bool IUILayersStorage.TryGetLayerSpacing<TObj>(Enum spacingKey, out TObj spacingObj)
        {
            if (Spacings.TryGetValue(spacingKey, out var value) && value is TObj typedValue)
            {
                spacingObj = typedValue;
                return true;
            }

            spacingObj = default(TObj);
            return false;
        }

        #endregion IUILayersStorage

        #region Private Methods

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="propertyName">The name of the changed property.</param>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Creates the storage for layers mapping layers to their appearance.
        /// </summary>
        /// <returns>The layer storage or <c>null</c> if the active theme provides no layer appearances.</returns>
        private Dictionary<Enum, object> CreateLayers()
        {
            var layerAppearances = ActiveTheme?.InternalLayerAppearances;

            if (layerAppearances is null)
            {
                return null;
            }

            // Entries from merged dictionaries come first and the theme's own entries after them;
            // ToDictionary throws on a duplicate enum key, so a key defined both in a merged
            // dictionary and directly, or in two merged dictionaries, fails the build. Keys that
            // are not enums are dropped.
            return layerAppearances.MergedDictionaries
                .SelectMany(rd => rd.Cast<DictionaryEntry>())
                .ToList()
                .Concat(layerAppearances.Cast<DictionaryEntry>())
                .Where(entry => entry.Key is Enum)
                .ToDictionary(entry => (Enum)entry.Key, entry => entry.Value);
        }

        /// <summary>
        /// Creates the storage for layers mapping layers to their spacing.
        /// </summary>
        /// <returns>The spacing storage or <c>null</c> if the active theme provides no layer spacings.</returns>
        private Dictionary<Enum, object> CreateSpacings()
        {
            var layerSpacings = ActiveTheme?.InternalLayerSpacings;

            if (layerSpacings is null)
            {
                return null;
            }

            return layerSpacings.MergedDictionaries
                .SelectMany(rd => rd.Cast<DictionaryEntry>())
                .ToList()
                .Concat(layerSpacings.Cast<DictionaryEntry>())
                .Where(entry => entry.Key is Enum)
                .ToDictionary(entry => (Enum)entry.Key, entry => entry.Value);
        }

        /// <summary>
        /// Is raised when the application has started.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">A <see cref="StartupEventArgs"/> that contains the event data.</param>
        private void OnApplicationStartup(object sender, StartupEventArgs args)
        {
            if (VisualTreeRoot is null)
            {
                VisualTreeRoot = _Application.MainWindow;
            }

            _Application.Startup -= OnApplicationStartup;
        }

        /// <summary>
        /// Is raised when a navigation of the application completes.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">A <see cref="NavigationEventArgs"/> that contains the event data.</param>
        private void OnApplicationLoadCompleted(object sender, NavigationEventArgs args)
        {
            if (VisualTreeRoot is null)
            {
                VisualTreeRoot = _Application.MainWindow;
            }

            _Application.LoadCompleted -= OnApplicationLoadCompleted;
        }

        /// <summary>
        /// Is raised when the application receives focus and becomes the active application.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="eventArgs">A <see cref="EventArgs"/> that contains the event data.</param>
        private void OnApplicationActivated(object sender, EventArgs eventArgs)
        {
            if (VisualTreeRoot is null)
            {
                VisualTreeRoot = _Application.MainWindow;
            }

            _Application.Activated -= OnApplicationActivated;
        }

        private void RemoteSessionServiceOnIsInRemoteSessionChanged(object sender, bool e)
        {
            if (ActiveTheme != null)
            {
                if (_IsInitialized)
                {
                    // A remote session change recreates the theme with a new instance of the same
                    // type, which rebuilds all dictionaries through the setter; this happens only
                    // after the first walk so startup is not disturbed.
                    ActiveTheme = (ITheme)Activator.CreateInstance(ActiveTheme.GetType());
                }
            }
        }

        #region Dictionary Walker

        /// <summary>
        /// Updates resource dictionaries.
        /// </summary>
        private void UpdateDictionaries()
        {
            // The shared dictionary is emptied and the static caches reset before new theme
            // content is loaded, so no brush or text cached for the old theme survives.
            _ThemeDictionary.MergedDictionaries.Clear();
            _ThemeDictionary.Clear();

            SharedResourceDictionary.Reset();
            UIColors.Reset();
            UIColorsHelpers.Reset();
            UIBrushDefinition.Reset();
            UIBaseText.Reset();

            if (_ActiveTheme != null)
            {
                UIIconAppearance.ResetDefaultIconAppearance();

                _Colors = _ActiveTheme.InternalColors;
                _Effects = _ActiveTheme.InternalEffects;
                _Icons = _ActiveTheme.InternalIcon;

                _Layers?.Clear();
                _Layers = null;

                _Spacings?.Clear();
                _Spacings = null;

                if (_ActiveTheme.Public != null)
                {
                    // Charts resources are inserted only when public resources exist, and at index
                    // 0 of the merged list.
                    _ThemeDictionary.Source = _ActiveTheme.Public;

                    if(_ActiveTheme.Charts != null)
                        _ThemeDictionary.MergedDictionaries.Insert(0, _ActiveTheme.Charts);
                }
            }
        }

        /// <summary>
        /// Walks all resource dictionaries of the application.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">A <see cref="RoutedEventArgs"/> that contains the event data.</param>
        private void WalkDictionaries(object sender, RoutedEventArgs args)
        {
            // The walk runs once per initialization; the flag is set before the work so a
            // reentrant Loaded event does not start a second walk.
            if (!_IsInitialized)
            {
                if (_Application.MainWindow != null)
                {
                    _RemoteSessionService.RegisterWindow(_Application.MainWindow);
                }

                _IsInitialized = true;

                // Each dictionary is enumerated before its typed values are built, then every
                // color brush or gradient is frozen where possible so it can be shared across
                // threads and is not tracked for changes.
                WalkDictionary(Colors);

                // A color is used when available, otherwise the gradient stops of the same entry.
                var brushes = Enum.GetValues(typeof(EUIColors)).Cast<EUIColors>().Select(color => (object)UIColorsHelpers.GetAsColor(color) ?? UIColorsHelpers.GetAsGradientStops(color)).ToList();

                brushes.ForEach(o =>
                {
                    if (o is Freezable freezable)
                    {
                        if (freezable.CanFreeze)
                        {
                            freezable.Freeze();
                        }
                    }
                });

                brushes.Clear();

                WalkDictionary(Effects);

                var effects = Enum.GetValues(typeof(EUIEffects)).Cast<EUIEffects>().Select(effect => UIEffects.GetAsEffect(effect)).ToList();

                effects.ForEach(o =>
                {
                    if (o is Freezable freezable)
                    {
                        if (freezable.CanFreeze)
                        {
                            freezable.Freeze();
                        }
                    }
                });

                effects.Clear();

                WalkDictionary(Icons);

                // Creating every internal icon once warms up their creation; the list is discarded
                // right after.
                var icons = Enum.GetValues(typeof(EUIIconsInternal)).Cast<EUIIconsInternal>().Select(icon => UIIcon.Create(icon)).ToList();

                icons.Clear();

                // Walks the own dictionary at last.
                WalkDictionary(this);
            }
        }

        /// <summary>
        /// Walks the specified resource dictionary.
        /// </summary>
        /// <param name="resources">The resource dictionary that should be walked.</param>
        private static void WalkDictionary(ResourceDictionary resources)
        {
            // Enumerating the entries forces each resource to be instantiated; the loop body stays
            // empty on purpose.
            foreach (DictionaryEntry entry in resources)
            {
            }

            foreach (ResourceDictionary child in resources.MergedDictionaries)
            {
                WalkDictionary(child);
            }
        }

        #endregion Dictionary Walker

        #endregion Private Methods

        #region Private Classes

        /// <summary>
        /// An implementation of the <see cref="IValueConverter"/> interface intended to provide resolving a specific <see cref="UILayer"/> coping with states as well as areas.
        /// </summary>
        private class UILayerConverter : IValueConverter
        {
            #region Public Methods

            /// <summary>
            /// Converts a value.
            /// </summary>
            /// <param name="value">The value produced by the binding source.</param>
            /// <param name="targetType">The type of the binding target property.</param>
            /// <param name="parameter">The converter parameter to use.</param>
            /// <param name="culture">The culture to use in the converter.</param>
            /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // A missing parameter or a value that is not a color scheme leaves the target
                // unchanged instead of resetting it.
                if (!(parameter is UILayer layer))
                {
                    return Binding.DoNothing;
                }

                if (!(value is EUIColorScheme colorScheme))
                {
                    return Binding.DoNothing;
                }

                if (layer.Layer != null)
                {
                    UILayerIconAppearance iconAppearance;
                    UILayerAppearance appearance;
                    var layerAppearance = ((IUILayersStorage)ApplicationResources.Instance).GetLayerAppearance(layer.Layer);

                    switch (layerAppearance)
                    {
                        case UILayerIconAppearance iconApp:
                            iconAppearance = iconApp;
                            // The chain is walked from the parent to its children; the first
                            // appearance whose area flags match the requested area wins, and no
                            // match leaves the target unchanged.
                            do
                            {
                                if (layer.Area.CheckFlags(iconAppearance.Area))
                                {
                                    return iconAppearance;
                                }

                                iconAppearance = iconAppearance.Child;
                            }
                            while (!(iconAppearance is null));

                            return Binding.DoNothing;

                        case UILayerAppearance app:
                            appearance = app;
                            do
                            {
                                if (layer.Area.CheckFlags(appearance.Area))
                                {
                                    Brush brush;

                                    try
                                    {
                                        brush = appearance[colorScheme, layer.State];
                                    }
                                    catch (Exception ex)
                                    {
                                        // The exception is rethrown with the layer's type and name
                                        // so a failing lookup in a binding identifies the layer.
                                        throw new Exception($"{layer.Layer.GetType()}.{layer.Layer} : {ex.Message}");
                                    }

                                    if (brush is null)
                                    {
                                        return Binding.DoNothing;
                                    }
                                    else
                                    {
                                        if (!layer.IsLayerStateAsColor)
                                        {
                                            return brush;
                                        }
                                        else
                                        {
                                            // In color mode only solid brushes give a color; any
                                            // other brush results in null.
                                            return (brush as SolidColorBrush)?.Color;
                                        }
                                    }
                                }

                                appearance = appearance.Child;
                            }
                            while (appearance != null);

                            return Binding.DoNothing;
                    }

                    return Binding.DoNothing;
                }

                // Without a theme layer, inline values are checked in fixed order: brushes, then
                // effects, then plain objects; the first kind with any value set decides, and any
                // scheme other than Light uses the dark value.
                if (layer.LightBrushInt != null || layer.DarkBrushInt != null)
                {
                    if (colorScheme == EUIColorScheme.Light)
                    {
                        return layer.LightBrushInt?.Brush;
                    }
                    else
                    {
                        return layer.DarkBrushInt?.Brush;
                    }
                }

                if (layer.LightEffectInt.HasValue || layer.DarkEffectInt.HasValue)
                {
                    var effect = colorScheme == EUIColorScheme.Light ? layer.LightEffectInt : layer.DarkEffectInt;

                    return effect.HasValue ? UIEffects.GetAsEffect(effect.Value) : null;
                }

                if (layer.LightObjectInt != null || layer.DarkObjectInt != null)
                {
                    if (colorScheme == EUIColorScheme.Light)
                    {
                        return layer.LightObjectInt;
                    }
                    else
                    {
                        return layer.DarkObjectInt;
                    }
                }

                return Binding.DoNothing;
            }

            /// <summary>
            /// Converts a value.
            /// </summary>
            /// <param name="value">The value that is produced by the binding target.</param>
            /// <param name="targetType">The type to convert to.</param>
            /// <param name="parameter">The converter parameter to use.</param>
            /// <param name="culture">The culture to use in the converter.</param>
            /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }

            #endregion Public Methods
        }

        /// <summary>
        /// An implementation of the <see cref="IMultiValueConverter"/> interface intended to provide resolving a specific <see cref="UILayer"/> coping with states as well as areas.
        /// </summary>
        private class UILayerAutoStateConverter : IMultiValueConverter
        {
            #region Public Methods

            /// <summary>
            /// Converts a value.
            /// </summary>
            /// <param name="values">The value produced by the binding source.</param>
            /// <param name="targetType">The type of the binding target property.</param>
            /// <param name="parameter">The converter parameter to use.</param>
            /// <param name="culture">The culture to use in the converter.</param>
            /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                if (!(parameter is IUILayerAutoState state))
                {
                    return Binding.DoNothing;
                }

                UILayerAutoStateStates rankedValues;
                object val = state.Layer != null ? ((IUILayersStorage)ApplicationResources.Instance).GetLayerAppearance(state.Layer) : state.UserLayerAppearance;

                switch (val)
                {
                    case UILayerIconAppearance app:
                        rankedValues = state.RankValues(values);
                        var iconAppearance = app;
                        EUILayoutAreaType iconState;

                        // The layout area and its modifiers are combined so a child appearance can
                        // match either.
                        iconState = rankedValues.LayoutArea;
                        iconState |= rankedValues.LayoutAreaModifiers;

                        List<UILayerIconAppearance> iconAppearances = new List<UILayerIconAppearance>() { iconAppearance };

                        // prepare a list with the appearance and all its children
                        while (true) 
                        {
                            var child = iconAppearances[iconAppearances.Count - 1].Child;
                            if (child == null)
                                break;

                            iconAppearances.Add(child);
                        }

                        iconAppearance = null;

                        // find the resulting appearance
                        foreach (var candidate in iconAppearances)
                        {
                            if (iconState.CheckFlags(candidate.Area))
                            {
                                iconAppearance = candidate;
                                break;
                            }
                        }

                        // Unlike the colored case there is no fallback, so no matching area
                        // returns null.
                        return iconAppearance;

                    case UILayerAppearance app:
                        rankedValues = state.RankValues(values);
                        var appearance = app;
                        EUILayoutAreaType layoutAreaState;
                        bool foundAppearance;

                        layoutAreaState = rankedValues.LayoutArea;
                        layoutAreaState |= rankedValues.LayoutAreaModifiers;

                        List<UILayerAppearance> appearances = new List<UILayerAppearance>() { appearance };

                        // prepare a list with the appearance and all its children
                        while (true)
                        {
                            var child = appearances[appearances.Count - 1].Child;
                            if (child == null)
                                break;

                            appearances.Add(child);
                        }

                        appearance = null;

                        // find the resulting appearance
                        foreach (var layerApp in appearances)
                        {
                            if (layoutAreaState.CheckFlags(layerApp.Area))
                            {
                                appearance = layerApp;
                                break;
                            }
                        }

                        // With no matching area, the appearance flagged FirstHierarchy is used,
                        // otherwise the head of the chain, so an appearance is always returned.
                        if (appearance == null)
                        {
                            appearance = appearances.FirstOrDefault(a => a.Area.CheckFlags(EUILayoutAreaType.FirstHierarchy));

                            if (appearance == null)
                            {
                                appearance = appearances[0];
                            }
                        }

                        // State priority: disabled first, then read-only, pressed, hovered and
                        // finally focused alone; focus is combined with the first three where a
                        // combined state exists.
                        if (!rankedValues.IsEnabled)
                        {
                            return appearance[rankedValues.ColorScheme, EUILayerState.Disabled];
                        }

                        foundAppearance = rankedValues.IsMouseOver;

                        if (rankedValues.IsReadOnly)
                        {
                            return appearance[rankedValues.ColorScheme, rankedValues.IsFocused ? EUILayerState.FocusedReadOnly : foundAppearance ? EUILayerState.HoveredReadOnly : EUILayerState.ReadOnly];
                        }
                        else if (rankedValues.IsPressed)
                        {
                            return appearance[rankedValues.ColorScheme, rankedValues.IsFocused ? EUILayerState.PressedFocused : EUILayerState.Pressed];
                        }
                        else if (foundAppearance)
                        {
                            return appearance[rankedValues.ColorScheme, rankedValues.IsFocused ? EUILayerState.HoveredFocused : EUILayerState.Hovered];
                        }
                        else if (rankedValues.IsFocused)
                        {
                            return appearance[rankedValues.ColorScheme, EUILayerState.Focused];
                        }

                        return appearance[rankedValues.ColorScheme, EUILayerState.Enabled];
                }

                return Binding.DoNothing;
            }

            /// <summary>
            /// Converts a value.
            /// </summary>
            /// <param name="value">The value that is produced by the binding target.</param>
            /// <param name="targetTypes">An array of types to convert to.</param>
            /// <param name="parameter">The converter parameter to use.</param>
            /// <param name="culture">The culture to use in the converter.</param>
            /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }

            #endregion Public Methods
        }

        /// <summary>
        /// An implementation of the <see cref="IValueConverter"/> interface intended to provide resolving a specific <see cref="UISpacing"/> coping with layer states as well as the current spacing scheme and area.
        /// </summary>
        private class UISpacingConverter : IValueConverter
        {
            #region Public Methods

            /// <summary>
            /// Converts a value.
            /// </summary>
            /// <param name="value">The value produced by the binding source.</param>
            /// <param name="targetType">The type of the binding target property.</param>
            /// <param name="parameter">The converter parameter to use.</param>
            /// <param name="culture">The culture to use in the converter.</param>
            /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (!(parameter is UISpacing spacing))
                {
                    return Binding.DoNothing;
                }

                if (!(value is EUISpacingScheme spacingScheme))
                {
                    return Binding.DoNothing;
                }

                if (spacing.Layer != null)
                {
                    System.Exception ex;
                    var layerSpacing = ((IUILayersStorage)ApplicationResources.Instance).GetLayerSpacing(spacing.Layer);

                    ex = null;
                    // Thickness is tried first unless settings are explicitly requested; a failed
                    // thickness lookup is kept and rethrown only if the settings lookup also gives
                    // nothing.
                    if (targetType != typeof(IUISettings))
                    {
                        Thickness? thickness = null;

                        try
                        {
                            thickness = (layerSpacing as UILayerSpacing)?.GetThickness(spacingScheme, spacing.Area);
                        }
                        catch (Exception ex2)
                        {
                            ex = new Exception($"{spacing.Layer.GetType()}.{spacing.Layer} : {ex2.Message}");
                        }

                        if (thickness != null)
                        {
                            // The multiplier scales each side separately, for example a thickness
                            // of 4,8,4,8 with multiplier 1,0.5,1,0.5 gives 4,4,4,4.
                            thickness = new Thickness(thickness.Value.Left * spacing.Multiplier.Left, thickness.Value.Top * spacing.Multiplier.Top, thickness.Value.Right * spacing.Multiplier.Right, thickness.Value.Bottom * spacing.Multiplier.Bottom);

                            // At most one side is returned as a double; the first set flag in the
                            // order left, top, right, bottom wins.
                            if (spacing.IsLayerStateAsLeft)
                            {
                                return thickness.Value.Left;
                            }
                            else if (spacing.IsLayerStateAsTop)
                            {
                                return thickness.Value.Top;
                            }
                            else if (spacing.IsLayerStateAsRight)
                            {
                                return thickness.Value.Right;
                            }
                            else if (spacing.IsLayerStateAsBottom)
                            {
                                return thickness.Value.Bottom;
                            }
                            else
                            {
                                return thickness;
                            }
                        }
                    }

                    try
                    {
                        var settings = (layerSpacing as UILayerSpacing)?.GetSettings(spacingScheme, spacing.Area);

                        if (targetType == typeof(IUISettings) || settings != null)
                        {
                            return settings;
                        }
                    }
                    catch (Exception ex2)
                    {
                        // A settings failure is swallowed unless settings were the requested
                        // target, so thickness bindings report the thickness error instead.
                        if (targetType == typeof(IUISettings))
                        {
                            throw new Exception($"{spacing.Layer.GetType()}.{spacing.Layer} : {ex2.Message}");
                        }
                    }

                    if (!(ex is null))
                    {
                        throw ex;
                    }

                    return Binding.DoNothing;
                }

                Thickness? t;
                double? d;
                object o;

                // Inline values are chosen by the first set kind in the order settings, thickness,
                // double, object; any scheme not handled explicitly falls back to the Large value.
                if (targetType == typeof(IUISettings) || spacing.CompactSettingsInt != null || spacing.LargeSettingsInt != null || spacing.NeoUISettingsInt != null)
                {
                    switch (spacingScheme)
                    {
                        case EUISpacingScheme.Compact:
                            return spacing.CompactSettingsInt;

                        case EUISpacingScheme.NeoUI:
                            return spacing.NeoUISettingsInt;

                        case EUISpacingScheme.Large:
                        default:
                            return spacing.LargeSettingsInt;
                    }
                }

                if (spacing.CompactThicknessInt != null || spacing.LargeThicknessInt != null || spacing.NeoUIThicknessInt != null)
                {
                    switch (spacingScheme)
                    {
                        case EUISpacingScheme.Compact:
                            t = spacing.CompactThicknessInt;
                            break;

                        case EUISpacingScheme.NeoUI:
                            t = spacing.NeoUIThicknessInt;
                            break;

                        case EUISpacingScheme.Large:
                        default:
                            t = spacing.LargeThicknessInt;
                            break;
                    }

                    if (t != null)
                    {
                        t = new Thickness(t.Value.Left * spacing.Multiplier.Left, t.Value.Top * spacing.Multiplier.Top, t.Value.Right * spacing.Multiplier.Right, t.Value.Bottom * spacing.Multiplier.Bottom);

                        if (spacing.IsLayerStateAsLeft)
                        {
                            return t.Value.Left;
                        }
                        else if (spacing.IsLayerStateAsTop)
                        {
                            return t.Value.Top;
                        }
                        else if (spacing.IsLayerStateAsRight)
                        {
                            return t.Value.Right;
                        }
                        else if (spacing.IsLayerStateAsBottom)
                        {
                            return t.Value.Bottom;
                        }
                        else
                        {
                            return t;
                        }
                    }
                    else
                    {
                        return Binding.DoNothing;
                    }
                }
                if (spacing.CompactDoubleInt != null || spacing.LargeDoubleInt != null || spacing.NeoUIDoubleInt != null)
                {
                    switch (spacingScheme)
                    {
                        case EUISpacingScheme.Compact:
                            d = spacing.CompactDoubleInt;
                            break;

                        case EUISpacingScheme.NeoUI:
                            d = spacing.NeoUIDoubleInt;
                            break;

                        case EUISpacingScheme.Large:
                        default:
                            d = spacing.LargeDoubleInt;
                            break;
                    }

                    if (d != null)
                    {
                        return d.GetValueOrDefault();
                    }
                    else
                    {
                        return Binding.DoNothing;
                    }
                }
                if (spacing.CompactObjectInt != null || spacing.LargeObjectInt != null || spacing.NeoUIObjectInt != null)
                {
                    switch (spacingScheme)
                    {
                        case EUISpacingScheme.Compact:
                            o = spacing.CompactObjectInt;
                            break;

                        case EUISpacingScheme.NeoUI:
                            o = spacing.NeoUIObjectInt;
                            break;

                        case EUISpacingScheme.Large:
                        default:
                            o = spacing.LargeObjectInt;
                            break;
                    }

                    return o ?? Binding.DoNothing;
                }

                return Binding.DoNothing;
            }

            /// <summary>
            /// Converts a value.
            /// </summary>
            /// <param name="value">The value that is produced by the binding target.</param>
            /// <param name="targetType">The type to convert to.</param>
            /// <param name="parameter">The converter parameter to use.</param>
            /// <param name="culture">The culture to use in the converter.</param>
            /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new System.NotImplementedException();
            }

            #endregion Public Methods
        }

        /// <summary>
        /// An implementation of the <see cref="IMultiValueConverter"/> interface intended to provide resolving a specific <see cref="UISpacing"/> coping with states as well as areas.
        /// </summary>
        private class UISpacingAutoAreaConverter : IMultiValueConverter
        {
            #region Public Methods

            /// <summary>
            /// Converts a value.
            /// </summary>
            /// <param name="values">The value produced by the binding source.</param>
            /// <param name="targetType">The type of the binding target property.</param>
            /// <param name="parameter">The converter parameter to use.</param>
            /// <param name="culture">The culture to use in the converter.</param>
            /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                if (!(parameter is UISpacingAutoArea spacingAutoArea))
                {
                    return Binding.DoNothing;
                }

                var uiSpacing = spacingAutoArea.Layer != null ? ((IUILayersStorage)ApplicationResources.Instance).GetLayerSpacing(spacingAutoArea.Layer) : spacingAutoArea.UserLayerSpacing;
                // Exactly three values are expected: the spacing scheme, the layout area and
                // optional area modifiers; anything else leaves the target unchanged.
                if ((uiSpacing is UILayerSpacing spacing) && (values?.Length == 3))
                {
                    if (values[0] is EUISpacingScheme spacingScheme)
                    {
                        if (values[1] is EUILayoutAreaType layoutArea)
                        {
                            object value = values[2];
                            EUILayoutAreaType layoutAreaModifiers;
                            // Modifiers are added only when the third value is a layout area; an
                            // unset or differently typed value keeps the base area.
                            if (value is EUILayoutAreaType)
                            {
                                layoutAreaModifiers = (EUILayoutAreaType)value;
                                layoutArea |= layoutAreaModifiers;
                            }

                            Exception exCatch = null;
                            if (targetType != typeof(IUISettings))
                            {
                                Thickness? thickness = null;

                                try
                                {
                                    thickness = spacing.GetThickness(spacingScheme, layoutArea);
                                }
                                catch (Exception ex2)
                                {
                                    exCatch = new Exception($"{spacingAutoArea.Layer?.GetType()}.{spacingAutoArea.Layer} : {ex2.Message}");
                                }

                                if (thickness != null)
                                {
                                    thickness = new Thickness(thickness.Value.Left * spacingAutoArea.Multiplier.Left, thickness.Value.Top * spacingAutoArea.Multiplier.Top, thickness.Value.Right * spacingAutoArea.Multiplier.Right, thickness.Value.Bottom * spacingAutoArea.Multiplier.Bottom);

                                    if (spacingAutoArea.IsLayerStateAsLeft)
                                    {
                                        return thickness.Value.Left;
                                    }
                                    else if (spacingAutoArea.IsLayerStateAsTop)
                                    {
                                        return thickness.Value.Top;
                                    }
                                    else if (spacingAutoArea.IsLayerStateAsRight)
                                    {
                                        return thickness.Value.Right;
                                    }
                                    else if (spacingAutoArea.IsLayerStateAsBottom)
                                    {
                                        return thickness.Value.Bottom;
                                    }
                                    else
                                    {
                                        return thickness;
                                    }
                                }
                            }

                            try
                            {
                                var settings = spacing?.GetSettings(spacingScheme, layoutArea);

                                if (targetType == typeof(IUISettings) || settings != null)
                                {
                                    return settings;
                                }
                            }
                            catch (Exception ex2)
                            {
                                if (targetType == typeof(IUISettings))
                                {
                                    throw new Exception($"{spacingAutoArea.Layer?.GetType()}.{spacingAutoArea.Layer} : {ex2.Message}");
                                }
                            }

                            if (!(exCatch is null))
                            {
                                throw exCatch;
                            }

                            return Binding.DoNothing;
                        }
                    }
                }

                return Binding.DoNothing;
            }

            /// <summary>
            /// Converts a value.
            /// </summary>
            /// <param name="value">The value that is produced by the binding target.</param>
            /// <param name="targetTypes">An array of types to convert to.</param>
            /// <param name="parameter">The converter parameter to use.</param>
            /// <param name="culture">The culture to use in the converter.</param>
            /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new System.NotImplementedException();
            }

            #endregion Public Methods
        }

        #endregion Private Classes
    }
}
