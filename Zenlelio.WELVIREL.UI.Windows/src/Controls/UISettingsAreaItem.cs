#region +--- Using-Directives ---+

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

#endregion

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// The UISettingsAreaItem set things like header, icon that has to be displayed in UISettingsArea.
    /// </summary>
    /// <seealso cref="Zenlelio.WELVIREL.UI.Windows.Controls.UIItemsSourceControl{IEnumerable}"/>
    /// <seealso cref="Zenlelio.WELVIREL.UI.Windows.Controls.UIItemsSourceControl"/>
    /// <seealso cref="Zenlelio.WELVIREL.UI.Windows.Controls.UIBaseControl"/>
    [TemplatePart(Name = HEADER_NAME, Type = typeof(UITextBlock))]
    public sealed class UISettingsAreaItem : UIItemsSourceControl<IEnumerable>
    {
        #region +--- Fields ---+

        /// <summary>
        /// The Name of the header UIElement defined in the template of this class.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        internal const string HEADER_NAME = "PART_Header";

        /// <summary>
        /// The UITextBlock control of UISettingsAreaItem's <see cref="Header"/> property.
        /// </summary>
        private UITextBlock _Header;

        /// <summary>
        /// The UIItemsControl control of UISettingsAreaItem.
        /// </summary>
        private UIItemsControl _ItemsControl;

        /// <summary>
        /// The converter of on the layout area for its items.
        /// </summary>
        private IValueConverter _LayoutAreaConverter;

        /// <summary>
        /// Limits for coerced MinVisibilityWidth and MaxVisibilityWidth values; NaN passes through
        /// unclamped.
        /// </summary>
        private const double _VISIBILITY_WIDTH_MAX = 968;
        private const double _VISIBILITY_WIDTH_MIN = 481;

        #endregion

        #region +--- Public-Properties ---+

        /// <summary>
        /// Gets or sets a value, that defines the header.
        /// </summary>
        [Category("UI")]
        [Description("Gets or sets a value, that defines the header.")]
        public string Header
        {
            get => (string)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        /// <summary>
        /// Gets or sets the icon representation of this UISettingsArea control instance.
        /// </summary>
        public UIIconBase Icon
        {
            get => (UIIconBase)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }


        /// <summary>
        /// Gets or sets the icon's tool tip.
        /// </summary>
        public object IconToolTip
        {
            get => GetValue(IconToolTipProperty);
            set => SetValue(IconToolTipProperty, value);
        }

        /// <summary>
        /// Gets or sets a mode for the UISettingsAreaItem.
        /// </summary>
        [Category("UI")]
        [Description("Gets or sets a mode for the UISettingsAreaItem.")]
        public EUISettingsAreaItemMode Mode
        {
            get => (EUISettingsAreaItemMode)GetValue(ModeProperty);
            set => SetValue(ModeProperty, value);
        }

        /// <summary>
        /// Compared against the panel width with &lt;=, so the item is hidden at exactly this
        /// width.
        /// </summary>
        [Category("UI")]
        [Description("Gets or sets the minimum width of the UISettingsArea from when on the item should be visible. Setting double.NaN means always visible.")]
        public double MinVisibilityWidth
        {
            get => (double)GetValue(MinVisibilityWidthProperty);
            set => SetValue(MinVisibilityWidthProperty, value);
        }

        /// <summary>
        /// Non-NaN values are clamped into 481..968: 300 becomes 481 and 2000 becomes 968. Both
        /// properties use the same clamp, so Min greater than Max is not prevented.
        /// </summary>
        private static object CoerceMinMaxVisibilityWidth(DependencyObject d, object basevalue)
        {
            if (basevalue is double v && !double.IsNaN(v))
            {
                return Math.Min(_VISIBILITY_WIDTH_MAX, Math.Max(v, _VISIBILITY_WIDTH_MIN));
            }

            return basevalue;
        }

        /// <summary>
        /// Compared against the panel width with &gt;, so the item is still shown at exactly this
        /// width.
        /// </summary>
        [Category("UI")]
        [Description("Gets or sets the maximum width of the UISettingsArea until when the item should be visible. Setting double.NaN means always visible.")]
        public double MaxVisibilityWidth
        {
            get => (double)GetValue(MaxVisibilityWidthProperty);
            set => SetValue(MaxVisibilityWidthProperty, value);
        }

        /// <summary>
        /// Gets or sets the collection of resizable columns indexes.
        /// </summary>
        [Category("UI")]
        [Description("Gets or sets the collection of resizable columns indexes.")]
        [TypeConverter(typeof(UIRaster.ResizableColumnIndexesTypeConverter))]
        public IEnumerable<byte> ResizableColumnIndexes
        {
            get => (IEnumerable<byte>)GetValue(ResizableColumnIndexesProperty);
            set => SetValue(ResizableColumnIndexesProperty, value);
        }

        #endregion

        #region +--- Properties ---+

        /// <summary>
        /// The dependency property object definition of the UISettingsAreaItem's Header property.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header",
                                        typeof(string),
                                        typeof(UISettingsAreaItem),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// The dependency property object definition of the Icon property.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon",
                                        typeof(UIIconBase),
                                        typeof(UISettingsAreaItem),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// The dependency property object definition of the tool tip of UISettingsAreaItem.
        /// </summary>
        public static readonly DependencyProperty IconToolTipProperty =
            DependencyProperty.Register("IconToolTip",
                                        typeof(object),
                                        typeof(UISettingsAreaItem),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// The dependency property object definition of the UISettingsAreaItem's Mode property.
        /// </summary>
        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.Register("Mode",
                                        typeof(EUISettingsAreaItemMode),
                                        typeof(UISettingsAreaItem),
                                        new FrameworkPropertyMetadata(EUISettingsAreaItemMode.Half, FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// The dependency property object definition of the UISettingsAreaItem's MinVisibilityWidth property.
        /// </summary>
        public static readonly DependencyProperty MinVisibilityWidthProperty =
            DependencyProperty.Register("MinVisibilityWidth",
                                        typeof(double),
                                        typeof(UISettingsAreaItem),
                                        new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsMeasure, null,
                                                                      CoerceMinMaxVisibilityWidth));

        /// <summary>
        /// The dependency property object definition of the UISettingsAreaItem's MaxVisibilityWidth property.
        /// </summary>
        public static readonly DependencyProperty MaxVisibilityWidthProperty =
            DependencyProperty.Register("MaxVisibilityWidth",
                                        typeof(double),
                                        typeof(UISettingsAreaItem),
                                        new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsMeasure, null,
                                                                      CoerceMinMaxVisibilityWidth));


        /// <summary>
        /// The dependency property object definition of the UISettingsAreaItem's ResizableColumnIndexes property.
        /// </summary>
        public static readonly DependencyProperty ResizableColumnIndexesProperty =
            DependencyProperty.Register("ResizableColumnIndexes",
                                        typeof(IEnumerable<byte>),
                                        typeof(UISettingsAreaItem),
                                        new FrameworkPropertyMetadata(new byte[] { 11 }, FrameworkPropertyMetadataOptions.AffectsMeasure));

        #endregion


        #region +--- Constructors ---+

        /// <summary>
        /// Initializes static members of the <see cref="UISettingsAreaItem"/> class.
        /// </summary>
        static UISettingsAreaItem()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(UISettingsAreaItem), new FrameworkPropertyMetadata(typeof(UISettingsAreaItem)));
        }

        #endregion

        #region +--- Methods ---+

        /// <summary>
        /// Called on initalization of control.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // The header part is optional. Without it, no header bindings are made and the panel's
            // header lookup finds nothing, giving a header height of 0.
            _Header = GetTemplateChild(HEADER_NAME) as UITextBlock;

            if (_Header != null)
            {
                // Sets the textblock's text as the text for the header.
                BindingOperations.SetBinding(_Header, TextBlock.TextProperty, new Binding
                {
                    Source = this,
                    Path = new PropertyPath(HeaderProperty),
                    Mode = BindingMode.OneWay
                });

                // If the text is empty, the element should not have any footprint to not break the "flow" of arranging the layout strategy.
                BindingOperations.SetBinding(_Header, VisibilityProperty, new Binding
                {
                    Source = this,
                    Path = new PropertyPath(HeaderProperty),
                    Mode = BindingMode.OneWay,
                    Converter = NullToVisibilityCollapsed.Instance
                });
            }

            // _ItemsControl is used in the SetBinding below without a null check, so the template
            // is expected to provide the items control.
            _ItemsControl = this.GetTemplateChild<UIItemsControl>(ITEMS_CONTROL_NAME);

            // The converter is created once and kept, so repeated Initialize calls after Release
            // reuse the same instance.
            if (_LayoutAreaConverter is null)
            {
                _LayoutAreaConverter = new LayoutAreaConverterInt(this);
            }

            // The inner items control receives this item's layout area with the SettingsAreaItem
            // flag added, so its contents can tell they sit inside a settings item.
            BindingOperations.SetBinding(_ItemsControl, UISettings.LayoutAreaProperty, new Binding()
                                                                                       {
                                                                                           Source = this,
                                                                                           Path = new PropertyPath(UISettings.LayoutAreaProperty),
                                                                                           Mode = BindingMode.OneWay,
                                                                                           Converter = _LayoutAreaConverter
                                                                                       });
        }

        /// <summary>
        /// Release all ressources that has been initialized or still in use 
        /// to guarantee that control is ready for cleanup by Garbage Collection.
        /// </summary>
        protected override void Release()
        {
            // Bindings are cleared before the fields are dropped so the template parts stop
            // tracking this item's properties.
            if (_Header != null)
            {
                BindingOperations.ClearBinding(_Header, TextBlock.TextProperty);
                BindingOperations.ClearBinding(_Header, VisibilityProperty);
                _Header = null;
            }

            if (_ItemsControl != null)
            {
                BindingOperations.ClearBinding(_ItemsControl, UISettings.LayoutAreaProperty);
                _ItemsControl = null;
            }

            // The base Release runs last, after this class's own bindings are gone.
            base.Release();
        }

        private EUILayoutAreaType GetItemsLayoutArea(EUILayoutAreaType? initial = null)
        {
            // A value passed by the converter wins, and the attached property is read only when
            // none is passed.
            var layoutArea = initial ?? UISettings.GetLayoutArea(this);

            return LayoutAreaHelpers.SetFlags(layoutArea, EUILayoutAreaType.SettingsAreaItem);
        }

        #endregion

        #region +--- Internal-Types ---+

        /// <summary>
        /// The spacing.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public enum Spacing
        {
            /// <summary>
            /// Width when one item of the raster.
            /// </summary>
            HalfWidth,

            /// <summary>
            /// Width when two item of the raster.
            /// </summary>
            FullWidth,

            /// <summary>
            /// Default margin for half width when in panel as well as default full width.
            /// </summary>
            Margin,

            /// <summary>
            /// Default padding for full size of stacked items themselves.
            /// </summary>
            Padding,

            /// <summary>
            /// Default header spacing
            /// </summary>
            HeaderMargin
        }

        /// <summary>
        /// The layer defaults for layer conditions.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public enum LayerDefault
        {
            /// <summary>
            /// The layer defaults for background="Fill" layer condition.
            /// </summary>
            BgFill,

            /// <summary>
            /// The layer defaults for text layer conditions.
            /// </summary>
            Txt,

            /// <summary>
            /// The layer defaults for icon layer conditions.
            /// </summary>
            Icn
        }

        #endregion

        #region +--- Nested-Classes ---+

        /// <summary>
        /// Holds a reference to the parent item so the conversion can add its flags. The binding
        /// returns the value one way only.
        /// </summary>
        private class LayoutAreaConverterInt : IValueConverter
        {
            private readonly UISettingsAreaItem _Parent;

            public LayoutAreaConverterInt(UISettingsAreaItem parent)
            {
                _Parent = parent;
            }

            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // UnsetValue and values of other types return Binding.DoNothing, so the target
                // keeps its current value instead of being reset.
                if (value != System.Windows.DependencyProperty.UnsetValue && value is EUILayoutAreaType layoutArea)
                {
                    var itemsLayoutArea = _Parent.GetItemsLayoutArea(layoutArea);

                    // An optional EUILayoutAreaType converter parameter is ORed in as an extra
                    // state flag.
                    if (parameter is EUILayoutAreaType stateLayoutArea)
                    {
                        itemsLayoutArea |= stateLayoutArea;
                    }

                    return itemsLayoutArea;
                }

                return Binding.DoNothing;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // The binding is OneWay, so ConvertBack is not expected to be called.
                throw new System.NotSupportedException();
            }
        }

        #endregion
    }
}
