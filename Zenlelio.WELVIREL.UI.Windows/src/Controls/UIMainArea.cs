using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Represents an UIMainArea.
    /// </summary>
    [TemplatePart(Name = TOOL_BAR_NAME, Type = typeof(UIToolBar))]
    [TemplatePart(Name = DEFAULT_OVERLAY_ITEMS_CONTROL_NAME, Type = typeof(UIItemsControl))]
    [TemplatePart(Name = ALTERNATIVE_OVERLAY_ITEMS_CONTROL_NAME, Type = typeof(UIItemsControl))]
    public sealed class UIMainArea : UIArea, IDirectEventSource
    {
        #region Constants

        /// <!--#Shared-->
        /// <summary>
        /// <list type="bullet">
        /// <item><description>Element type: <see cref="T:Zenlelio.WELVIREL.UI.Windows.Controls.UIToolBar"/>.</description></item>
        /// <item><description>Default visibility: <see cref="F:System.Windows.Visibility.Visible"/>.</description></item>
        /// <item><description>Property that determines whether an element should be present: <see cref="P:Zenlelio.WELVIREL.UI.Windows.Controls.UIBaseItemsSourceControl`2.HasItems"/>.</description></item>
        /// <item><description>Property that sets the elements content: <see cref="P:Zenlelio.WELVIREL.UI.Windows.Controls.UIToolBar.Layout"/>.</description></item>
        /// <item><description>Property that determines whether the elements measurements should be shared with its children: <see cref="P:Zenlelio.WELVIREL.UI.Windows.ModelBase.UIBaseElement.IsSizeSharingEnabled"/>.</description></item>
        /// </list>
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal const string TOOL_BAR_NAME = "PART_ToolBar";

        /// <!--#Shared-->
        /// <summary>
        /// <list type="bullet">
        /// <item><description>Element type: <see cref="T:Zenlelio.WELVIREL.UI.Windows.Controls.UIItemsControl"/>.</description></item>
        /// <item><description>Default visibility: <see cref="F:System.Windows.Visibility.Visible"/>.</description></item>
        /// <item><description>Property that determines whether an element should be present: <see cref="P:Zenlelio.WELVIREL.UI.Windows.Controls.UIBaseItemsSourceControl`2.HasItems"/>.</description></item>
        /// </list>
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal const string DEFAULT_OVERLAY_ITEMS_CONTROL_NAME = "PART_DefaultOverlayItemsControl";

        /// <!--#Shared-->
        /// <summary>
        /// <list type="bullet">
        /// <item><description>Element type: <see cref="T:Zenlelio.WELVIREL.UI.Windows.Controls.UIItemsControl"/>.</description></item>
        /// <item><description>Default visibility: <see cref="F:System.Windows.Visibility.Visible"/>.</description></item>
        /// <item><description>Property that determines whether an element should be present: <see cref="P:Zenlelio.WELVIREL.UI.Windows.Controls.UIBaseItemsSourceControl`2.HasItems"/>.</description></item>
        /// </list>
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal const string ALTERNATIVE_OVERLAY_ITEMS_CONTROL_NAME = "PART_AlternativeOverlayItemsControl";

        #endregion

        #region Private Instance Fields

        private UIToolBar _ToolBar;
        private UIItemsControl _DefaultOverlayItemsControl;
        private UIItemsControl _AlternativeOverlayItemsControl;
        private readonly IUIWeakEnumerableEventListener _OverlayItemsSourceListener;
        private IList _ToolBarItems;
        private DpiScale? _Dpi;
        private IDirectEventSource _InputEventsRouter;

        #endregion

        #region Private Instance Properties

        /// <!--#Shared-->
        /// <summary>
        /// The shared storage for overlay informations.
        /// </summary>
        private Dictionary<IUIMainAreaOverlay, UIRectData> _OverlayInfoData;
        /// <!--#Shared-->
        /// <summary>
        /// The shared storage for overlay property identifier values.
        /// </summary>
        private Dictionary<UIMainAreaOverlayViewModel, Guid> _OverlayInfoIds;

        #endregion

        #region Public Dependency Properties

        #region IsActive

        /// <!--#Shared-->
        /// <summary>
        /// Identifies the <see cref="P:IsActive"/> dependency property.
        /// </summary>
        /// <remarks>
        /// <list type="bullet">
        /// <item><description>Backing Property: <see cref="P:IsActive"/>.</description></item>
        /// <item><description>Type: <see cref="T:System.Boolean"/>.</description></item>
        /// <item><description>Default Value: <c>False</c>.</description></item>
        /// <item><description>Options: <see cref="F:System.Windows.FrameworkPropertyMetadataOptions.BindsTwoWayByDefault"/>, <see cref="F:System.Windows.FrameworkPropertyMetadataOptions.AffectsRender"/>.</description></item>
        /// </list>
        /// </remarks>
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive",
                                                                                                 typeof(Boolean),
                                                                                                 typeof(UIMainArea),
                                                                                                 new FrameworkPropertyMetadata(defaultValue: false,
                                                                                                                               flags: FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsRender,
                                                                                                                               propertyChangedCallback: (DependencyObject o,
                                                                                                                                                         DependencyPropertyChangedEventArgs args) =>
                                                                                                                                                             ((UIMainArea)o).OnIsActiveChanged(),
                                                                                                                               coerceValueCallback: (DependencyObject o,
                                                                                                                                                      System.Object value) =>
                                                                                                                                                                  {
                                                                                                                                                                      UIMainArea area = (UIMainArea)o;

                                                                                                                                                                      // An area that has a parent and is loaded but sits
                                                                                                                                                                      // under no other UIMainArea is the outermost one,
                                                                                                                                                                      // and it is always coerced to inactive; before
                                                                                                                                                                      // loading or without a parent the requested value
                                                                                                                                                                      // passes through.
                                                                                                                                                                      if (area.Parent != null && area.IsLoaded && ExtendedVisualTreeHelper.FindAncestor<UIMainArea>(o) == null)
                                                                                                                                                                      {
                                                                                                                                                                          return false;
                                                                                                                                                                      }

                                                                                                                                                                      return value;
                                                                                                                                                                  }));

        #endregion IsActive

        #region Mode

        /// <!--#Shared-->
        /// <summary>
        /// Identifies the <see cref="P:Mode"/> dependency property.
        /// </summary>
        /// <remarks>
        /// <list type="bullet">
        /// <item><description>Backing Property: <see cref="P:Mode"/>.</description></item>
        /// <item><description>Type: <see cref="T:Zenlelio.WELVIREL.UI.Windows.Enumerations.EUIMainAreaMode"/>.</description></item>
        /// <item><description>Default Value: <see cref="F:Zenlelio.WELVIREL.UI.Windows.Enumerations.EUIMainAreaMode.Default"/>.</description></item>
        /// <item><description>Options: <see cref="F:System.Windows.FrameworkPropertyMetadataOptions.AffectsRender"/>.</description></item>
        /// </list>
        /// </remarks>
        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register("Mode",
                                                                                              typeof(EUIMainAreaMode),
                                                                                              typeof(UIMainArea),
                                                                                              new FrameworkPropertyMetadata(EUIMainAreaMode.Default,
                                                                                                                            FrameworkPropertyMetadataOptions.AffectsRender));

        #endregion Mode

        #region OverlayItemsSource

        /// <!--#Shared-->
        /// <summary>
        /// Identifies the <see cref="P:OverlayItemsSource"/> dependency property.
        /// </summary>
        /// <remarks>
        /// <list type="bullet">
        /// <item><description>Backing Property: <see cref="P:OverlayItemsSource"/>.</description></item>
        /// <item><description>Type: <see cref="T:System.Collections.Generic.IEnumerable`1"/>.</description></item>
        /// <item><description>Default Value: <c>Null</c>.</description></item>
        /// <item><description>Options: <see cref="F:System.Windows.FrameworkPropertyMetadataOptions.AffectsArrange"/>.</description></item>
        /// </list>
        /// </remarks>
        public static readonly DependencyProperty OverlayItemsSourceProperty = DependencyProperty.Register("OverlayItemsSource",
                                                                                                           typeof(IEnumerable<IUIMainAreaOverlay>),
                                                                                                           typeof(UIMainArea),
                                                                                                           new FrameworkPropertyMetadata(defaultValue: null,
                                                                                                                                         FrameworkPropertyMetadataOptions.AffectsArrange,
                                                                                                                                         propertyChangedCallback: (DependencyObject o,
                                                                                                                                                                   DependencyPropertyChangedEventArgs args) =>
                                                                                                                                                                       ((UIMainArea)o).OnOverlayItemsSourceChanged((IEnumerable<IUIMainAreaOverlay>)args.OldValue,
                                                                                                                                                                                                                  (IEnumerable<IUIMainAreaOverlay>)args.NewValue)));

        #endregion OverlayItemsSource

        #region ToolBarItemsSource

        /// <!--#Shared-->
        /// <summary>
        /// Identifies the <see cref="P:ToolBarItemsSource"/> dependency property.
        /// </summary>
        /// <remarks>
        /// <list type="bullet">
        /// <item><description>Backing Property: <see cref="P:ToolBarItemsSource"/>.</description></item>
        /// <item><description>Type: <see cref="T:System.Collections.Generic.IEnumerable`1"/>.</description></item>
        /// <item><description>Default Value: <c>Null</c>.</description></item>
        /// <item><description>Options: <see cref="F:System.Windows.FrameworkPropertyMetadataOptions.AffectsArrange"/>.</description></item>
        /// </list>
        /// </remarks>
        public static readonly DependencyProperty ToolBarItemsSourceProperty = DependencyProperty.Register("ToolBarItemsSource",
                                                                                                           typeof(IEnumerable<IUIToolBarItem>),
                                                                                                           typeof(UIMainArea),
                                                                                                           new FrameworkPropertyMetadata(defaultValue: null,
                                                                                                                                         FrameworkPropertyMetadataOptions.AffectsArrange));

        #endregion ToolBarItemsSource

        #region ToolBarItemTemplate

        /// <!--#Shared-->
        /// <summary>
        /// Identifies the <see cref="P:ToolBarItemTemplate"/> dependency property.
        /// </summary>
        /// <remarks>
        /// <list type="bullet">
        /// <item><description>Backing Property: <see cref="P:ToolBarItemTemplate"/>.</description></item>
        /// <item><description>Type: <see cref="T:System.Windows.DataTemplate"/>.</description></item>
        /// <item><description>Default Value: <c>Null</c>.</description></item>
        /// <item><description>Options: <see cref="F:System.Windows.FrameworkPropertyMetadataOptions.AffectsArrange"/>.</description></item>
        /// </list>
        /// </remarks>
        public static readonly DependencyProperty ToolBarItemTemplateProperty = DependencyProperty.Register("ToolBarItemTemplate",
                                                                                                            typeof(DataTemplate),
                                                                                                            typeof(UIMainArea),
                                                                                                            new FrameworkPropertyMetadata(defaultValue: null,
                                                                                                                                          FrameworkPropertyMetadataOptions.AffectsArrange));

        #endregion ToolBarItemTemplate

        #region ToolBarItemTemplateSelector

        /// <!--#Shared-->
        /// <summary>
        /// Identifies the <see cref="P:ToolBarItemTemplateSelector"/> dependency property.
        /// </summary>
        /// <remarks>
        /// <list type="bullet">
        /// <item><description>Backing Property: <see cref="P:ToolBarItemTemplateSelector"/>.</description></item>
        /// <item><description>Type: <see cref="T:System.Windows.Controls.DataTemplateSelector"/>.</description></item>
        /// <item><description>Default Value: <c>Null</c>.</description></item>
        /// <item><description>Options: <see cref="F:System.Windows.FrameworkPropertyMetadataOptions.AffectsArrange"/>.</description></item>
        /// </list>
        /// </remarks>
        public static readonly DependencyProperty ToolBarItemTemplateSelectorProperty = DependencyProperty.Register("ToolBarItemTemplateSelector",
                                                                                                                    typeof(DataTemplateSelector),
                                                                                                                    typeof(UIMainArea),
                                                                                                                    new FrameworkPropertyMetadata(defaultValue: null,
                                                                                                                                                  FrameworkPropertyMetadataOptions.AffectsArrange));

        #endregion ToolBarItemTemplateSelector

        #endregion

        #region Public Instance Properties

        #region IsActive

        /// <!--#Shared-->
        /// <summary>
        /// Gets or sets a value that determines whether area is active or not.
        /// </summary>
        /// <value>
        /// <list type="bullet">
        /// <item><description>Backing Field: <see cref="P:IsActiveProperty"/> dependency property.</description></item>
        /// <item><description>Type: <see cref="T:System.Boolean"/>.</description></item>
        /// </list>
        /// </value>
        [Category("UI")]
        [Description("Gets or sets a value that determines whether area is active or not.")]
        public Boolean IsActive
        {
            get => (Boolean)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }

        #endregion IsActive

        #region LayerActive

        #region Enum

        /// <!--#Shared-->
        /// <summary>
        /// Represents variations of <see cref="P:Storage.LayerActiveProperty"/> default values.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public enum LayerActive
        {
            /// <!--#Shared-->
            /// <summary>
            /// Default <see cref="P:Storage.LayerActiveProperty"/> value.
            /// </summary>
            BgStroke,   //0
        }

        #endregion Enum
        #endregion LayerActive

        #region LayerDefault

        #region Enum

        /// <!--#Shared-->
        /// <summary>
        /// Represents variations of <see cref="P:Storage.LayerDefaultProperty"/> default values.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public enum LayerDefault
        {
            /// <!--#Shared-->
            /// <summary>
            /// Default <see cref="P:Storage.LayerDefaultProperty"/> value.
            /// </summary>
            BgFill,                 //0

            /// <!--#Shared-->
            /// <summary>
            /// Variation of <see cref="F:Zenlelio.WELVIREL.UI.Windows.Controls.UIMainArea.LayerDefault.BgFill"/>.
            /// </summary>
            BgFill3dCad,            //1

            /// <!--#Shared-->
            /// <summary>
            /// Variation of <see cref="F:Zenlelio.WELVIREL.UI.Windows.Controls.UIMainArea.LayerDefault.BgFill"/>.
            /// </summary>
            BgStroke,               //2

            /// <!--#Shared-->
            /// <summary>
            /// Variation of <see cref="F:Zenlelio.WELVIREL.UI.Windows.Controls.UIMainArea.LayerDefault.BgFill"/>.
            /// </summary>
            AlternativeOverlayBgFill,       //3
        }

        #endregion Enum
        #endregion LayerDefault

        #region Mode

        /// <!--#Shared-->
        /// <summary>
        /// Gets or sets the visual appearance for special use cases.
        /// </summary>
        /// <value>
        /// <list type="bullet">
        /// <item><description>Backing Field: <see cref="P:ModeProperty"/> dependency property.</description></item>
        /// <item><description>Type: <see cref="T:Zenlelio.WELVIREL.UI.Windows.Enumerations.EUIMainAreaMode"/>.</description></item>
        /// </list>
        /// </value>
        [Category("UI")]
        [Description("Gets or sets the visual appearance for special use cases.")]
        public EUIMainAreaMode Mode
        {
            get => (EUIMainAreaMode)GetValue(ModeProperty);
            set => SetValue(ModeProperty, value);
        }

        #endregion Mode

        #region OverlayItemsSource

        /// <!--#Shared-->
        /// <summary>
        /// Gets or sets a collection used to generate overlays.
        /// </summary>
        /// <value>
        /// <list type="bullet">
        /// <item><description>Backing Field: <see cref="P:OverlayItemsSourceProperty"/> dependency property.</description></item>
        /// <item><description>Type: <see cref="T:System.Collections.Generic.IEnumerable`1"/>.</description></item>
        /// </list>
        /// </value>
        [Category("UI")]
        [Description("Gets or sets a collection used to generate overlays.")]
        public IEnumerable<IUIMainAreaOverlay> OverlayItemsSource
        {
            get => (IEnumerable<IUIMainAreaOverlay>)GetValue(OverlayItemsSourceProperty);
            set => SetValue(OverlayItemsSourceProperty, value);
        }

        #endregion OverlayItemsSource

        #region ToolBarItems

        /// <summary>
        /// Gets the collection of toolbar items.
        /// </summary>
        public IList ToolBarItems => _ToolBar?.Items ?? _ToolBarItems ?? (_ToolBarItems = new List<IUIToolBarItem>());

        #endregion ToolBarItems

        #region ToolBarItemsSource

        /// <!--#Shared-->
        /// <summary>
        /// Gets or sets a collection used to generate the content of the toolbar.
        /// </summary>
        /// <value>
        /// <list type="bullet">
        /// <item><description>Backing Field: <see cref="P:ToolBarItemsSourceProperty"/> dependency property.</description></item>
        /// <item><description>Type: <see cref="T:System.Collections.Generic.IEnumerable`1"/>.</description></item>
        /// </list>
        /// </value>
        [Category("UI")]
        [Description("Gets or sets a collection used to generate the content of the toolbar.")]
        public IEnumerable<IUIToolBarItem> ToolBarItemsSource
        {
            get => (IEnumerable<IUIToolBarItem>)GetValue(ToolBarItemsSourceProperty);
            set => SetValue(ToolBarItemsSourceProperty, value);
        }

        #endregion ToolBarItemsSource

        #region ToolBarItemTemplate

        /// <!--#Shared-->
        /// <summary>
        /// Gets or sets the System.Windows.DataTemplate used to display each item.
        /// </summary>
        /// <value>
        /// <list type="bullet">
        /// <item><description>Backing Field: <see cref="P:ToolBarItemTemplateProperty"/> dependency property.</description></item>
        /// <item><description>Type: <see cref="T:System.Windows.DataTemplate"/>.</description></item>
        /// </list>
        /// </value>
        [Category("UI")]
        [Description("Gets or sets the System.Windows.DataTemplate used to display each item.")]
        public DataTemplate ToolBarItemTemplate
        {
            get => (DataTemplate)GetValue(ToolBarItemTemplateProperty);
            set => SetValue(ToolBarItemTemplateProperty, value);
        }

        #endregion ToolBarItemTemplate

        #region ToolBarItemTemplateSelector

        /// <!--#Shared-->
        /// <summary>
        /// Gets or sets the custom logic for choosing a template used to display each item.
        /// </summary>
        /// <value>
        /// <list type="bullet">
        /// <item><description>Backing Field: <see cref="P:ToolBarItemTemplateSelectorProperty"/> dependency property.</description></item>
        /// <item><description>Type: <see cref="T:System.Windows.Controls.DataTemplateSelector"/>.</description></item>
        /// </list>
        /// </value>
        [Category("UI")]
        [Description("Gets or sets the custom logic for choosing a template used to display each item.")]
        public DataTemplateSelector ToolBarItemTemplateSelector
        {
            get => (DataTemplateSelector)GetValue(ToolBarItemTemplateSelectorProperty);
            set => SetValue(ToolBarItemTemplateSelectorProperty, value);
        }

        #endregion ToolBarItemTemplateSelector

        #region Spacing

        #region Enum

        /// <!--#Shared-->
        /// <summary>
        /// Represents variations of <see cref="P:Storage.SpacingProperty"/> default values.
        /// </summary>
        public enum Spacing
        {
            /// <!--#Shared-->
            /// <summary>
            /// Default <see cref="P:Storage.SpacingProperty"/> value.
            /// </summary>
            Padding,        //0

            /// <!--#Shared-->
            /// <summary>
            /// Variation of <see cref="F:Zenlelio.WELVIREL.UI.Windows.Controls.UIMainArea.Spacing.Padding"/>.
            /// </summary>
            HeaderMaxHeight,    //1
        }

        #endregion Enum
        #endregion Spacing

        #endregion

        #region Static Properties

        #region Default

        /// <!--#Shared-->
        /// <summary>
        /// Gets a converter that is used to generate <see cref="T:System.Windows.DataTemplate"/> objects based on specific requirements.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IMultiValueConverter DefaultOverlayItemConverter { get; }

        #endregion Default

        #region Alternative

        /// <!--#Shared-->
        /// <summary>
        /// Gets a converter that is used to generate <see cref="T:System.Windows.DataTemplate"/> objects based on specific requirements.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IMultiValueConverter AlternativeOverlayItemConverter { get; }

        #endregion Alternative

        #region Custom

        /// <!--#Shared-->
        /// <summary>
        /// Gets a converter that is used to determine specific measurements.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IMultiValueConverter DefaultOverlayInfoConverter { get; }

        #endregion Custom

        #endregion

        #region Construction and Destruction

        /// <!--#Implementation-->
        static UIMainArea()
        {
            DefaultOverlayItemConverter = new DefaultOverlayItemConverterInt();
            AlternativeOverlayItemConverter = new AlternativeOverlayItemConverterInt();
            DefaultOverlayInfoConverter = new OverlayInfoConverterInt();

            DefaultStyleKeyProperty.OverrideMetadata(typeof(UIMainArea), new FrameworkPropertyMetadata(typeof(UIMainArea)));
        }

        /// <!--#Implementation-->
        public UIMainArea()
        {
            // The caches are created here and again in Initialize, because Release sets them to
            // null and a later re-template must find them present.
            InitializeOverlayInfos();

            _OverlayItemsSourceListener = new UIWeakEventListenerService().CreateWeakEnumerableEventListener();
        }

        #region InitializeOverlayInfos

        /// <!--#Implementation-->
        /// <summary>
        /// Creates all required shared storages.
        /// </summary>
        private void InitializeOverlayInfos()
        {
            if (_OverlayInfoData == null)
            {
                _OverlayInfoData = new Dictionary<IUIMainAreaOverlay, UIRectData>();
            }

            if (_OverlayInfoIds == null)
            {
                _OverlayInfoIds = new Dictionary<UIMainAreaOverlayViewModel, Guid>();
            }
        }

        #endregion InitializeOverlayInfos

        #endregion

        #region Internal and Private Instance Methods

        #region Initialize

        /// <!--#Implementation-->
        /// <summary>
        /// Resolves the template parts and sets up their bindings.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            InitializeOverlayInfos();

            // The layout area is computed before the parts are read because it decides below
            // whether clicks activate this area.
            EUILayoutAreaType layoutArea = GetItemsLayoutArea();

            _ToolBar = this.GetTemplateChild<UIToolBar>(TOOL_BAR_NAME);

            BindingOperations.SetBinding(_ToolBar, UISettings.LayoutAreaProperty,
                       new Binding
                       {
                           Source = this,
                           Path = new PropertyPath(UISettings.LayoutAreaProperty),
                           Mode = BindingMode.OneWay,
                           Converter = LayoutAreaConverter,
                       });

            BindingOperations.SetBinding(_ToolBar, UIToolBar.ItemsSourceProperty,
                       new Binding
                       {
                           Source = this,
                           Path = new PropertyPath(ToolBarItemsSourceProperty),
                           Mode = BindingMode.OneWay,
                       });

            BindingOperations.SetBinding(_ToolBar, UIToolBar.ItemTemplateProperty,
                       new Binding
                       {
                           Source = this,
                           Path = new PropertyPath(ToolBarItemTemplateProperty),
                           Mode = BindingMode.OneWay,
                       });

            BindingOperations.SetBinding(_ToolBar, UIToolBar.ItemTemplateSelectorProperty,
                       new Binding
                       {
                           Source = this,
                           Path = new PropertyPath(ToolBarItemTemplateSelectorProperty),
                           Mode = BindingMode.OneWay,
                       });

            // The toolbar collapses whenever it has no items; the same rule is applied to both
            // overlay item controls below.
            BindingOperations.SetBinding(_ToolBar, UIToolBar.VisibilityProperty,
                       new Binding
                       {
                           Source = _ToolBar,
                           Path = new PropertyPath(UIToolBar.HasItemsProperty),
                           Mode = BindingMode.OneWay,
                           Converter = BoolToVisibilityCollapsed.Instance,
                       });

            // Items added through ToolBarItems before the template was applied sit in the fallback
            // list; they are moved into the real toolbar, and the fallback is cleared so the
            // property now returns the toolbar's own collection.
            if (_ToolBarItems != null)
            {
                List<object> tempItems = _ToolBarItems.Cast<Object>().ToList();

                _ToolBarItems.Clear();

                _ToolBarItems = null;

                tempItems.ForEach(delegate(Object item)
                {
                    _ToolBar.Items.Add(item);
                });
            }

            _DefaultOverlayItemsControl = this.GetTemplateChild<UIItemsControl>(DEFAULT_OVERLAY_ITEMS_CONTROL_NAME);

            BindingOperations.SetBinding(_DefaultOverlayItemsControl, UIItemsControl.ItemsSourceProperty,
                       new Binding
                       {
                           Source = this,
                           Path = new PropertyPath(OverlayItemsSourceProperty),
                           Mode = BindingMode.OneWay,
                       });

            BindingOperations.SetBinding(_DefaultOverlayItemsControl, UIItemsControl.VisibilityProperty,
                       new Binding
                       {
                           Source = _DefaultOverlayItemsControl,
                           Path = new PropertyPath(UIItemsControl.HasItemsProperty),
                           Mode = BindingMode.OneWay,
                           Converter = BoolToVisibilityCollapsed.Instance,
                       });

            // A missing resource leaves the template null and no overlays are templated by it.
            _DefaultOverlayItemsControl.ItemTemplate = TryFindResource("UIMainAreaDefaultOverlayItemTemplate") as DataTemplate;

            _AlternativeOverlayItemsControl = this.GetTemplateChild<UIItemsControl>(ALTERNATIVE_OVERLAY_ITEMS_CONTROL_NAME);

            BindingOperations.SetBinding(_AlternativeOverlayItemsControl, UIItemsControl.ItemsSourceProperty,
                       new Binding
                       {
                           Source = this,
                           Path = new PropertyPath(OverlayItemsSourceProperty),
                           Mode = BindingMode.OneWay,
                       });

            BindingOperations.SetBinding(_AlternativeOverlayItemsControl, UIItemsControl.VisibilityProperty,
                       new Binding
                       {
                           Source = _AlternativeOverlayItemsControl,
                           Path = new PropertyPath(UIItemsControl.HasItemsProperty),
                           Mode = BindingMode.OneWay,
                           Converter = BoolToVisibilityCollapsed.Instance,
                       });

            _AlternativeOverlayItemsControl.ItemTemplate = TryFindResource("UIMainAreaAlternativeOverlayItemTemplate") as DataTemplate;

            if (LayoutAreaHelpers.CheckFlags(layoutArea, EUILayoutAreaType.SubMainArea))
            {
                // Only sub main areas become active by clicking; the handler is removed in
                // Release, and removing it when never added has no effect.
                PreviewMouseUp += OnPreviewMouseUp;
            }
        }

        #endregion Initialize

        #region Release

        /// <!--#Implementation-->
        /// <summary>
        /// Clears content of current object and all associated objects.
        /// </summary>
        protected override void Release()
        {
            PreviewMouseUp -= OnPreviewMouseUp;

            if (_ToolBar != null)
            {
                BindingOperations.ClearBinding(_ToolBar, UISettings.LayoutAreaProperty);
                BindingOperations.ClearBinding(_ToolBar, UIToolBar.ItemsSourceProperty);
                BindingOperations.ClearBinding(_ToolBar, UIToolBar.ItemTemplateProperty);
                BindingOperations.ClearBinding(_ToolBar, UIToolBar.ItemTemplateSelectorProperty);
                BindingOperations.ClearBinding(_ToolBar, UIToolBar.VisibilityProperty);

                // On release the toolbar's items are copied back into a fallback list so items
                // remain reachable through ToolBarItems until the next template is applied.
                if (_ToolBarItems == null && _ToolBar.Items.Count > 0)
                {
                    List<object> tempItems = _ToolBar.Items.Cast<Object>().ToList();

                    _ToolBar.Items.Clear();

                    _ToolBarItems = new List<object>();

                    tempItems.ForEach(delegate(Object item)
                    {
                        _ToolBarItems.Add(item);
                    });
                }

                _ToolBar = null;
            }

            if (_DefaultOverlayItemsControl != null)
            {
                BindingOperations.ClearBinding(_DefaultOverlayItemsControl, ItemsControl.ItemsSourceProperty);
                BindingOperations.ClearBinding(_DefaultOverlayItemsControl, ItemsControl.VisibilityProperty);

                _DefaultOverlayItemsControl.ItemTemplate = null;
                _DefaultOverlayItemsControl = null;
            }

            if (_AlternativeOverlayItemsControl != null)
            {
                BindingOperations.ClearBinding(_AlternativeOverlayItemsControl, ItemsControl.ItemsSourceProperty);
                BindingOperations.ClearBinding(_AlternativeOverlayItemsControl, ItemsControl.VisibilityProperty);

                _AlternativeOverlayItemsControl.ItemTemplate = null;
                _AlternativeOverlayItemsControl = null;
            }

            if (_OverlayInfoData != null)
            {
                _OverlayInfoData.Clear();

                _OverlayInfoData = null;
            }

            if (_OverlayInfoIds != null)
            {
                _OverlayInfoIds.Clear();

                _OverlayInfoIds = null;
            }

            base.Release();
        }

        #endregion Release

        #region GetItemsLayoutArea

        /// <!--#Implementation-->
        /// <summary>
        /// Returns the <see cref="T:Zenlelio.WELVIREL.UI.Windows.Enumerations.EUILayoutAreaType"/> which corresponds to the current object.
        /// </summary>
        /// <returns>The area that corresponds to object.</returns>
        protected override EUILayoutAreaType GetItemsLayoutArea(EUILayoutAreaType? initial = null)
        {
            EUILayoutAreaType layoutArea = initial ?? UISettings.GetLayoutArea(this);

            // Without a header the area is a main area unless it already carries the sub main
            // flag; an area flagged main is turned into a sub main area. With a header, the main
            // flag is swapped for the default main flag.
            if (String.IsNullOrWhiteSpace(Header))
            {
                if (!LayoutAreaHelpers.CheckFlags(layoutArea, EUILayoutAreaType.MainArea))
                {
                    if (!LayoutAreaHelpers.CheckFlags(layoutArea, EUILayoutAreaType.SubMainArea))
                    {
                        return LayoutAreaHelpers.SetFlags(layoutArea, EUILayoutAreaType.MainArea);
                    }

                    return layoutArea;
                }

                return LayoutAreaHelpers.SetFlags(LayoutAreaHelpers.ResetFlags(layoutArea, EUILayoutAreaType.MainArea), EUILayoutAreaType.SubMainArea);
            }

            return LayoutAreaHelpers.SetFlags(LayoutAreaHelpers.ResetFlags(layoutArea, EUILayoutAreaType.MainArea), EUILayoutAreaType.DefaultMainArea);
        }

        #endregion GetItemsLayoutArea

        #region UpdateActiveChild

        /// <!--#Implementation-->
        /// <summary>
        /// Recursively deactivates all children areas, except the given area.
        /// </summary>
        private void UpdateActiveChild(UIMainArea newActiveArea)
        {
            if (newActiveArea != null)
            {
                // The search covers all nested levels, including this area's own descendants and
                // the new active area's children, and the list is taken first so setting IsActive
                // during the walk does not alter the enumeration.
                ExtendedVisualTreeHelper.FindVisualChildren<UIMainArea>(this).Where(sma => sma != newActiveArea).ToList().ForEach(delegate(UIMainArea sma)
                {
                    sma.IsActive = false;
                });
            }
        }

        #endregion UpdateActiveChild

        #region OnIsActiveChanged

        /// <!--#Implementation-->
        /// <summary>
        /// Marks current area as active area, if <see cref="P:Zenlelio.WELVIREL.UI.Windows.Controls.UIMainArea.IsActive"/> was set to <c>True</c>.
        /// </summary>
        private void OnIsActiveChanged()
        {
            if (IsActive)
            {
                // Only activation propagates: the nearest enclosing area clears IsActive on every
                // other descendant area, so at most one area below that ancestor stays active.
                // Deactivation triggers nothing.
                ExtendedVisualTreeHelper.FindAncestor<UIMainArea>(this)?.UpdateActiveChild(this);
            }
        }

        #endregion OnIsActiveChanged

        /// <!--#Implementation-->
        private void OnPreviewMouseUp(Object sender, MouseButtonEventArgs args)
        {
            Point position = Mouse.PrimaryDevice.GetPosition(this);

            // The hit test confirms the release point lies over this area's visual content, not
            // just inside its bounds.
            if (VisualTreeHelper.HitTest(this, position) != null)
            {
                IsActive = true;
            }
        }

        #region OnOverlayItemsSourceChanged

        /// <!--#Implementation-->
        private void OnOverlayItemsSourceChanged(IEnumerable<IUIMainAreaOverlay> oldValue, IEnumerable<IUIMainAreaOverlay> newValue)
        {
            // The listener is unregistered only when the old source raised change events, matching
            // the registration done below for the new one.
            if (oldValue is INotifyCollectionChanged)
            {
                _OverlayItemsSourceListener.CollectionChanged -= OnOverlayItemsSourceCollectionChanged;
                _OverlayItemsSourceListener.Unregister();
            }
            else if (oldValue is IBindingList)
            {
                _OverlayItemsSourceListener.BindingListChanged -= OnOverlayItemsSourceListChanged;
                _OverlayItemsSourceListener.Unregister();
            }

            if (newValue is INotifyCollectionChanged)
            {
                _OverlayItemsSourceListener.Register(newValue);
                _OverlayItemsSourceListener.CollectionChanged += OnOverlayItemsSourceCollectionChanged;
            }
            else if (newValue is IBindingList)
            {
                _OverlayItemsSourceListener.Register(newValue);
                _OverlayItemsSourceListener.BindingListChanged += OnOverlayItemsSourceListChanged;
            }

            // A forced reset runs only when either the old or the new source had items, so
            // swapping one empty source for another does no work.
            if ((oldValue != null && oldValue.Cast<Object>().Any()) || (newValue != null && newValue.Cast<Object>().Any()))
            {
                OnOverlayItemsSourceCollectionChanged(OverlayItemsSource, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }

            // Placement data is keyed by overlay instances of the old source, so it is dropped
            // once the source changes.
            _OverlayInfoData.Clear();
            _OverlayInfoIds.Clear();
        }

        #endregion OnOverlayItemsSourceChanged

        #region OnOverlayItemsSourceListChanged

        /// <!--#Implementation-->
        private void OnOverlayItemsSourceListChanged(Object sender, ListChangedEventArgs args)
        {
            switch (args.ListChangedType)
            {
                // Only structural list changes are relayed as a reset; item property changes are
                // ignored.
                case ListChangedType.Reset:
                case ListChangedType.ItemAdded:
                case ListChangedType.ItemDeleted:
                case ListChangedType.ItemMoved:
                {
                    OnOverlayItemsSourceCollectionChanged(sender, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
                break;

                default:
                    break;
            }
        }

        #endregion OnOverlayItemsSourceListChanged

        #region OnOverlayItemsSourceCollectionChanged

        /// <!--#Implementation-->
        /// <summary>
        /// Invokes <see cref="P:Zenlelio.WELVIREL.UI.Windows.Controls.UIMainArea.OnOverlayItemsSourceCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs)"/> based on the current <see cref="System.Windows.Threading.Dispatcher"/>'s implementation.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="args">The data for the calling <see cref="P:System.Windows.Controls.ItemsControl.ItemsSource"/>'s event.</param>
        private void OnOverlayItemsSourceCollectionChanged(Object sender, NotifyCollectionChangedEventArgs args)
        {
            // Collection changes may be raised from another thread, so handling is moved to the
            // control's dispatcher synchronously.
            if (Dispatcher.CheckAccess())
            {
                OnOverlayItemsSourceCollectionChanged(args);
            }
            else
            {
                Dispatcher.Invoke(delegate() { OnOverlayItemsSourceCollectionChanged(args); });
            }
        }

        /// <!--#Implementation-->
        /// <summary>
        /// Called on the dispatcher thread when the overlay items source has changed.
        /// </summary>
        /// <param name="args">The data for the calling <see cref="P:System.Windows.Controls.ItemsControl.ItemsSource"/>'s event.</param>
        private void OnOverlayItemsSourceCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
        }

        #endregion OnOverlayItemsSourceCollectionChanged

        #region GetOverlayInfo

        /// <!--#Shared-->
        /// <summary>
        /// Returns a <see cref="T:IUIMainAreaOverlayInfo"/> object associated with the given <see cref="T:IUIMainAreaOverlay"/> instance.
        /// </summary>
        /// <param name="overlay">Item for which to fetch a coresponding info item.</param>
        /// <returns>The associated info object, or <c>Null</c> if there is none.</returns>
        private static IUIMainAreaOverlayInfo GetOverlayInfo(IUIMainAreaOverlay overlay)
        {
            // Start with the overlay itself when it implements the info interface; the known
            // overlay kinds below override it with their own info, and any other kind keeps this
            // value, which may be null.
            IUIMainAreaOverlayInfo result = overlay as IUIMainAreaOverlayInfo;

            switch (overlay)
            {
                case IUINavigationCubeMainAreaOverlay navigationCubeItem:
                {
                    result = UINavigationCubeMainAreaOverlayViewModel.GetOverlayInfo(navigationCubeItem);
                }
                break;

                case IUIRulerMainAreaOverlay _:
                {
                    result = UIRulerMainAreaOverlayViewModel.OverlayInfo;
                }
                break;

                case IUIColorScaleMainAreaOverlay colorScaleItem:
                {
                    result = UIColorScaleMainAreaOverlayViewModel.GetOverlayInfo(colorScaleItem);
                }
                break;

                default:
                {

                }
                break;
            }

            return result;
        }

        #endregion GetOverlayInfo

        #region Add

        /// <!--#Implementation-->
        /// <summary>
        /// Adds an association between an overlay and its <see cref="T:UIRectData"/> element.
        /// </summary>
        /// <param name="key">Item used as key.</param>
        /// <param name="value">Item used as value.</param>
        private void AddOverlayItem(IUIMainAreaOverlay key, UIRectData value)
        {
            // Add throws for an overlay already present; callers check the key first and use
            // UpdateOverlayItemValue otherwise.
            _OverlayInfoData.Add(key, value);

            if (key is UIMainAreaOverlayViewModel overlay)
            {
                // The Id is stored as it was when the rectangle was cached, so a later comparison
                // can detect that the overlay's identity changed.
                _OverlayInfoIds.Add(overlay, overlay.Id);
            }
        }

        #endregion Add

        #region Update

        /// <!--#Implementation-->
        /// <summary>
        /// Updates an association between an overlay and its <see cref="T:UIRectData"/> element.
        /// </summary>
        /// <param name="key">Item used as key.</param>
        /// <param name="value">Item used as value.</param>
        private void UpdateOverlayItemValue(IUIMainAreaOverlay key, UIRectData value)
        {
            _OverlayInfoData[key] = value;

            if (key is UIMainAreaOverlayViewModel overlay)
            {
                _OverlayInfoIds[overlay] = overlay.Id;
            }
        }

        #endregion Update

        #region ReloadItemTemplate

        /// <!--#Implementation-->
        /// <summary>
        /// Forces to update specific consumer <see cref="T:System.Windows.DataTemplate"/> when an overlay's instance has changed.
        /// </summary>
        private void ReloadItemTemplate()
        {
            // Before loading the template parts and caches may not exist yet, so nothing is reset.
            if (IsLoaded)
            {
                _OverlayInfoData.Clear();
                _OverlayInfoIds.Clear();

                // Setting null first forces the items control to regenerate its items even though
                // the same template resource is reapplied.
                _DefaultOverlayItemsControl.ItemTemplate = null;
                _DefaultOverlayItemsControl.ItemTemplate = TryFindResource("UIMainAreaDefaultOverlayItemTemplate") as DataTemplate;
            }
        }

        #endregion ReloadItemTemplate

        #endregion Internal and Private Instance Methods

        #region Interface Implementations

        #region IDirectEventSource

        /// <!--#Implementation-->
        /// <summary>
        /// Registers an element for a direct routed event.
        /// </summary>
        /// <param name="eventName">The name of the routed event.</param>
        /// <param name="element">The element to register.</param>
        /// <returns><c>true</c> if element is registered, otherwise <c>false</c>.</returns>
        bool IDirectEventSource.Register(String eventName, FrameworkElement element)
        {
            // The router is created on first use, so an unregister before any register still
            // builds one.
            return (_InputEventsRouter ?? (_InputEventsRouter = new RegisteredElementInputEventRouter(this))).Register(eventName, element);
        }

        /// <!--#Implementation-->
        /// <summary>
        /// Unregisters an element for a direct routed event.
        /// </summary>
        /// <param name="eventName">The name of the routed event.</param>
        /// <param name="element">The element to register.</param>
        /// <returns><c>true</c> if element is unregistered, otherwise <c>false</c>.</returns>
        bool IDirectEventSource.Unregister(String eventName, FrameworkElement element)
        {
            return (_InputEventsRouter ?? (_InputEventsRouter = new RegisteredElementInputEventRouter(this))).Unregister(eventName, element);
        }

        #endregion IDirectEventSource

        #endregion Interface Implementations

        #region Internal Classes

        #region DefaultOverlayItemConverterInt

        /// <!--#Implementation-->
        /// <summary>
        /// Represents a <see cref="T:System.Windows.Data.IMultiValueConverter"/> implementation.
        /// </summary>
        private class DefaultOverlayItemConverterInt : IMultiValueConverter
        {
            #region Public Instance Methods

            /// <!--#Implementation-->
            /// <summary>
            /// Converts source values to a value for the binding target. The data binding engine calls this method when it propagates the values from source bindings to the binding target.
            /// </summary>
            /// <param name="values">The array of values that the source bindings in the <see cref="T:System.Windows.Data.MultiBinding"/> produce. The array may have null values if the source bindings have no current value, have a <c>Null</c> value, or have a value that cannot be converted.</param>
            /// <param name="targetType">The type of the binding target property.</param>
            /// <param name="parameter">The converter parameter to use.</param>
            /// <param name="culture">The culture to use in the converter.</param>
            /// <returns>The computed value.</returns>
            public Object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
            {
                // Required conversion arguments:
                if (!(values[0] is IUIMainAreaOverlay overlay) ||
                    !(values[1] is Double width) ||
                    !(values[2] is Double height) ||
                    !(values[3] is UIMainArea area))
                {
                    return null;
                }

                // Required conversion values:
                DpiScale dpi = (area._Dpi ?? (area._Dpi = VisualTreeHelper.GetDpi(area))).Value;
                IEnumerable<UIRectData> overlayInfoItems = new List<UIRectData>();
                Dictionary<IUIMainAreaOverlay, UIRectData> overlayDataCache = area._OverlayInfoData;

                // Results:
                Object result = GetOverlayInfo(overlay)?.GetDefaultTemplateOrKey(width, height, dpi.DpiScaleX, dpi.DpiScaleY, overlayDataCache.Values, out overlayInfoItems);

                // Every rectangle the overlay info reports is written under the same overlay key,
                // so when several are returned only the last one remains in the cache.
                foreach (UIRectData overlayInfoItem in overlayInfoItems)
                {
                    if (!overlayDataCache.ContainsKey(overlay))
                    {
                        area.AddOverlayItem(overlay, overlayInfoItem);
                    }
                    else
                    {
                        area.UpdateOverlayItemValue(overlay, overlayInfoItem);
                    }
                }

                // Resolved value:
                if (result == null)
                {
                    return null;
                }

                switch (result)
                {
                    // As template:
                    case DataTemplate template:
                    {
                        return template;
                    }

                    // As template key:
                    default:
                    {
                        // Anything other than a DataTemplate is treated as a resource key; an
                        // unresolved key or a resource of another type yields null.
                        return area.TryFindResource(result) as DataTemplate;
                    }
                }
            }

            /// <!--#Implementation-->
            /// <summary>
            /// Throws a <see cref="T:System.NotImplementedException"/>.
            /// </summary>
            /// <param name="value">The object to convert.</param>
            /// <param name="targetTypes">The array of types to convert to.</param>
            /// <param name="parameter">The converter parameter to use.</param>
            /// <param name="culture">The culture to use in the converter.</param>
            /// <returns>An array of values that have been converted from the target value back to the source values.</returns>
            public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }

            #endregion Public Instance Methods
        }

        #endregion DefaultOverlayItemConverterInt

        #region AlternativeOverlayItemConverterInt

        /// <!--#Implementation-->
        /// <summary>
        /// Represents a <see cref="T:System.Windows.Data.IMultiValueConverter"/> implementation.
        /// </summary>
        private class AlternativeOverlayItemConverterInt : IMultiValueConverter
        {
            #region Public Instance Methods

            /// <!--#Implementation-->
            /// <summary>
            /// Converts source values to a value for the binding target. The data binding engine calls this method when it propagates the values from source bindings to the binding target.
            /// </summary>
            /// <param name="values">The array of values that the source bindings in the <see cref="T:System.Windows.Data.MultiBinding"/> produce. The array may have null values if the source bindings have no current value, have a <c>Null</c> value, or have a value that cannot be converted.</param>
            /// <param name="targetType">The type of the binding target property.</param>
            /// <param name="parameter">The converter parameter to use.</param>
            /// <param name="culture">The culture to use in the converter.</param>
            /// <returns>The computed value.</returns>
            public Object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
            {
                // Required conversion arguments:
                if (!(values[0] is IUIMainAreaOverlay overlay) ||
                    !(values[1] is Double width) ||
                    !(values[2] is Double height) ||
                    !(values[3] is UIMainArea area))
                {
                    return null;
                }

                // Required conversion values:
                DpiScale dpi = (area._Dpi ?? (area._Dpi = VisualTreeHelper.GetDpi(area))).Value;

                // Results:
                Object result = GetOverlayInfo(overlay)?.GetAlternativeTemplateOrKey(width, height, dpi.DpiScaleX, dpi.DpiScaleY, Enumerable.Empty<UIRectData>(), out IEnumerable<UIRectData> overlayInfoItems);

                // Resolved value:
                if (result == null)
                {
                    return null;
                }

                switch (result)
                {
                    // As template:
                    case DataTemplate template:
                    {
                        return template;
                    }

                    // As template key:
                    default:
                    {
                        return area.TryFindResource(result) as DataTemplate;
                    }
                }
            }

            /// <!--#Implementation-->
            /// <summary>
            /// Throws a <see cref="T:System.NotImplementedException"/>.
            /// </summary>
            /// <param name="value">The object to convert.</param>
            /// <param name="targetTypes">The array of types to convert to.</param>
            /// <param name="parameter">The converter parameter to use.</param>
            /// <param name="culture">The culture to use in the converter.</param>
            /// <returns>An array of values that have been converted from the target value back to the source values.</returns>
            public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }

            #endregion Public Instance Methods
        }

        #endregion AlternativeOverlayItemConverterInt

        #region OverlayInfoConverterInt

        /// <!--#Implementation-->
        /// <summary>
        /// Represents a <see cref="T:System.Windows.Data.IMultiValueConverter"/> implementation.
        /// </summary>
        private class OverlayInfoConverterInt : IMultiValueConverter
        {
            #region Public Instance Methods

            /// <!--#Implementation-->
            /// <summary>
            /// Converts source values to a value for the binding target. The data binding engine calls this method when it propagates the values from source bindings to the binding target.
            /// </summary>
            /// <param name="values">The array of values that the source bindings in the <see cref="T:System.Windows.Data.MultiBinding"/> produce. The array may have null values if the source bindings have no current value, have a <c>Null</c> value, or have a value that cannot be converted.</param>
            /// <param name="targetType">The type of the binding target property.</param>
            /// <param name="parameter">The converter parameter to use.</param>
            /// <param name="culture">The culture to use in the converter.</param>
            /// <returns>The computed value.</returns>
            public Object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
            {
                // Defaults:
                Object result = Binding.DoNothing;

                // Required conversion arguments:
                if (values == null || values == DependencyProperty.UnsetValue || values.Length < 3)
                {
                    return result;
                }

                // Required conversion values:
                Object temp = values[0];

                if (!(temp is UIMainAreaOverlayViewModel overlay))
                {
                    return result;
                }

                if (!(values[1] is UIMainArea area))
                {
                    return result;
                }

                if (!(values[2] is FrameworkElement frameworkElement))
                {
                    return result;
                }

                temp = frameworkElement.Tag;

                // The element's Tag holds its base margin; without a Thickness there is nothing to
                // offset and the binding is left untouched.
                if (temp is Thickness overlayMargin)
                {
                    List<UIRectData> overlayInfoItems;

                    Dictionary<IUIMainAreaOverlay, UIRectData> overlayDataCache = area._OverlayInfoData;

                    if (overlayDataCache.ContainsKey(overlay))
                    {
                        // The cache is keyed by the overlay object itself, so this finds the same
                        // instance; the stored Guid is then compared with the overlay's current Id
                        // to detect that the view model now reports a different identity.
                        UIMainAreaOverlayViewModel overlayKeyItem = overlayDataCache.Keys.FirstOrDefault(key => key is UIMainAreaOverlayViewModel && key == overlay) as UIMainAreaOverlayViewModel;

                        // A mismatch means the cached placement was recorded for an earlier Id, so
                        // the whole cache is discarded and the default item template is reapplied
                        // instead of returning a margin built from stale data.
                        Boolean isChanged = overlayKeyItem != null && area._OverlayInfoIds[overlayKeyItem] != overlay.Id;

                        if (isChanged)
                        {
                            // Reloading clears both caches and resets the template, which makes
                            // the default converter run again and refill the placement data; the
                            // binding keeps its current value meanwhile because the result is
                            // still Binding.DoNothing.
                            area.ReloadItemTemplate();

                            return result;
                        }
                    }

                    // At most one entry can match because dictionary keys are unique, so this list
                    // holds zero or one rectangle.
                    overlayInfoItems = overlayDataCache.Where(data => data.Key == overlay).Select(data => data.Value).ToList();

                    if (overlayInfoItems.Any())
                    {
                        UIRectData overlayInfoItem = overlayInfoItems[index: 0];

                        // The centre of the area decides which side an overlay belongs to. For a
                        // 800 x 600 area the centre is (400, 300), so a rectangle with Left 20
                        // counts as left-anchored.
                        Point ancestorPoint = new Point(0.5 * area.ActualWidth,
                                                         0.5 * area.ActualHeight);

                        Double overlayMarginLeft = overlayMargin.Left;
                        Double overlayMarginTop = overlayMargin.Top;
                        Double overlayMarginRight = overlayMargin.Right;
                        Double overlayMarginBottom = overlayMargin.Bottom;
                        // An overlay can be on both sides of the centre at once, for example a
                        // wide rectangle spanning it, in which case both the left and the right
                        // flags are true and the element's alignment picks which margin is used.
                        Boolean isLeft = overlayInfoItem.Left < ancestorPoint.X;
                        Boolean isTop = overlayInfoItem.Top < ancestorPoint.Y;
                        Boolean isRight = overlayInfoItem.Right > ancestorPoint.X;
                        Boolean isBottom = overlayInfoItem.Bottom > ancestorPoint.Y;

                        // A stretched element always takes every offset, so its margin reproduces
                        // the whole rectangle; an aligned element only gets the offset on the side
                        // it is aligned to and whose half holds the rectangle.
                        if ((isLeft && frameworkElement.HorizontalAlignment == HorizontalAlignment.Left) ||
                            frameworkElement.HorizontalAlignment == HorizontalAlignment.Stretch)
                        {
                            overlayMarginLeft += overlayInfoItem.Left;
                        }

                        if ((isTop && frameworkElement.VerticalAlignment == VerticalAlignment.Top) ||
                            frameworkElement.VerticalAlignment == VerticalAlignment.Stretch)
                        {
                            overlayMarginTop += overlayInfoItem.Top;
                        }

                        if ((isRight && frameworkElement.HorizontalAlignment == HorizontalAlignment.Right) ||
                            frameworkElement.HorizontalAlignment == HorizontalAlignment.Stretch)
                        {
                            // The right margin is measured from the area's right edge. With
                            // ActualWidth 800 and a rectangle Right of 780, 20 is added to the Tag
                            // margin.
                            overlayMarginRight += area.ActualWidth - overlayInfoItem.Right;
                        }

                        if ((isBottom && frameworkElement.VerticalAlignment == VerticalAlignment.Bottom) ||
                            frameworkElement.VerticalAlignment == VerticalAlignment.Stretch)
                        {
                            // Same as the right margin but vertical: with ActualHeight 600 and
                            // Bottom 590, 10 is added.
                            overlayMarginBottom += area.ActualHeight - overlayInfoItem.Bottom;
                        }

                        result = new Thickness(overlayMarginLeft, overlayMarginTop, overlayMarginRight, overlayMarginBottom);
                    }
                }

                return result;
            }

            /// <!--#Implementation-->
            /// <summary>
            /// Throws a <see cref="T:System.NotImplementedException"/>.
            /// </summary>
            /// <param name="value">The object to convert.</param>
            /// <param name="targetTypes">The array of types to convert to.</param>
            /// <param name="parameter">The converter parameter to use.</param>
            /// <param name="culture">The culture to use in the converter.</param>
            /// <returns>An array of values that have been converted from the target value back to the source values.</returns>
            public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture)
            {
                throw new NotImplementedException();
            }

            #endregion Public Instance Methods
        }

        #endregion OverlayInfoConverterInt

        #endregion Internal Classes
    }
}
