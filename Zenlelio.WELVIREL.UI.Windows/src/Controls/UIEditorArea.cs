/*
 * A collapsible editor area whose template supplies a header toolbar and a footer toolbar.
 * Initialize fetches both parts and binds their layout area, items source, item template and
 * template selector one way to this control's own properties, and collapses each bar while it has
 * no items. Items added through ToolBarItems or FooterItems while no template part exists wait in
 * a detached list and move into the bar on Initialize. Release moves them back out, so they
 * survive re-templating. The class also marks the top and bottom visible child groups, deactivates
 * all but a newly active group, and offers a converter that picks a content width.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using System.ComponentModel;

#endregion Using Directives

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Both toolbar parts must be of type UIToolBar. The first name is written literally but
    /// matches TOOL_BAR_NAME.
    /// </summary>
    [TemplatePart(Name = "PART_ToolBar", Type = typeof(UIToolBar))]
    [TemplatePart(Name = FOOTER_NAME, Type = typeof(UIToolBar))]
    public sealed class UIEditorArea : UICollapsibleArea
    {
        /// <summary>
        /// Initialize assigns this identifier to the template's expander toggle button so UI
        /// automation can locate it.
        /// </summary>
        public const String AUTOMATIONID_EXPBTN = "UIEditorAreaExpanderButton";

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal const String TOOL_BAR_NAME = "PART_ToolBar";
        internal const String FOOTER_NAME = "PART_Footer";

        #region Fields

        /// <summary>
        /// Holds the header toolbar template part. It is null before Initialize and after Release,
        /// and ToolBarItems falls back to _ToolBarItems while it is null.
        /// </summary>
        private UIToolBar _ToolBar;
        /// <summary>
        /// Holding list for header items while no toolbar part is attached. Initialize empties it
        /// and sets it to null once the items have moved into the part.
        /// </summary>
        private IList _ToolBarItems;
        private UIToolBar _Footer;
        private IList _FooterItems;

        #endregion Fields

        #region Nested Types

        [EditorBrowsable(EditorBrowsableState.Never)]
        public enum LayerDefault
        {
            BgFill,
        }

        public enum Spacing
        {
            ContentWidth,
            Padding,
            HeaderMaxHeight,
            HeaderToolBarMargin,
        }

        #endregion Nested Types

        #region Constructors

        /// <summary>
        /// Overrides the default style key so WPF looks up the theme style keyed by UIEditorArea
        /// rather than the base class's style.
        /// </summary>
        static UIEditorArea()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UIEditorArea), new FrameworkPropertyMetadata(typeof(UIEditorArea)));
        }

        #endregion Constructors

        #region Overridden Methods

        /// <summary>
        /// Calls base.Initialize first, then wires the expander, header and footer parts. In each
        /// bar, pending items are moved in before the Visibility binding is set.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            var expanderButton = this.GetTemplateChild<ToggleButton>(EXPANDER_TOGGLE_BUTTON_NAME);
            AutomationProperties.SetAutomationId(expanderButton, AUTOMATIONID_EXPBTN);

            _ToolBar = GetTemplateChild<UIToolBar>(TOOL_BAR_NAME);

            #region Tool Bar Binding Setups

            // The header's layout area passes through LayoutAreaConverter with no parameter. The
            // footer's binding passes EUILayoutAreaType.Footer instead.
            BindingOperations.SetBinding(_ToolBar,
                                         UISettings.LayoutAreaProperty,
                                         new Binding
                                     {
                                         Source = this,
                                         Path = new PropertyPath(UISettings.LayoutAreaProperty),
                                         Mode = BindingMode.OneWay,
                                         Converter = LayoutAreaConverter,
                                     });

            // These three bindings are one way, so values set on the editor area flow to the
            // toolbar and never back.
            BindingOperations.SetBinding(_ToolBar,
                                         UIBaseItemsSourceControl<ItemsControl, IEnumerable<IUIToolBarItem>>.ItemsSourceProperty,
                                         new Binding
                                         {
                                             Source = this,
                                             Path = new PropertyPath(ToolBarItemsSourceProperty),
                                             Mode = BindingMode.OneWay,
                                         });
            BindingOperations.SetBinding(_ToolBar,
                                         UIBaseItemsSourceControl<ItemsControl, IEnumerable<IUIToolBarItem>>.ItemTemplateProperty,
                                         new Binding
                                         {
                                             Source = this,
                                             Path = new PropertyPath(ToolBarItemTemplateProperty),
                                             Mode = BindingMode.OneWay,
                                         });
            BindingOperations.SetBinding(_ToolBar,
                                         UIBaseItemsSourceControl<ItemsControl, IEnumerable<IUIToolBarItem>>.ItemTemplateSelectorProperty,
                                         new Binding
                                         {
                                             Source = this,
                                             Path = new PropertyPath(ToolBarItemTemplateSelectorProperty),
                                             Mode = BindingMode.OneWay,
                                         });
            // Copies the pending items first, then clears the holding list and sets it to null
            // before adding them. From then on, ToolBarItems returns the toolbar's own Items. For
            // example, two items added before templating end up as items 0 and 1 of the toolbar,
            // in the same order.
            if (_ToolBarItems != null)
            {
                var items = _ToolBarItems.Cast<Object>().ToList();
                _ToolBarItems.Clear();
                _ToolBarItems = null;

                items.ForEach(item => _ToolBar.Items.Add(item));
            }

            // The source here is the toolbar itself rather than this control. Its HasItems value
            // goes through BoolToVisibilityCollapsed, so an empty bar takes no layout space.
            BindingOperations.SetBinding(_ToolBar,
                                         VisibilityProperty,
                                         new Binding
                                         {
                                             Source = _ToolBar,
                                             Path = new PropertyPath(UIBaseItemsSourceControl<ItemsControl, IEnumerable<IUIToolBarItem>>.HasItemsProperty),
                                             Mode = BindingMode.OneWay,
                                             Converter = Zenlelio.WELVIREL.UI.Windows.Helpers.BoolToVisibilityCollapsed.Instance
                                         });

            #endregion Tool Bar Binding Setups

            _Footer = GetTemplateChild<UIToolBar>(FOOTER_NAME);

            #region Footer Binding Setups

            // Same layout area source as the header, but the converter parameter
            // EUILayoutAreaType.Footer lets the converter produce a footer-specific value.
            BindingOperations.SetBinding(_Footer,
                                         UISettings.LayoutAreaProperty,
                                         new Binding
                                         {
                                             Source = this,
                                             Path = new PropertyPath(UISettings.LayoutAreaProperty),
                                             Mode = BindingMode.OneWay,
                                             Converter = LayoutAreaConverter,
                                             ConverterParameter = EUILayoutAreaType.Footer,
                                         });

            BindingOperations.SetBinding(_Footer,
                                         UIBaseItemsSourceControl<ItemsControl, IEnumerable<IUIToolBarItem>>.ItemsSourceProperty,
                                         new Binding
                                         {
                                             Source = this,
                                             Path = new PropertyPath(FooterItemsSourceProperty),
                                             Mode = BindingMode.OneWay,
                                         });
            BindingOperations.SetBinding(_Footer,
                                         UIBaseItemsSourceControl<ItemsControl, IEnumerable<IUIToolBarItem>>.ItemTemplateProperty,
                                         new Binding
                                         {
                                             Source = this,
                                             Path = new PropertyPath(FooterItemTemplateProperty),
                                             Mode = BindingMode.OneWay,
                                         });
            BindingOperations.SetBinding(_Footer,
                                         UIBaseItemsSourceControl<ItemsControl, IEnumerable<IUIToolBarItem>>.ItemTemplateSelectorProperty,
                                         new Binding
                                         {
                                             Source = this,
                                             Path = new PropertyPath(FooterItemTemplateSelectorProperty),
                                             Mode = BindingMode.OneWay,
                                         });
            // Same hand-over as for the header: snapshot, clear, set to null, then add to the
            // footer's Items in the original order.
            if (_FooterItems != null)
            {
                var items = _FooterItems.Cast<Object>().ToList();
                _FooterItems.Clear();
                _FooterItems = null;

                items.ForEach(item => _Footer.Items.Add(item));
            }

            BindingOperations.SetBinding(_Footer,
                                         VisibilityProperty,
                                         new Binding
                                         {
                                             Source = _Footer,
                                             Path = new PropertyPath(UIBaseItemsSourceControl<ItemsControl, IEnumerable<IUIToolBarItem>>.HasItemsProperty),
                                             Mode = BindingMode.OneWay,
                                             Converter = Zenlelio.WELVIREL.UI.Windows.Helpers.BoolToVisibilityCollapsed.Instance
                                         });

            #endregion Footer Binding Setups
        }

        /// <summary>
        /// Detaches both parts before base.Release runs. Setting each field to null afterwards
        /// makes ToolBarItems and FooterItems fall back to the detached lists until the next
        /// Initialize.
        /// </summary>
        protected override void Release()
        {
            if (_ToolBar != null)
            {
                ReleaseToolBar(_ToolBar, ref _ToolBarItems);

                _ToolBar = null;
            }

            // The footer is released the same way, its items kept in their own detached list.
            if (_Footer != null)
            {
                ReleaseToolBar(_Footer, ref _FooterItems);
                _Footer = null;
            }

            base.Release();
        }

        #endregion Overridden Methods

        #region Methods

        /// <summary>
        /// Clears the five bindings Initialize created. The list is passed by ref so the caller's
        /// field receives the newly created list. Items are moved out only when no detached list
        /// exists yet and the bar is not empty. For example, a bar with three items and a null list
        /// yields a three-item List&lt;Object&gt; and an empty bar. If a list already exists, the
        /// bar's items are left in place.
        /// </summary>
        private static void ReleaseToolBar(UIToolBar toolBar, ref IList detachedItems)
        {
            #region Tool Bar Binding Cleanups

            BindingOperations.ClearBinding(toolBar, UISettings.LayoutAreaProperty);
            BindingOperations.ClearBinding(toolBar, UIBaseItemsSourceControl<ItemsControl, IEnumerable<IUIToolBarItem>>.ItemsSourceProperty);
            BindingOperations.ClearBinding(toolBar, UIBaseItemsSourceControl<ItemsControl, IEnumerable<IUIToolBarItem>>.ItemTemplateProperty);
            BindingOperations.ClearBinding(toolBar, UIBaseItemsSourceControl<ItemsControl, IEnumerable<IUIToolBarItem>>.ItemTemplateSelectorProperty);
            BindingOperations.ClearBinding(toolBar, VisibilityProperty);

            if (detachedItems == null && toolBar.Items.Count > 0)
            {
                var items = toolBar.Items.Cast<Object>().ToList();
                toolBar.Items.Clear();
                detachedItems = new List<Object>(items);
            }

            #endregion Tool Bar Binding Cleanups
        }

        /// <summary>
        /// Starts from the given value, or from this control's attached LayoutArea when none is
        /// given, and applies SetFlags with EUILayoutAreaType.Editor to it.
        /// </summary>
        protected override EUILayoutAreaType GetItemsLayoutArea(EUILayoutAreaType? initial = null)
        {
            return (initial ?? UISettings.GetLayoutArea(this)).SetFlags(EUILayoutAreaType.Editor);
        }

        /// <summary>
        /// Sets IsActive to false on every visual descendant UIControlGroup other than the new one.
        /// It does not set IsActive on the new group itself, and a null argument changes nothing.
        /// ToList materializes the query before any group is modified.
        /// </summary>
        internal void UpdateActiveChild(UIControlGroup newActiveGroup)
        {
            if (newActiveGroup != null)
            {
                this.FindVisualChildren<UIControlGroup>()
                    .Where(g => g != newActiveGroup)
                    .ToList()
                    .ForEach(g => g.IsActive = false);
            }
        }

        /// <summary>
        /// Only visible groups take part. They are ordered by the Y offset of their top-left corner
        /// relative to this control, truncated to Int32. For example, offsets 0.0, 40.7 and 12.3
        /// sort as 0, 12, 40, so the group at 0.0 gets FirstItem and the group at 40.7 gets
        /// LastItem. Groups at 10.2 and 10.8 share key 10, and the stable OrderBy keeps their
        /// visual-tree order.
        /// </summary>
        internal void UpdateLayoutAreaModifiers()
        {
            var availableGroups = this.FindVisualChildren<UIControlGroup>().Where(g => g.Visibility == Visibility.Visible).OrderBy(g => (Int32)g.TransformToAncestor(this).Transform(new Point(0, 0)).Y).ToList();

            // With a single visible group, firstGroup and lastGroup are the same object, so that
            // group receives both FirstItem and LastItem. With none, the loop body never runs.
            var firstGroup = availableGroups.FirstOrDefault();
            var lastGroup = availableGroups.LastOrDefault();

            availableGroups.ForEach(g =>
            {
                var modifiers = UISettings.GetLayoutAreaModifiers(g);
                // Groups that are neither first nor last have both flags reset, clearing marks
                // left by an earlier call whose ordering differed.
                modifiers = (g == firstGroup) ? modifiers.SetFlags(EUILayoutAreaType.FirstItem) : modifiers.ResetFlags(EUILayoutAreaType.FirstItem);
                modifiers = (g == lastGroup) ? modifiers.SetFlags(EUILayoutAreaType.LastItem) : modifiers.ResetFlags(EUILayoutAreaType.LastItem);

                UISettings.SetLayoutAreaModifiers(g, modifiers);
            });
        }
        #endregion Methods

        #region Properties

        /// <summary>
        /// Returns the live toolbar Items when the part is attached. Otherwise it returns the
        /// holding list, created lazily as a List&lt;IUIToolBarItem&gt;. Through the IList
        /// interface, that list rejects objects that are not IUIToolBarItem.
        /// </summary>
        public IList ToolBarItems => _ToolBar?.Items ?? _ToolBarItems ?? (_ToolBarItems = new List<IUIToolBarItem>());
        /// <summary>
        /// Same fallback as ToolBarItems, for the footer part and _FooterItems.
        /// </summary>
        public IList FooterItems => _Footer?.Items ?? _FooterItems ?? (_FooterItems = new List<IUIToolBarItem>());

        #endregion Properties

        #region Dependency Properties

        /// <summary>
        /// Initialize binds this property to the footer's ItemsSource. The default is null, and
        /// changes trigger a new arrange pass.
        /// </summary>
        public static readonly DependencyProperty FooterItemsSourceProperty =
            DependencyProperty.Register("FooterItemsSource", typeof(IEnumerable<IUIToolBarItem>), typeof(UIEditorArea),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsArrange));

        public static readonly DependencyProperty FooterItemTemplateProperty =
            DependencyProperty.Register("FooterItemTemplate", typeof(DataTemplate), typeof(UIEditorArea),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsArrange));

        public static readonly DependencyProperty FooterItemTemplateSelectorProperty =
            DependencyProperty.Register("FooterItemTemplateSelector", typeof(DataTemplateSelector), typeof(UIEditorArea),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// Defaults to Horizontal. This class does not bind it to the footer itself.
        /// </summary>
        public static readonly DependencyProperty FooterOrientationProperty =
            DependencyProperty.Register("FooterOrientation", typeof(Orientation), typeof(UIEditorArea),
                                        new FrameworkPropertyMetadata(Orientation.Horizontal, FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// Initialize binds this property to the header toolbar's ItemsSource, alongside the
        /// template and selector properties below.
        /// </summary>
        public static readonly DependencyProperty ToolBarItemsSourceProperty =
            DependencyProperty.Register("ToolBarItemsSource", typeof(IEnumerable<IUIToolBarItem>), typeof(UIEditorArea),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsArrange));

        public static readonly DependencyProperty ToolBarItemTemplateProperty =
            DependencyProperty.Register("ToolBarItemTemplate", typeof(DataTemplate), typeof(UIEditorArea),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsArrange));

        public static readonly DependencyProperty ToolBarItemTemplateSelectorProperty =
            DependencyProperty.Register("ToolBarItemTemplateSelector", typeof(DataTemplateSelector), typeof(UIEditorArea),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// Defaults to NaN, which WidthConverter treats as "no custom width" and replaces with the
        /// fallback. Because it affects measure, a change triggers a full layout pass rather than
        /// only an arrange.
        /// </summary>
        public static readonly DependencyProperty CustomWidthProperty =
            DependencyProperty.Register("CustomWidth", typeof(Double), typeof(UIEditorArea),
                                        new FrameworkPropertyMetadata(Double.NaN, FrameworkPropertyMetadataOptions.AffectsMeasure));

        [Category("UI")]
        [Description("Gets or sets a collection used to generate the content of the footer.")]
        public IEnumerable<IUIToolBarItem> FooterItemsSource { get { return (IEnumerable<IUIToolBarItem>)GetValue(FooterItemsSourceProperty); } set { SetValue(FooterItemsSourceProperty, value); } }

        [Category("UI")]
        [Description("Gets or sets the System.Windows.DataTemplate used to display each item.")]
        public DataTemplate FooterItemTemplate { get { return (DataTemplate)GetValue(FooterItemTemplateProperty); } set { SetValue(FooterItemTemplateProperty, value); } }
        [Category("UI")]
        [Description("Gets or sets the custom logic for choosing a template used to display each item.")]
        public DataTemplateSelector FooterItemTemplateSelector { get { return (DataTemplateSelector)GetValue(FooterItemTemplateSelectorProperty); } set { SetValue(FooterItemTemplateSelectorProperty, value); } }

        [Category("UI")]
        [Description("Gets or sets the orientation of the footer items.")]
        public Orientation FooterOrientation { get { return (Orientation)GetValue(FooterOrientationProperty); } set { SetValue(FooterOrientationProperty, value); } }

        [Category("UI")]
        [Description("Gets or sets a collection used to generate the content of the toolbar.")]
        public IEnumerable<IUIToolBarItem> ToolBarItemsSource { get { return (IEnumerable<IUIToolBarItem>)GetValue(ToolBarItemsSourceProperty); } set { SetValue(ToolBarItemsSourceProperty, value); } }

        [Category("UI")]
        [Description("Gets or sets the System.Windows.DataTemplate used to display each item.")]
        public DataTemplate ToolBarItemTemplate { get { return (DataTemplate)GetValue(ToolBarItemTemplateProperty); } set { SetValue(ToolBarItemTemplateProperty, value); } }
        [Category("UI")]
        [Description("Gets or sets the custom logic for choosing a template used to display each item.")]
        public DataTemplateSelector ToolBarItemTemplateSelector { get { return (DataTemplateSelector)GetValue(ToolBarItemTemplateSelectorProperty); } set { SetValue(ToolBarItemTemplateSelectorProperty, value); } }

        /// <summary>
        /// LengthConverter lets XAML supply values such as "Auto", which converts to NaN, or
        /// lengths with units like "2in", converted to device-independent pixels.
        /// </summary>
        [Category("UI")]
        [Description("Gets or sets the custom width of content of the area")]
        [TypeConverter(typeof(LengthConverter))]
        public Double CustomWidth { get { return (Double)GetValue(CustomWidthProperty); } set { SetValue(CustomWidthProperty, value); } }

        #endregion Dependency Properties

        /// <summary>
        /// Expects exactly two values: values[0] is the wanted width and values[1] is the fallback.
        /// If the array is null, has another length, or has a non-Double fallback, the converter
        /// returns Binding.DoNothing, so the target keeps its current value.
        /// </summary>
        private class WidthConverterInt : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                if (values == null || values.Length != 2 || !(values[1] is Double))
                    return Binding.DoNothing;

                var fallBackValue = (Double)values[1];
                // A wanted value that is not a Double, or is NaN, yields the fallback.
                if (!(values[0] is Double wantedValue))
                    return fallBackValue;

                if (Double.IsNaN(wantedValue))
                    return fallBackValue;

                // Otherwise the result is the larger value as judged by
                // DoubleFloatHelpers.Compare. For example, with fallback 450, a wanted 300 gives
                // 450 and a wanted 600 gives 600.
                if (DoubleFloatHelpers.Compare(wantedValue, fallBackValue)<0)
                    return fallBackValue;
                else
                    return wantedValue;
            }

            /// <summary>
            /// Throws, so this converter only supports one-way bindings.
            /// </summary>
            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
        /// <summary>
        /// One shared converter instance, created once when the type initializes and reused by
        /// every binding that references it.
        /// </summary>
        public static IMultiValueConverter WidthConverter { get; } = new WidthConverterInt();
    }
}
