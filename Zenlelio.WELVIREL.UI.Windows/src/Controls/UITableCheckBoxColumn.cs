/*
 * Provides a table column of check boxes. The public column holds IsThreeState and the resource
 * keys of its default styles, and lazily creates a nested DataGridCheckBoxColumn subclass as its
 * InternalColumn. That inner column builds sealed default styles from application resources when
 * it is constructed, binds its Width two-way to the parent, and produces display and editing cells
 * through GetElement. GetElement reuses or creates a UICheckBox or UIToggleButton according to the
 * style's target type, then ties IsChecked and hit testing to the parent column's bindings.
 */
namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using Zenlelio.WELVIREL.UI.Enumerations;
    using Zenlelio.WELVIREL.UI.Windows.Helpers;


    /// <summary>
    /// UITableCheckBoxColumn
    /// </summary>
    public class UITableCheckBoxColumn : UITableBoundColumn
    {
        /// <summary>
        /// IsThreeState
        /// </summary>
        public static readonly DependencyProperty IsThreeStateProperty = DependencyProperty.Register("IsThreeState", typeof(bool), typeof(UITableCheckBoxColumn), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(delegate(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((UITableCheckBoxColumn)d)[DataGridCheckBoxColumn.IsThreeStateProperty] = e.NewValue;
        })));

        /// <summary>
        /// IsThreeState
        /// </summary>
        public bool IsThreeState
        {
            get
            {
                return (bool)GetValue(IsThreeStateProperty);
            }
            set
            {
                SetValue(IsThreeStateProperty, value);
            }
        }

        /// <summary>
        /// A new key is built on each read, but ComponentResourceKey compares by type and id, so
        /// every read finds the same resource, registered under the UITableTextColumn type.
        /// </summary>
        public static ComponentResourceKey ElementStyleKey
        {
            get
            {
                return new ComponentResourceKey(typeof(UITableTextColumn), "UITableCheckBoxColumnElementStyle");
            }
        }

        public static ComponentResourceKey EditingElementStyleKey
        {
            get
            {
                return new ComponentResourceKey(typeof(UITableTextColumn), "UITableCheckBoxColumnEditingElementStyle");
            }
        }

        /// <summary>
        /// InternalColumn
        /// </summary>
        internal override DataGridColumn InternalColumn
        {
            get
            {
                // Created on the first read and kept, so every later read returns the same inner
                // column.
                return _InternalColumn ?? (_InternalColumn = new InternalCheckBoxColumn(this));
            }
        }

        /// <summary>
        /// UITableCheckBoxColumn
        /// </summary>
        public UITableCheckBoxColumn() : base()
        {
        }

        /// <summary>
        /// InternalCheckBoxColumn
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal class InternalCheckBoxColumn :
            DataGridCheckBoxColumn,
            IUITableInternalColumn
        {
            /// <summary>
            /// Sets this type's metadata defaults for ElementStyle and EditingElementStyle to the
            /// shared default styles as they stand when the type is first initialised.
            /// </summary>
            static InternalCheckBoxColumn()
            {
                ElementStyleProperty.OverrideMetadata(typeof(InternalCheckBoxColumn),
                    new FrameworkPropertyMetadata(DefaultElementStyle));

                EditingElementStyleProperty.OverrideMetadata(typeof(InternalCheckBoxColumn),
                    new FrameworkPropertyMetadata(DefaultEditingElementStyle));
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="InternalCheckBoxColumn"/> class.
            /// </summary>
            /// <param name="parent"></param>
            internal InternalCheckBoxColumn(IUITableColumn parent)
            {
                // Parent must be set before the Width binding below, which uses it as its source.
                Parent = parent;

                // Each construction rebuilds and replaces the shared default styles from the
                // current application resources.
                UpdateDefaultStyle();
                UpdateDefaultEditingStyle();

                // Two-way, so a width change made in the grid is written back to the parent
                // column, and a change on the parent resizes this column.
                BindingOperations.SetBinding(this, WidthProperty, new Binding()
                {
                    Source = Parent,
                    Path = new PropertyPath(UITableColumn.WidthProperty),
                    Mode = BindingMode.TwoWay
                });
            }

            /// <summary>
            /// Parent
            /// </summary>
            public IUITableColumn Parent { get; protected set; }

            /// <summary>
            /// DefaultElementStyle
            /// </summary>
            public static Style DefaultElementStyle { get; private set; }

            /// <summary>
            /// DefaultEditingElementStyle
            /// </summary>
            public static Style DefaultEditingElementStyle { get; private set; }

            /// <summary>
            /// LeftLabelTemplate
            /// </summary>
            public DataTemplate LeftLabelTemplate => Parent.LeftLabelTemplate;

            /// <summary>
            /// ElementStyleInt
            /// </summary>
            protected virtual Style ElementStyleInt => ElementStyle ?? DefaultElementStyle;

            /// <summary>
            /// EditingElementStyleInt
            /// </summary>
            protected virtual Style EditingElementStyleInt => EditingElementStyle ?? DefaultEditingElementStyle;

            protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
            {
                return GetElement(cell, ElementStyleInt);
            }

            protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
            {
                return GetElement(cell, EditingElementStyleInt);
            }

            /// <summary>
            /// GetElement
            /// </summary>
            /// <param name="cell"></param>
            /// <param name="style"></param>
            /// <returns></returns>
            protected virtual FrameworkElement GetElement(DataGridCell cell, Style style)
            {
                ToggleButton element;

                // Reuses the cell's existing toggle button only when a style is given and its
                // TargetType accepts that content, restyling the button in place. Otherwise the
                // style's target type picks a new element: UICheckBox or a subtype gives a
                // UICheckBox, UIToggleButton or a subtype gives a UIToggleButton, and a null style
                // or any other target throws. For example, a cell already showing a UICheckBox,
                // given a UICheckBox-targeted style, keeps that same control.
                if (null != cell && cell.Content is ToggleButton && (null != style) && style.TargetType.IsInstanceOfType(cell.Content))
                {
                    element = (ToggleButton)cell.Content;
                    element.Style = style;
                }
                else if ((null != style) && typeof(UICheckBox).IsAssignableFrom(style.TargetType))
                {
                    element = new UICheckBox() { Style = style };
                }
                else if ((null != style) && typeof(UIToggleButton).IsAssignableFrom(style.TargetType))
                {
                    element = new UIToggleButton() { Style = style };
                }
                else
                {
                    throw new Exception("Not supported style type");
                }

                element.IsThreeState = IsThreeState;

                var container = Parent as UITableBoundColumn;

                // When the parent is a bound column with an IsCellReadOnly binding, that binding
                // is wrapped in a MultiBinding with the LogicalOr converter and the "negate"
                // parameter and applied to IsHitTestVisible, so whether the element takes clicks
                // follows the read-only state.
                if (null != container?.IsCellReadOnly)
                {
                    var binding = new MultiBinding();
                    binding.Bindings.Add(container.IsCellReadOnly);
                    binding.Converter = LogicalOr.Instance;
                    binding.ConverterParameter = "negate";
                    container.ApplyBinding(element, UIElement.IsHitTestVisibleProperty, binding);
                }

                // Binds IsChecked to the parent's Binding, or clears it when that is null; nothing
                // is bound if the parent isn't a UITableBoundColumn.
                container?.ApplyBinding(element, ToggleButton.IsCheckedProperty);

                var t = (ApplicationResources.Instance.ActiveThemeType);

                // Under the Orange theme the control gets a left margin of 3.
                if (t == EUITheme.Orange)
                {
                    element.Margin = new Thickness(3, 0, 0, 0);
                }

                return element;
            }

            /// <summary>
            /// UpdateDefaultStyle
            /// </summary>
            private static void UpdateDefaultStyle()
            {
                // The new style targets UICheckBox and is based on the resource found under
                // ElementStyleKey, or on nothing if no such resource exists.
                var style = new Style(typeof(UICheckBox), (Application.Current.TryFindResource(ElementStyleKey) as Style));

                UITableColumn.ApplyAutomationId(ref style);

                DefaultElementStyle = style;
                // Sealed only after ApplyAutomationId has had its chance to change it, because a
                // sealed style can no longer be modified.
                DefaultElementStyle.Seal();
            }

            /// <summary>
            /// UpdateDefaultEditingStyle
            /// </summary>
            private static void UpdateDefaultEditingStyle()
            {
                // Same steps as UpdateDefaultStyle, using the resource under
                // EditingElementStyleKey.
                var style = new Style(typeof(UICheckBox), (Application.Current.TryFindResource(EditingElementStyleKey) as Style));
                UITableColumn.ApplyAutomationId(ref style);

                DefaultEditingElementStyle = style;
                DefaultEditingElementStyle.Seal();
            }
        }
    }
}
