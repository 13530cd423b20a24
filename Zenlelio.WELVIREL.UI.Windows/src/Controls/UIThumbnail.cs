namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    #region Using Directives

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
	using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Markup;
	using System.Windows.Media;
	using Zenlelio.WELVIREL.UI.Windows.Enumerations;
	using Zenlelio.WELVIREL.UI.Windows.Helpers;

    #endregion

    /// <summary>Represents the UIThumbnail control.</summary>
    [ContentProperty(nameof(Content))]
	[TemplatePart(Name = HEADER_AREA_NAME, Type = typeof(Grid))]
	[TemplatePart(Name = TOOLBAR_AREA_NAME, Type = typeof(ContentControl))]
	[TemplatePart(Name = ACTION_TOOLBAR_AREA_NAME, Type = typeof(ContentControl))]
    public class UIThumbnail : UIEditableContentControl, IDisposable
    {

        #region Constants

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected const string HEADER_AREA_NAME = "PART_HeaderArea";

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected const string TOOLBAR_AREA_NAME = "PART_ToolBarArea";

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected const string TOOLBAR_NAME = "PART_ToolBar";

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected const string ACTION_TOOLBAR_AREA_NAME = "PART_ActionToolBarArea";

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected const string ERROR_TOOLTIP_NAME = "errorToolTip";

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected const string ERROR_TOOLTIP_STYLE_KEY = "UIErrorToolTipStyle";

        #endregion

        #region Nested

        internal sealed class ItemDataTemplateSelector : DataTemplateSelector
        {

            #region Fields

            /// <summary>
            /// Resource lookup from the toolbar area, so the item templates come from the area's
            /// resource scope.
            /// </summary>
            private readonly Func<object, object> _TryFindResource;
            private readonly Type[] _TemplatedTypes = new[]
            {
                typeof(IUIToolBarRadioButtonItem),
                typeof(IUIToolBarToggleButtonItem),
                typeof(IUIToolBarButtonItem),
            };

            #endregion

            public ItemDataTemplateSelector(Func<object, object> tryFindResource)
                => _TryFindResource = tryFindResource;

            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                // A null item gets no template.
                if (item == null) return null;

                // Use customSelector if available, and if data is not unloaded, and if there is a suitable template in customSelector. Otherwise, continue to use the default procedure.
                if (CustomSelector != null)
                {
                    // A template from a user-supplied selector takes priority over the default
                    // procedure. A null result falls through to it.
                    DataTemplate dataTemplate = CustomSelector.SelectTemplate(item, container);
                    if (dataTemplate != null) return dataTemplate;
                }

                // Verify that the item is supported, if not, throw a NotSupportedException.
                bool isSupported = false;
                foreach (Type type in _TemplatedTypes)
                    if (type.IsInstanceOfType(item)) isSupported = true;
                // Only radio-button, toggle-button and plain button toolbar items are supported.
                // Any other item type throws instead of rendering without a template.
                if (!isSupported) throw new NotSupportedException(string.Format("The type {0} is not supported.", item.GetType()));

                // Use the default procedure.
                if (!(item is FrameworkElement))
                {
                    // Items that are already elements need no data template. Others get the
                    // resource keyed by the interface's name, checked in array order, so the first
                    // matching interface wins when an item implements several.
                    foreach (Type type in _TemplatedTypes)
                        if (type.IsInstanceOfType(item) &&
                            _TryFindResource.Invoke(type.Name) is DataTemplate dataTemplate)
                            return dataTemplate;
                }

                // Reached when the item is a FrameworkElement or no keyed resource was found.
                return base.SelectTemplate(item, container);
            }

            /// <summary>
            /// Consulted before the built-in lookup.
            /// </summary>
            public DataTemplateSelector CustomSelector { get; set; }
        }

        #endregion

        #region Fields

		private readonly bool _IsInDesignMode;
        private Grid _HeaderArea;
        private UITextBox _EditBox;
        private UIToolBar _ToolBar;
        private UIToolBar _ActionToolBar;
        private ContentControl _ToolBarArea;
        private ContentControl _ActionToolBarArea;
        private List<IUIToolBarItem> _ToolBarItems;
        private List<IUIToolBarItem> _ActionToolBarItems;
        private string _OriginalHeaderValue;

        #endregion

        #region Dependency Properties

        /// <summary>Gets or sets a collection used to generate the content of the toolbar.</summary>
        [Description("Gets or sets a collection used to generate the content of the toolbar.")]
        [Category("UI")]
        public IEnumerable<IUIToolBarItem> ActionToolBarItemsSource
        {
            get => (IEnumerable<IUIToolBarItem>)GetValue(ActionToolBarItemsSourceProperty);
            set => SetValue(ActionToolBarItemsSourceProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="ActionToolBarItemsSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ActionToolBarItemsSourceProperty = DependencyProperty.Register(
            nameof(ActionToolBarItemsSource),                                   // Name of the dependency property
            typeof(IEnumerable<IUIToolBarItem>),                                // Type of the dependency property
            typeof(UIThumbnail),                                                // Owner of the dependency property
            new FrameworkPropertyMetadata(                                      // Metadata
                null,
                FrameworkPropertyMetadataOptions.AffectsArrange,
                OnActionToolBarItemsSourcePropertyChanged
            )
        );

        /// <summary>Gets or sets the System.Windows.DataTemplate used to display each item.</summary>
        [Category("UI")]
        [Description("Gets or sets the System.Windows.DataTemplate used to display each item.")]
        public DataTemplate ActionToolBarItemTemplate
        {
            get => (DataTemplate)GetValue(ActionToolBarItemTemplateProperty);
            set => SetValue(ActionToolBarItemTemplateProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="ActionToolBarItemTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ActionToolBarItemTemplateProperty = DependencyProperty.Register(
            nameof(ActionToolBarItemTemplate),                                  // Name of the dependency property
            typeof(DataTemplate),                                               // Type of the dependency property
            typeof(UIThumbnail),                                                // Owner of the dependency property
            new FrameworkPropertyMetadata(                                      // Metadata
                null,
                FrameworkPropertyMetadataOptions.AffectsArrange
            )
        );

        /// <summary>Gets or sets the custom logic for choosing a template used to display each item.</summary>
        [Description("Gets or sets the custom logic for choosing a template used to display each item.")]
        [Category("UI")]
        public DataTemplateSelector ActionToolBarItemTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(ActionToolBarItemTemplateSelectorProperty); }
            set { SetValue(ActionToolBarItemTemplateSelectorProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ActionToolBarItemTemplateSelector"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ActionToolBarItemTemplateSelectorProperty = DependencyProperty.Register(
            nameof(ActionToolBarItemTemplateSelector),                          // Name of the dependency property
            typeof(DataTemplateSelector),                                       // Type of the dependency property
            typeof(UIThumbnail),                                                // Owner of the dependency property
            new FrameworkPropertyMetadata(                                      // Metadata
                null,
                FrameworkPropertyMetadataOptions.AffectsArrange
            )
        );

        /// <summary>
        /// Identifies the <see cref="ContentBackground"/> dependency property.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal static readonly DependencyProperty ContentBackgroundProperty = DependencyProperty.Register(
            nameof(ContentBackground),                                          // Name of the dependency property
            typeof(Brush),                                                      // Type of the dependency property
            typeof(UIThumbnail),                                                // Owner of the dependency property
            new PropertyMetadata(null)                                          // Metadata
        );

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal Brush ContentBackground
        {
            get => (Brush)GetValue(ContentBackgroundProperty);
            set => SetValue(ContentBackgroundProperty, value);
        }

	    /// <summary>Represents the HasActionToolBarItems dependency property.</summary>
	    /// <remarks>
	    /// In WPF, it is recommended that a dependency property relies on the property system 
	    /// and other existing dependency properties to implement its functionality. 
	    /// When such a dependency relationship is present, 
	    /// it might be desirable to automate the associated change notification. 
	    /// The change notification mechanism requires that you register the dependency property with a PropertyMetadata instance 
	    /// that has a handler defined for the PropertyChangedCallback. 
	    /// You establish the notification relationship between the property's change notification handler 
	    /// and the actual source according to one of the following two scenarios: 
	    /// The dependency relationship is internal to the class, and relies on a read-only dependency property 
	    /// that is established by the same class. 
	    /// The dependency relationship is external to the class, and a property of another class 
	    /// is to drive change notification of a property that is being defined by the class 
	    /// in which the handler is also implemented.
	    /// 
	    /// However, when you are developing a user control, if you must use a containing control 
	    /// instead of the default styled user control as the owner of the dependency property instead 
	    /// and you must use a handler that has the desired change notification event, 
	    /// you can use the PropertyChangedCallback signature of the handler to manually handle the change notification 
	    /// from another dependency property to implement the inheritance behavior. 
	    /// </remarks>
	    [Description("Gets whether the action toolbar has items.")]
	    [Category("UI")]
	    public bool HasActionToolBarItems
	    {
		    get => (bool)GetValue(HasActionToolBarItemsProperty);
		    // Read only. The value is set only by the HasItems binding in CreateToolBar.
		    set => throw new InvalidOperationException("This property is read only");
	    }

	    /// <summary>
	    /// Identifies the <see cref="HasActionToolBarItems"/> dependency property.
	    /// </summary>
	    public static readonly DependencyProperty HasActionToolBarItemsProperty = DependencyProperty.Register(
		    nameof(HasActionToolBarItems),                                      // Name of the dependency property
		    typeof(bool),                                                       // Type of the dependency property
		    typeof(UIThumbnail),                                                // Owner of the dependency property
		    new FrameworkPropertyMetadata(                                      // Metadata
			    false,
			    FrameworkPropertyMetadataOptions.AffectsArrange
		    )
	    );

	    /// <summary>Represents the HasToolBarItems dependency property.</summary>
	    /// <remarks>
	    /// In WPF, it is recommended that a dependency property relies on the property system 
	    /// and other existing dependency properties to implement its functionality. 
	    /// When such a dependency relationship is present, 
	    /// it might be desirable to automate the associated change notification. 
	    /// The change notification mechanism requires that you register the dependency property with a PropertyMetadata instance 
	    /// that has a handler defined for the PropertyChangedCallback. 
	    /// You establish the notification relationship between the property's change notification handler 
	    /// and the actual source according to one of the following two scenarios: 
	    /// The dependency relationship is internal to the class, and relies on a read-only dependency property 
	    /// that is established by the same class. 
	    /// The dependency relationship is external to the class, and a property of another class 
	    /// is to drive change notification of a property that is being defined by the class 
	    /// in which the handler is also implemented.
	    /// 
	    /// However, when you are developing a user control, if you must use a containing control 
	    /// instead of the default styled user control as the owner of the dependency property instead 
	    /// and you must use a handler that has the desired change notification event, 
	    /// you can use the PropertyChangedCallback signature of the handler to manually handle the change notification 
	    /// from another dependency property to implement the inheritance behavior. 
	    /// </remarks>
	    [Description("Gets whether the toolbar has items.")]
	    [Category("UI")]
	    public bool HasToolBarItems
	    {
		    get => (bool)GetValue(HasToolBarItemsProperty);
		    // Read only. The value is set only by the HasItems binding in CreateToolBar.
		    set => throw new InvalidOperationException("This property is read only");
	    }

	    /// <summary>
	    /// Identifies the <see cref="HasToolBarItems"/> dependency property.
	    /// </summary>
	    public static readonly DependencyProperty HasToolBarItemsProperty = DependencyProperty.Register(
		    nameof(HasToolBarItems),                                            // Name of the dependency property
		    typeof(bool),                                                       // Type of the dependency property
		    typeof(UIThumbnail),                                                // Owner of the dependency property
		    new FrameworkPropertyMetadata(                                      // Metadata
			    false,
			    FrameworkPropertyMetadataOptions.AffectsArrange
		    )
	    );

        public string Header
        {
            get => (string)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="Header"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            nameof(Header),                                                     // Name of the dependency property
            typeof(string),                                                     // Type of the dependency property
            typeof(UIThumbnail),                                                // Owner of the dependency property
            new PropertyMetadata(null)                                          // Metadata
        );

        public EUIThumbnailHeaderAlignment HeaderAlignment
        {
            get => (EUIThumbnailHeaderAlignment)GetValue(HeaderAlignmentProperty);
            set => SetValue(HeaderAlignmentProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="HeaderAlignment"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderAlignmentProperty = DependencyProperty.Register(
            nameof(HeaderAlignment),                                            // Name of the dependency property
            typeof(EUIThumbnailHeaderAlignment),                                // Type of the dependency property
            typeof(UIThumbnail),                                                // Owner of the dependency property
            new PropertyMetadata(EUIThumbnailHeaderAlignment.Left)              // Metadata
        );

        public bool IsHeaderUpperCase
        {
            get => (bool)GetValue(IsHeaderUpperCaseProperty);
            set => SetValue(IsHeaderUpperCaseProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="IsHeaderUpperCase"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsHeaderUpperCaseProperty = DependencyProperty.Register(
            nameof(IsHeaderUpperCase),                                          // Name of the dependency property
            typeof(bool),                                                       // Type of the dependency property
            typeof(UIThumbnail),                                                // Owner of the dependency property
            new PropertyMetadata(true)                                          // Metadata
        );

        public bool IsHovered
        {
            get => (bool)GetValue(IsHoveredProperty);
            set => SetValue(IsHoveredProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="IsHovered"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsHoveredProperty = DependencyProperty.Register(
            nameof(IsHovered),                                                  // Name of the dependency property
            typeof(bool),                                                       // Type of the dependency property
            typeof(UIThumbnail),                                                // Owner of the dependency property
            new PropertyMetadata(false)                                         // Metadata
        );

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="IsSelected"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            nameof(IsSelected),                                                 // Name of the dependency property
            typeof(bool),                                                       // Type of the dependency property
            typeof(UIThumbnail),                                                // Owner of the dependency property
            new PropertyMetadata(false)                                         // Metadata
        );

        public EUIThumbnailMode Mode
        {
            get => (EUIThumbnailMode)GetValue(ModeProperty);
            set => SetValue(ModeProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="Mode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register(
            nameof(Mode),                                                       // Name of the dependency property
            typeof(EUIThumbnailMode),                                           // Type of the dependency property
            typeof(UIThumbnail),                                                // Owner of the dependency property
            new PropertyMetadata(EUIThumbnailMode.Default)                      // Metadata
        );

        /// <summary>Gets or sets the stretch method.</summary>
        public Stretch Stretch
        {
            get => (Stretch)GetValue(StretchProperty);
			set => SetValue(StretchProperty, value);
		}

        /// <summary>
        /// Identifies the <see cref="Stretch"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty StretchProperty = DependencyProperty.Register(
            nameof(Stretch),                                                    // Name of the dependency property
            typeof(Stretch),                                                    // Type of the dependency property
            typeof(UIThumbnail),                                                // Owner of the dependency property
            new PropertyMetadata(Stretch.Uniform)                               // Metadata
        );

        /// <summary>Gets or sets a collection used to generate the content of the toolbar.</summary>
        [Description("Gets or sets a collection used to generate the content of the toolbar.")]
        [Category("UI")]
        public IEnumerable<IUIToolBarItem> ToolBarItemsSource
        {
            get => (IEnumerable<IUIToolBarItem>)GetValue(ToolBarItemsSourceProperty);
            set => SetValue(ToolBarItemsSourceProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="ToolBarItemsSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ToolBarItemsSourceProperty = DependencyProperty.Register(
            nameof(ToolBarItemsSource),                                         // Name of the dependency property
            typeof(IEnumerable<IUIToolBarItem>),                                // Type of the dependency property
            typeof(UIThumbnail),                                                // Owner of the dependency property
            new FrameworkPropertyMetadata(                                      // Metadata
                null,
                FrameworkPropertyMetadataOptions.AffectsArrange,
                OnToolBarItemsSourcePropertyChanged
            )
        );

        /// <summary>Gets or sets the System.Windows.DataTemplate used to display each item.</summary>
        [Category("UI")]
        [Description("Gets or sets the System.Windows.DataTemplate used to display each item.")]
        public DataTemplate ToolBarItemTemplate
        {
            get => (DataTemplate)GetValue(ToolBarItemTemplateProperty);
            set => SetValue(ToolBarItemTemplateProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="ToolBarItemTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ToolBarItemTemplateProperty = DependencyProperty.Register(
            nameof(ToolBarItemTemplate),                                        // Name of the dependency property
            typeof(DataTemplate),                                               // Type of the dependency property
            typeof(UIThumbnail),                                                // Owner of the dependency property
            new FrameworkPropertyMetadata(                                      // Metadata
                null,
                FrameworkPropertyMetadataOptions.AffectsArrange
            )
        );

        /// <summary>Gets or sets the custom logic for choosing a template used to display each item.</summary>
        [Description("Gets or sets the custom logic for choosing a template used to display each item.")]
        [Category("UI")]
        public DataTemplateSelector ToolBarItemTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(ToolBarItemTemplateSelectorProperty); }
            set { SetValue(ToolBarItemTemplateSelectorProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ToolBarItemTemplateSelector"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ToolBarItemTemplateSelectorProperty = DependencyProperty.Register(
            nameof(ToolBarItemTemplateSelector),                                // Name of the dependency property
            typeof(DataTemplateSelector),                                       // Type of the dependency property
            typeof(UIThumbnail),                                                // Owner of the dependency property
            new FrameworkPropertyMetadata(                                      // Metadata
                null,
                FrameworkPropertyMetadataOptions.AffectsArrange
            )
        );

        #endregion

        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="UIThumbnail" /> class.</summary>
        static UIThumbnail()
        {
            // Set the DefaultStyleKeyProperty of the Thumbnail class
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UIThumbnail), new FrameworkPropertyMetadata(typeof(UIThumbnail)));

            // Set the ContentTemplateSelectorProperty of the Thumbnail class
            ContentTemplateSelectorProperty.OverrideMetadata(typeof(UIThumbnail), new FrameworkPropertyMetadata(TemplateSelector.Instance));
        }

        /// <summary>Initializes a new instance of the <see cref="UIThumbnail" /> class.</summary>
        public UIThumbnail()
        {
            // Initialization
            _IsInDesignMode = DesignerProperties.GetIsInDesignMode(this);
        }

        #endregion

        #region UIEditableContentControl

	    protected override void OnLoaded(object sender, RoutedEventArgs e)
	    {
		    base.OnLoaded(sender, e);
		    // This retries toolbar creation on load in case the template was applied before an
		    // items source or buffered items were present.
		    InitializeHeaderToolBar();
		    InitializeActionToolBar();
	    }

	    protected override void OnUnloaded(object sender, RoutedEventArgs e)
	    {
            // An edit box that is not hosted is dropped so that the next edit creates a new one.
            // Its handlers and binding are not removed here.
            if (_HeaderArea == null || !_HeaderArea.Children.Contains(_EditBox)) _EditBox = null;
	    }

	    #endregion

	    #region Events

	    /// <summary>
	    /// There is nothing to release, and event handlers are not detached here.
	    /// </summary>
	    public void Dispose()
	    {
	    }

	    #endregion

	    #region Functions

	    public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// At design time the parts are not looked up, so no header editing or toolbars are set
			// up in the designer.
			if (_IsInDesignMode) return;

			// The template is forced to apply so that the named parts below can be resolved in
			// this call.
			ApplyTemplate();

            _HeaderArea = GetTemplateChild<Grid>(HEADER_AREA_NAME);
            // Double-clicking anywhere in the header grid starts rename editing. This handler is
            // attached on every template application.
            _HeaderArea.MouseDown += OnHeaderTextBlockMouseDown;
            _ToolBarArea = GetTemplateChild<ContentControl>(TOOLBAR_AREA_NAME);
            _ActionToolBarArea = GetTemplateChild<ContentControl>(ACTION_TOOLBAR_AREA_NAME);

			// Toolbar creation is tried again here because the toolbar areas only exist once the
			// template is applied. Creation may also run from OnLoaded or from a source change,
			// whichever comes first with both an area and items.
			InitializeHeaderToolBar();
			InitializeActionToolBar();
		}

		protected override AutomationPeer OnCreateAutomationPeer()
			=> new UIThumbnailAutomationPeer(this);

		protected override void EnteringEditMode()
		{
            // The header is remembered on entry because the edit box binds TwoWay with
            // PropertyChanged. Header changes on every keystroke, so cancelling must write back
            // this value.
            _OriginalHeaderValue = Header;
            AddEditBox();
		}

		protected override void CancelingEditMode()
		{
            RemoveTextBox();
            // The old value is written only when it differs, so an edit that changed nothing does
            // not push a redundant update to the bound source.
            if (_OriginalHeaderValue != Header) this.UpdateBoundValue(HeaderProperty, _OriginalHeaderValue);
        }

		protected override void LeavingEditMode() => RemoveTextBox();

		protected override void OnHasErrorsChanged(object sender, EventArgs e)
		{
			// Verify the argument
            DependencyPropertyChangedNotifier<UIEditableContentControl, bool> notifier = sender as DependencyPropertyChangedNotifier<UIEditableContentControl, bool>;
			UIEditableContentControl uiEditableContentControl = notifier?.Source;
			// The tooltip is updated only while an edit box exists, has an error template, and the
			// notifier carries a source control.
			if (_EditBox == null || Validation.GetErrorTemplate(_EditBox) == null || uiEditableContentControl == null) return;

			// Set tool tip?
			if (Validation.GetHasError(uiEditableContentControl))
				_EditBox.ToolTip = new UIToolTip
				{
					Name = ERROR_TOOLTIP_NAME,
					Content = Validation.GetErrors(uiEditableContentControl),
					Style = _EditBox.FindResource(ERROR_TOOLTIP_STYLE_KEY) as Style
				};
			else
				_EditBox.ToolTip = null;
		}

		private static void OnToolBarItemsSourcePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			if (sender is UIThumbnail thumbnail) thumbnail.InitializeHeaderToolBar();
		}

		private static void OnActionToolBarItemsSourcePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			if (sender is UIThumbnail thumbnail) thumbnail.InitializeActionToolBar();
		}

		private void OnHeaderTextBlockMouseDown(object sender, MouseButtonEventArgs e)
		{
			// Only a left-button double-click starts editing, and only when not already editing,
			// so a repeat click while editing does not re-enter edit mode.
			if (e.ClickCount == 2 &&
				e.ChangedButton == MouseButton.Left &&
                !IsHeaderInEditMode)
                this.UpdateBoundValue(IsHeaderInEditModeProperty, true);
        }

        private void OnEditBoxLoaded(object sender, RoutedEventArgs e)
        {
            // Focus and select-all must wait until the box is loaded into the visual tree. Before
            // that, Focus would have no effect.
            _EditBox.Focus();
            _EditBox.SelectAll();
            // This is a one-shot handler. It is detached so that re-adding a reused edit box
            // re-subscribes it exactly once.
            _EditBox.Loaded -= OnEditBoxLoaded;
        }

		/// <summary>
		/// Losing keyboard focus commits the edit through ValidateValueUpdate(true).
		/// </summary>
		private void OnEditBoxLostFocus(object sender, RoutedEventArgs e) => ValidateValueUpdate(true);

		private void AddEditBox()
        {
            // Without the header part from the template there is nowhere to host the editor, so
            // the request to edit is ignored.
            if (_HeaderArea == null) return;

            // (Re)create the edit box
            _EditBox = _EditBox ?? new UITextBox();
            // A box that is already hosted is left alone, so handlers and the binding are not
            // attached twice.
            if (_HeaderArea.Children.Contains(_EditBox)) return;
            // PropertyChanged pushes every keystroke into Header. This is why cancelling restores
            // _OriginalHeaderValue.
            var textBinding = new Binding(nameof(Header)) { Source = this, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
            _EditBox.LostKeyboardFocus += OnEditBoxLostFocus;
            _EditBox.SetBinding(TextBox.TextProperty, textBinding);
            _EditBox.Loaded += OnEditBoxLoaded;

            // Add the edit box
            _HeaderArea.Children.Add(_EditBox);
		}

		private void RemoveTextBox()
        {
            // Focus is moved before the box is removed. LostKeyboardFocus is unhooked next, so
            // that moving focus away during removal does not trigger another commit.
            ResetFocusScope();
            _EditBox.LostKeyboardFocus -= OnEditBoxLostFocus;
            BindingOperations.ClearBinding(_EditBox, TextBox.TextProperty);
            // The box instance is kept in _EditBox and reused by the next AddEditBox, until
            // Unloaded clears it.
            _HeaderArea.Children.Remove(_EditBox);
        }

        private void ResetFocusScope()
        {
            var focusedElement = FocusManager.GetFocusedElement(_HeaderArea);
            if (focusedElement != null) Keyboard.Focus(focusedElement);
        }

        private void InitializeActionToolBar()
        {
            // Sanity check
            if (_ActionToolBar != null) return;

            // Create the tool bar
            _ActionToolBar = CreateToolBar(TOOLBAR_NAME, _ActionToolBarArea,
                ActionToolBarItemsSource,
                _ActionToolBarItems,
                ActionToolBarItemsSourceProperty,
                ActionToolBarItemTemplateProperty,
                ActionToolBarItemTemplateSelectorProperty,
                HasActionToolBarItemsProperty);
            // The buffered items have been moved onto the toolbar, so the buffer is dropped. From
            // now on ActionToolBarItems returns the toolbar's Items.
            if (_ActionToolBar != null) _ActionToolBarItems = null;
        }

		private UIToolBar CreateToolBar(
            string toolBarName, ContentControl toolBarArea,
			IEnumerable<IUIToolBarItem> toolBarItemsSource, List<IUIToolBarItem> toolBarItems,
			DependencyProperty itemsSource, DependencyProperty itemTemplate, DependencyProperty itemTemplateSelector, DependencyProperty hasToolBarItems)
        {
            // Sanity check
            if (toolBarArea == null || (toolBarItemsSource == null && toolBarItems == null)) return null;

            // Create the tool bar
            var toolBar = new UIToolBar
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                Name = toolBarName
            };

            // Create a new item template selector
            var selector = GetValue(itemTemplateSelector);
            // A default selector is installed only when none is set, so a selector set by the user
            // is never replaced. It resolves templates from the toolbar area's resources, where
            // the per-interface item templates are looked up by type name.
            if (selector == null) SetValue(itemTemplateSelector, new ItemDataTemplateSelector(toolBarArea.TryFindResource));

            // Bind the toolbars properties
            BindingOperations.SetBinding(toolBar, UIBaseItemsSourceControl<ItemsControl, IEnumerable<IUIToolBarItem>>.ItemsSourceProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath(itemsSource),
                Mode = BindingMode.OneWay
            });
            BindingOperations.SetBinding(toolBar, UIBaseItemsSourceControl<ItemsControl, IEnumerable<IUIToolBarItem>>.ItemTemplateProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath(itemTemplate),
                Mode = BindingMode.OneWay
            });
            BindingOperations.SetBinding(toolBar, UIBaseItemsSourceControl<ItemsControl, IEnumerable<IUIToolBarItem>>.ItemTemplateSelectorProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath(itemTemplateSelector),
                Mode = BindingMode.OneWay
            });
            // HasItems on the toolbar is mirrored into this control's HasToolBarItems or
            // HasActionToolBarItems through a one-way binding. The public setters throw, so this
            // binding is the only writer.
            BindingOperations.SetBinding(this, hasToolBarItems, new Binding
            {
                Source = toolBar,
                Path = new PropertyPath(UIBaseItemsSourceControl<ItemsControl, IEnumerable<IUIToolBarItem>>.HasItemsProperty),
                Mode = BindingMode.OneWay
            });

            // Set the toolbar in the area
            toolBarArea.Content = toolBar;

            // If there are items in the item collection then adopt them
            if (toolBarItems != null)
            {
                // Snapshot the buffered items before clearing, because the list is cleared before
                // the items move onto the toolbar. After adoption the caller nulls its field, so
                // later adds go straight to toolBar.Items and the buffer is never read again.
                var temp = toolBarItems.Cast<object>().ToList();
                toolBarItems.Clear();
                temp.ForEach(item => toolBar.Items.Add(item));
            }

            // Return the tool bar
            return toolBar;
        }

        private void InitializeHeaderToolBar()
        {
            // Sanity check
            if (_ToolBar != null) return;

            // Create the tool bar
            _ToolBar = CreateToolBar(TOOLBAR_NAME, _ToolBarArea,
                ToolBarItemsSource,
                _ToolBarItems,
                ToolBarItemsSourceProperty,
                ToolBarItemTemplateProperty,
                ToolBarItemTemplateSelectorProperty,
                HasToolBarItemsProperty);
            // The buffered items now live on the toolbar, and ToolBarItems returns the toolbar's
            // Items from here on.
            if (_ToolBar != null) _ToolBarItems = null;
        }

        /// <summary>
        /// Until the toolbar exists (template not applied, or no area or source yet), items added
        /// here go into a private buffer list. CreateToolBar moves them onto the real toolbar.
        /// Afterwards this returns the toolbar's own Items, so callers must not keep the list from
        /// an earlier call.
        /// </summary>
        public IList ToolBarItems => _ToolBar?.Items ?? _ToolBarItems ?? (_ToolBarItems = new List<IUIToolBarItem>());

        /// <summary>
        /// Same buffering as ToolBarItems: a private list is returned until the action toolbar is
        /// created, then the toolbar's Items collection is returned.
        /// </summary>
        public IList ActionToolBarItems => _ActionToolBar?.Items ?? _ActionToolBarItems ?? (_ActionToolBarItems = new List<IUIToolBarItem>());

        #endregion

        #region Support Classes

        internal class TemplateSelector : DataTemplateSelector
        {
            #region Fields

            private static TemplateSelector _Instance;

            #endregion

            #region Functions

            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                // Uri identifies the icon
                ContentPresenter presenter = container as ContentPresenter;
                // Templates are looked up in the presenter's own resources by type key. Uri uses
                // its runtime type as the key, and the other kinds use the base type as the key. A
                // missing resource yields null.
                if (presenter == null) return base.SelectTemplate(item, container);
                else if (item is Uri) return presenter.Resources[item.GetType()] as DataTemplate;
                else if (item is ImageSource) return presenter.Resources[typeof(ImageSource)] as DataTemplate;
                else if (item is IUIProgressMessage) return presenter.Resources[typeof(IUIProgressMessage)] as DataTemplate;
                else if (item is UIIconBase) return presenter.Resources[typeof(UIIconBase)] as DataTemplate;

                    return base.SelectTemplate(item, container);
            }

            #endregion

            #region Properties

            /// <summary>
            /// This is a lazily created shared instance used as the default ContentTemplateSelector
            /// for every thumbnail. It is not guarded for creation from several threads.
            /// </summary>
            public static TemplateSelector Instance => _Instance ?? (_Instance = new TemplateSelector());

            #endregion
        }

        private class UIThumbnailAutomationPeer : UIFrameworkElementAutomationPeer
        {
            #region Constructors

            public UIThumbnailAutomationPeer(FrameworkElement owner)
                : base(owner)
            {
            }

            #endregion
        }

	    #endregion

	    public enum LayerActive
	    {
		    BgFillWithHeader,               // 0
		    BgActionToolbar,                // 1
		    ContentBgFillWithHeader,        // 2
		    StrokeWithHeader,               // 3
		    Txt,                            // 4
		    EditStroke,                     // 5
		    EditSelection                   // 6
	    }

	    public enum LayerDefault
	    {
		    BgFill,                         // 0
		    BgFillWithHeader,               // 1
		    BgActionToolbar,                // 2
		    ContentBgFill,                  // 3
		    ContentBgFillWithHeader,        // 4
		    Stroke,                         // 5
		    StrokeWithHeader,               // 6
		    StrokeActionToolbar,            // 7
		    Txt,                            // 8
		    Icn,                            // 9
		    IcnActionToolbar,               // 10
		    EditStroke,                     // 11
		    EditSelection,                  // 12
		    BtnIcn                          // 13
	    }

	    public enum LayerActivePrimary
	    {
            BgFill,                         // 0
            BgActionToolbar,                // 1
            Stroke,                         // 2
            EditStroke,                     // 3
		    EditSelection,                  // 4
		    BtnIcn                          // 5
	    }
    }
}
