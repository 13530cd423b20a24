using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// The template must contain a UIToolBar named PART_ToolBar; without it the items container is
    /// null and items have no host.
    /// </summary>
    [TemplatePart(Name = TOOLBAR_NAME, Type = typeof(UIToolBar))]
    public class UIRibbonBar
        : UIBaseItemsSourceControl<UIToolBar, IEnumerable<IUIRibbonBarTopLevelGroupItem>>
    {
        /// <summary>
        /// ItemDataTemplateSelector class.
        /// </summary>
        private class ItemDataTemplateSelector
            : UIToolBar.ItemDataTemplateSelector
        {
            /// <summary>
            /// Only these item interfaces get a template of their own from the selector.
            /// </summary>
            private static readonly Type[] _TemplatedTypes = new Type[]
            {
                typeof(IUIToolBarDropDownStatusItem),
                typeof(IUIToolBarToggleButtonItem),
                typeof(IUIRibbonBarTopLevelGroupItem),
                typeof(IUIRibbonBarGroupItem)
            };

            /// <summary>
            /// The mode is fixed to the default toolbar mode, so the ribbon never switches
            /// templates by toolbar mode.
            /// </summary>
            public ItemDataTemplateSelector(Func<Object, Object> tryFindResource)
                : base(
                      tryFindResource,
                      () => EUIToolBarMode.Default,
                      _TemplatedTypes, null) { }
        }

        #region layer enumerations

        /// <summary>
        /// Defines height layers managed by the <see cref="ApplicationResources"/>.
        /// </summary>
        public enum SpacingDefault
        {
            /// <summary>
            /// Defines the group padding.
            /// </summary>
            GroupPadding = 0,

            /// <summary>
            /// Defines the ribbon bar height.
            /// </summary>
            Height = 1,

            /// <summary>
            /// Defines the ribbon bar height if only one item need to be shown.
            /// </summary>
            HeightSingleItem = 2
        }

        /// <summary>
        /// Defines fill layers managed by the <see cref="ApplicationResources"/>.
        /// </summary>
        public enum LayerDefault
        {
            /// <summary>
            /// Defines the background fill operation of inner parts of the background shape.
            /// </summary>
            BgFill = 0,

            /// <summary>
            /// Defines the background stroke layer.
            /// </summary>
            BgStroke = 1,
            
            /// <summary>
            /// Defines the label text operation of inner parts of the <see cref="UIRibbonBar"/> class.
            /// </summary>
            Txt = 2,

            /// <summary>
            /// Defines the sign operation of inner parts of the <see cref="UIRibbonBar"/> class.
            /// </summary>
            Icn = 3
        }

        /// <summary>
        /// Defines fill layers managed by the <see cref="ApplicationResources"/>
        /// for the active state.
        /// </summary>
        public enum LayerActive
        {
            /// <summary>
            /// Defines the background fill operation of inner parts of the background shape.
            /// </summary>
            BgFill = 0,

            /// <summary>
            /// Defines the label text operation of inner parts of the <see cref="UIRibbonBar"/> class.
            /// </summary>
            Txt = 1
        }

        #endregion layer enumerations

        #region public part names

        /// <summary>
        /// <see cref="UIToolBar"/> control name.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal const string TOOLBAR_NAME = "PART_ToolBar";

        #endregion public part names

        #region private types

        /// <summary>
        /// Visual tool bar element.
        /// </summary>
        private UIToolBar _ToolBar;

        #endregion private types

        #region constructor

        /// <summary>
        /// Initializes the <see cref="UIRibbonBar"/> type.
        /// </summary>
        static UIRibbonBar()
        {
            // The default style key points at this type, so its own template supplies
            // PART_ToolBar.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(UIRibbonBar),
                new FrameworkPropertyMetadata(typeof(UIRibbonBar)));
        }
        #endregion constructor

        #region base overridings

        /// <summary>
        /// Releases all referenced instances.
        /// </summary>
        protected override void Release()
        {
            if (_ToolBar != null)
            {
                // The bindings placed on the inner toolbar are cleared before the base release so
                // the toolbar no longer holds onto this control.
                BindingOperations.ClearBinding(_ToolBar, UISettings.Variable1Property);
                BindingOperations.ClearBinding(_ToolBar, UIBaseItemsSourceControl<System.Windows.Controls.ItemsControl, IEnumerable<IUIToolBarItem>>.ItemTemplateSelectorProperty);
            }
            // The base release runs even when no toolbar was ever applied.
            base.Release();
        }

        /// <summary>
        /// Returns null until the template has been applied.
        /// </summary>
        protected override UIToolBar GetItemsContainer() { return _ToolBar; }

        /// <summary>
        /// The null-conditional keeps this null rather than throwing before the template exists.
        /// </summary>
        protected override IList GetItemsContainerItems() { return _ToolBar?.Items; }

        /// <summary>
        /// The properties are those declared on the generic base closed over ItemsControl, because
        /// the inner toolbar registers them there and not on this type.
        /// </summary>
        protected override DependencyProperty GetItemsContainerItemsSource() { return UIBaseItemsSourceControl<System.Windows.Controls.ItemsControl, IEnumerable<IUIToolBarItem>>.ItemsSourceProperty; }

        protected override DependencyProperty GetItemsContainerItemTemplate() { return UIBaseItemsSourceControl<System.Windows.Controls.ItemsControl, IEnumerable<IUIToolBarItem>>.ItemTemplateProperty; }

        protected override DependencyProperty GetItemsContainerItemTemplateSelector() { return UIBaseItemsSourceControl<System.Windows.Controls.ItemsControl, IEnumerable<IUIToolBarItem>>.ItemTemplateSelectorProperty; }
        #endregion base overridings
    }
}
