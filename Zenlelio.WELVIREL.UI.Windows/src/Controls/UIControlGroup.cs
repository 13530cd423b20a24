using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Threading;

using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>Represents a control group that contains a control group toolbar and a control group body displaying the selected control group toolbar item. Inherits from <see cref="UICollapsibleArea"/>.</summary>
    [TemplatePart(Name = TOOL_BAR_NAME, Type = typeof(UIToolBar))]
    public sealed class UIControlGroup : UICollapsibleArea
    {
        /// <summary>Automation id of the expander toggle button.</summary>
        public const string AUTOMATIONID_EXPBTN = "UIControlGroupExpanderButton";

        /// <summary>
        /// Template part name for the toolbar. The template must supply it, because Initialize uses
        /// the part without a null check.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal const string TOOL_BAR_NAME = "PART_ToolBar";

        /// <summary>
        /// Null before Initialize and after Release.
        /// </summary>
        private UIToolBar _ToolBar;
        /// <summary>
        /// Holds toolbar items only while no template is applied. It is null whenever _ToolBar owns
        /// them.
        /// </summary>
        private IList _ToolBarItems;

        /// <summary>Identifies the <see cref="UIControlGroup.GuideItem"/> dependency property.</summary>
        public static readonly DependencyProperty GuideItemProperty = 
            DependencyProperty.Register(
                nameof(GuideItem), 
                typeof(IUIGuideGroupItem), 
                typeof(UIControlGroup), 
                new FrameworkPropertyMetadata(default(IUIGuideGroupItem), FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>Identifies the <see cref="UIControlGroup.IsActive"/> dependency property.</summary>
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register(
                nameof(IsActive),
                typeof(bool),
                typeof(UIControlGroup),
                new FrameworkPropertyMetadata(
                    default(bool),
                    FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault
                    , (o, args) => ((UIControlGroup)o).OnIsActiveChanged()
                    , (o, value) => ((FrameworkElement)o).Parent != null && ((FrameworkElement)o).IsLoaded && o.FindAncestor<UIEditorArea>() == default(UIEditorArea) ? default(bool) : value));

        /// <summary>Identifies the <see cref="UIControlGroup.ToolBarItemsSource"/> dependency property.</summary>
        public static readonly DependencyProperty ToolBarItemsSourceProperty = 
            DependencyProperty.Register(
                nameof(ToolBarItemsSource), 
                typeof(IEnumerable<IUIToolBarItem>), 
                typeof(UIControlGroup), 
                new FrameworkPropertyMetadata(default(IEnumerable<IUIToolBarItem>), FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>Identifies the <see cref="UIControlGroup.ToolBarItemTemplate"/> dependency property.</summary>
        public static readonly DependencyProperty ToolBarItemTemplateProperty =
            DependencyProperty.Register(
                nameof(ToolBarItemTemplate),
                typeof(DataTemplate),
                typeof(UIControlGroup),
                new FrameworkPropertyMetadata(default(DataTemplate), FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>Identifies the <see cref="UIControlGroup.ToolBarItemTemplateSelector"/> dependency property.</summary>
        public static readonly DependencyProperty ToolBarItemTemplateSelectorProperty = 
            DependencyProperty.Register(
                nameof(ToolBarItemTemplateSelector), 
                typeof(DataTemplateSelector), 
                typeof(UIControlGroup), 
                new FrameworkPropertyMetadata(default(DataTemplateSelector), FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>Identifies the <see cref="UIControlGroup.ResizableColumnIndexes"/> dependency property.</summary>
        public static readonly DependencyProperty ResizableColumnIndexesProperty =
            DependencyProperty.Register(
                nameof(ResizableColumnIndexes),
                typeof(IEnumerable<byte>),
                typeof(UIControlGroup),
                new FrameworkPropertyMetadata(default(IEnumerable<byte>), FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>Gets or sets the <see cref="IUIGuideGroupItem"/> associated with the <see cref="UIControlGroup"/>. This is a dependency property.</summary>
        [Category(nameof(UI))]
        [Description("UIGuideGroup item associated with UIControlGroup.")]
        public IUIGuideGroupItem GuideItem
        {
            // Changing the value triggers a re-render, as registered with AffectsRender.
            get { return (IUIGuideGroupItem)GetValue(GuideItemProperty); }
            set { SetValue(GuideItemProperty, value); }
        }

        /// <summary>Gets or sets a value that determines whether the group is active. This is a dependency property.</summary>
		[Category(nameof(UI))]
        [Description("Gets or sets a value that determines whether group is active or not.")]
        public bool IsActive
        {
            // Binds two-way by default, so activation set by focus or coercion is written back to
            // a bound source.
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        /// <summary>Gets or sets a collection used to generate the content of the toolbar. This is a dependency property.</summary>
        [Category(nameof(UI))]
        [Description("Gets or sets a collection used to generate the content of the toolbar.")]
        public IEnumerable<IUIToolBarItem> ToolBarItemsSource
        {
            // Changing the collection instance causes a re-arrange. Visibility follows it only
            // when the property is bound at Initialize.
            get { return (IEnumerable<IUIToolBarItem>)GetValue(ToolBarItemsSourceProperty); }
            set { SetValue(ToolBarItemsSourceProperty, value); }
        }

        /// <summary>Gets or sets the <see cref="DataTemplate"/> used to display each item. This is a dependency property.</summary>
        [Category(nameof(UI))]
        [Description("Gets or sets the System.Windows.DataTemplate used to display each item.")]
        public DataTemplate ToolBarItemTemplate
        {
            // Changing the template causes a re-arrange, and the toolbar picks it up through a
            // one-way binding.
            get { return (DataTemplate)GetValue(ToolBarItemTemplateProperty); }
            set { SetValue(ToolBarItemTemplateProperty, value); }
        }

        /// <summary>Gets or sets a custom <see cref="DataTemplateSelector"/> object that provides a template to an item based on custom logic. This is a dependency property.</summary>
        [Category(nameof(UI))]
        [Description("Gets or sets the custom logic for choosing a template used to display each item.")]
        public DataTemplateSelector ToolBarItemTemplateSelector
        {
            // Changing the selector causes a re-arrange, and the toolbar picks it up through a
            // one-way binding.
            get { return (DataTemplateSelector)GetValue(ToolBarItemTemplateSelectorProperty); }
            set { SetValue(ToolBarItemTemplateSelectorProperty, value); }
        }

        /// <summary>Get or sets the collection of resizable columns indexes.</summary>
        [Category(nameof(UI))]
        [Description("Gets or sets the collection of resizable columns indexes.")]
        [TypeConverter(typeof(UIRaster.ResizableColumnIndexesTypeConverter))]
        public IEnumerable<byte> ResizableColumnIndexes
        {
            // A change triggers a re-measure. Values are bytes, so indexes range from 0 to 255.
            get { return (IEnumerable<byte>)GetValue(ResizableColumnIndexesProperty); }
            set { SetValue(ResizableColumnIndexesProperty, value); }
        }

        /// <summary>
        /// Runs once per type before first use.
        /// </summary>
        static UIControlGroup()
        {
            // Created once in the static constructor, so every binding shares the same converter
            // instance.
            GuideItemToNullableEnum = new GuideItemToNullableEnumInt();
            // Points the default style key at this type, so the theme's UIControlGroup style is
            // used rather than the base area's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UIControlGroup), new FrameworkPropertyMetadata(typeof(UIControlGroup)));
        }

        /// <summary>Computes initialization.</summary>
        protected override void Initialize()
        {
            base.Initialize();

            // Gives the template's expander toggle button a fixed automation id, so UI automation
            // can find it under the public AUTOMATIONID_EXPBTN name.
            AutomationProperties.SetAutomationId(GetTemplateChild<ToggleButton>(EXPANDER_TOGGLE_BUTTON_NAME), AUTOMATIONID_EXPBTN);

            // The PART_ToolBar template part must exist in the template. Every later step here
            // uses _ToolBar without a null check.
            _ToolBar = GetTemplateChild<UIToolBar>(TOOL_BAR_NAME);
            // Layout area flows one way from this control to the toolbar through
            // LayoutAreaConverter. Changes made on the toolbar never flow back.
            _ToolBar.SetBinding(UISettings.LayoutAreaProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath(UISettings.LayoutAreaProperty),
                Mode = BindingMode.OneWay,
                Converter = LayoutAreaConverter
            });
            // The toolbar's item source, template and selector all mirror this control's
            // properties one way. Release clears these same bindings.
            _ToolBar.SetBinding(UIBaseItemsSourceControl<ItemsControl, IEnumerable<IUIToolBarItem>>.ItemsSourceProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath(ToolBarItemsSourceProperty),
                Mode = BindingMode.OneWay,
            });
            _ToolBar.SetBinding(UIBaseItemsSourceControl<ItemsControl, IEnumerable<IUIToolBarItem>>.ItemTemplateProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath(ToolBarItemTemplateProperty),
                Mode = BindingMode.OneWay,
            });
            _ToolBar.SetBinding(UIBaseItemsSourceControl<ItemsControl, IEnumerable<IUIToolBarItem>>.ItemTemplateSelectorProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath(ToolBarItemTemplateSelectorProperty),
                Mode = BindingMode.OneWay,
            });

            // Items added through ToolBarItems before the template was applied sit in the
            // _ToolBarItems buffer. They are moved into the real toolbar here, so they show up
            // after the template is applied.
            if (_ToolBarItems != null)
            {
                // The snapshot is taken first because the buffer is cleared next. Clearing before
                // copying would lose the items.
                var toolBarItems = new List<object>(_ToolBarItems.Cast<object>());

                _ToolBarItems.Clear();
                // Setting the buffer to null is what makes ToolBarItems return the live toolbar
                // collection from now on. Release also checks for null before it refills the
                // buffer.
                _ToolBarItems = null;

                toolBarItems.ForEach(item => _ToolBar.Items.Add(item));
            }

            BindingExpression bindingExpression = BindingOperations.GetBindingExpression(this, ToolBarItemsSourceProperty);

            // If ToolBarItemsSource is data-bound, visibility follows the bound collection, and a
            // null or empty source collapses the toolbar.
            if (bindingExpression != null)
            {
                _ToolBar.SetBinding(
                    VisibilityProperty,
                    new Binding
                    {
                        Source = this,
                        Path = new PropertyPath(ToolBarItemsSourceProperty),
                        Mode = BindingMode.OneWay,
                        Converter = NullOrEmptyIEnumerableToVisibilityCollapsed.Instance
                    });
            }
            else
            {
                // Without a binding, visibility is decided once, from the item count at this
                // moment. Items added or removed later do not change it.
                _ToolBar.Visibility = _ToolBar.Items.Count == 0
                    ? Visibility.Collapsed
                    : Visibility.Visible;
            }


            // Runs last so the editor area recomputes modifiers with the toolbar already set up
            // and its visibility known.
            UpdateLayoutAreaModifiers();
        }
        /// <summary>Releases the resources specified for the <see cref="UIControlGroup"/> by calling to the <see cref="Release"/> method.</summary>
        /// <remarks>The call to this method is essentially the replacement of the destructors, unmanaged resources, native code calls or other resources
        /// such as pointers or handlers that are no longer needed or have to be manually freed.</remarks>
        protected override void Release()
        {
            // Release can run when Initialize never completed, so the toolbar part may be missing.
            if (_ToolBar != null)
            {
                BindingOperations.ClearBinding(_ToolBar, UISettings.LayoutAreaProperty);
                BindingOperations.ClearBinding(_ToolBar, UIBaseItemsSourceControl<ItemsControl, IEnumerable<IUIToolBarItem>>.ItemsSourceProperty);
                BindingOperations.ClearBinding(_ToolBar, UIBaseItemsSourceControl<ItemsControl, IEnumerable<IUIToolBarItem>>.ItemTemplateProperty);
                BindingOperations.ClearBinding(_ToolBar, UIBaseItemsSourceControl<ItemsControl, IEnumerable<IUIToolBarItem>>.ItemTemplateSelectorProperty);
                BindingOperations.ClearBinding(_ToolBar, VisibilityProperty);

                // Moves the toolbar's items back into the buffer so they survive a template being
                // released and applied again. If the buffer already exists, nothing is copied.
                if (_ToolBarItems == null && _ToolBar.Items.Count > 0)
                {
                    // The items are snapshotted before _ToolBar.Items.Clear, because clearing
                    // first would leave nothing to copy.
                    var toolBarItems = new List<object>(_ToolBar.Items.Cast<object>());

                    _ToolBar.Items.Clear();
                    _ToolBarItems = new List<object>();

                    toolBarItems.ForEach(item => _ToolBarItems.Add(item));
                }

                // With _ToolBar null, the ToolBarItems getter falls back to the buffer.
                _ToolBar = null;
            }

            // Base cleanup runs after this control has detached its own bindings and items.
            base.Release();
        }

        /// <summary>Computes toolbar item layout area.</summary>
        protected override EUILayoutAreaType GetItemsLayoutArea(EUILayoutAreaType? initial = default(EUILayoutAreaType?))
        {
            // Adds the ControlGroup flag to either the given area or this control's own layout
            // area. Flags already in the source are kept.
            return (initial ?? UISettings.GetLayoutArea(this))
                .SetFlags(EUILayoutAreaType.ControlGroup);
        }

        /// <inheritdoc/>
        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs args)
        {
            base.OnIsKeyboardFocusWithinChanged(args);

            // Gaining keyboard focus activates the group. A headerless group that is the first
            // item is the exception and is not activated this way. NewValue is cast to bool?, so a
            // non-bool value counts as false.
            if ((bool?)args.NewValue == true && (Header != null || !UISettings.GetLayoutAreaModifiers(this).CheckFlags(EUILayoutAreaType.FirstItem)))
            {
                // Assignment goes through the IsActive coercion. When the control has a parent, is
                // loaded and has no UIEditorArea ancestor, the value is forced to false and the
                // group never becomes active.
                IsActive = true;
            }
        }

        /// <summary>Reacts to the visual parent changed event.</summary>
        /// <param name="oldParent">Old visual parent.</param>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            // Before the template is applied, Initialize performs this update itself. Skipping it
            // here avoids an early call.
            if (LifeCycleManagement.IsTemplateApplied)
            {
                UpdateLayoutAreaModifiers();
            }

            base.OnVisualParentChanged(oldParent);
        }

        private void UpdateLayoutAreaModifiers()
        {
            // With no UIEditorArea ancestor this does nothing.
            this.FindAncestor<UIEditorArea>()?.UpdateLayoutAreaModifiers();
        }

        /// <summary>
        /// Only a change to true is reported. Deactivation is not forwarded to the editor area, and
        /// with no UIEditorArea ancestor nothing is reported at all.
        /// </summary>
        private void OnIsActiveChanged()
        {
            if (IsActive)
            {
                this.FindAncestor<UIEditorArea>()?.UpdateActiveChild(this);
            }
        }

        /// <summary>Gets a <see cref="IMultiValueConverter"/> that converts a UIGuideGroupItem arguments tuple to a <see cref="Nullable{EUIGuideGroupItemState}"/>.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IMultiValueConverter GuideItemToNullableEnum { get; }

        /// <summary>
        /// Multi-binding converter behind GuideItemToNullableEnum. Only the first value is read,
        /// and any others are ignored.
        /// </summary>
        private class GuideItemToNullableEnumInt : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                // With no values, the binding target keeps its current value instead of being
                // reset.
                if (values == null || values.Length < 1) { return Binding.DoNothing; }

                var item = values[0] as IUIGuideGroupItem;

                // A state comes back only for a highlighted IUIGuideGroupItem. A null,
                // non-matching or unhighlighted first value gives null.
                return item?.IsHighlighted == true ? item.State : default(EUIGuideGroupItemState?);
            }

            /// <summary>
            /// One-way only, so the target can never write back to the source.
            /// </summary>
            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) { throw new NotSupportedException(); }
        }

        /// <summary>Gets the control group toolbar full item collection.</summary>
        public IList ToolBarItems
        {
            get
            {
                // Once the template is applied, the live toolbar collection is returned, and
                // changes to it affect the toolbar directly.
                var index = _ToolBar?.Items;

                // Before the template is applied, a buffer is created lazily and kept. On first
                // creation it is a List<IUIToolBarItem>, so adding any other type through IList
                // throws ArgumentException. A buffer refilled by Release is a List<object> and
                // accepts any item.
                return index != null ? index : (_ToolBarItems = _ToolBarItems ?? new List<IUIToolBarItem>());
            }
        }

        #region [.Active Layer.]

        /// <summary>Specifies the color of layer elements.</summary>
        public enum LayerActive
        {
            /// <summary>Control group app-style 3 pixel focus background.</summary>
            BgFill,
            /// <summary>Control group app-style 3 pixel focus thin border stroke.</summary>
            BgStroke,
        }
        #endregion

        #region [.Default Layer.]

        /// <summary>Specifies the color of layer elements.</summary>
        public enum LayerDefault
        {
            /// <summary>Control group app-style 3 pixel focus background.</summary>
            BgFill,
            /// <summary>Control group app-style 3 pixel focus thin border stroke.</summary>
            BgStroke,
            /// <summary>Control group item layer required state.</summary>
            ItemStateRequired,
            /// <summary>Control group item layer optional state.</summary>
            ItemStateOptional,
            /// <summary>Control group item layer completed state.</summary>
            ItemStateCompleted,
        }

        #endregion

        #region [.Spacing.]

        /// <summary>Specifies the spacing enumeration.</summary>
        public enum Spacing
        {
            /// <summary>Control group thin rounded border width.</summary>
            Width,
            /// <summary>Control group data grid padding.</summary>
            Padding,
            /// <summary>Control group header padding.</summary>
            EmptyHeaderPadding,
            /// <summary>Control group app-style 3 pixel focus bar height.</summary>
            FocusBarHeight,
            /// <summary>Control group toolbar app-style 3 pixel spacing border margin.</summary>
            ToolBarSpacingBorderMargin,
            /// <summary>Control group toolbar margin.</summary>
            ToolBarMargin,
            /// <summary>Control group header toggle button app-style 2 pixel focus visual margin.</summary>
            ToggleButtonFocusMargin
        }
        #endregion
    }
}
