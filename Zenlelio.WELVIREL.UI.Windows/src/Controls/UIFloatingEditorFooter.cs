/*
 * Hosts a templated UIToolBar and hands it to the UIBaseItemsSourceControl base as the items
 * container. Initialize resolves PART_ToolBar before the base initialization runs, and Release
 * lets the base run first before dropping the reference. The sealed accessors give the base the
 * toolbar, its Items and its ItemsSource, ItemTemplate and ItemTemplateSelector properties.
 * FooterOrientation is a separate layout property that affects arrange.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    [TemplatePart(Name = TOOL_BAR_NAME, Type = typeof(UIToolBar))]
    public class UIFloatingEditorFooter : UIBaseItemsSourceControl<UIToolBar, IEnumerable<IUIToolBarItem>>
    {
        #region Fields

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected internal const string TOOL_BAR_NAME = "PART_ToolBar";

        private UIToolBar _ToolBar;

        #endregion Fields

        #region Constructors

        static UIFloatingEditorFooter()
        {
            #region Dependency Properties

            FooterOrientationProperty = DependencyProperty.Register(
                name: nameof(FooterOrientation),
                propertyType: typeof(Orientation),
                ownerType: typeof(UIFloatingEditorFooter),
                typeMetadata: new FrameworkPropertyMetadata(
                    defaultValue: Orientation.Horizontal,
                    flags: FrameworkPropertyMetadataOptions.AffectsArrange));

            #endregion Dependency Properties

            DefaultStyleKeyProperty.OverrideMetadata(typeof(UIFloatingEditorFooter), new FrameworkPropertyMetadata(typeof(UIFloatingEditorFooter)));
        }

        #endregion Constructors

        #region DependencyProperty Members

        public static readonly DependencyProperty FooterOrientationProperty;

        public Orientation FooterOrientation
        {
            get { return (Orientation)GetValue(FooterOrientationProperty); }
            set { SetValue(FooterOrientationProperty, value); }
        }

        #endregion DependencyProperty Members

        #region Methods

        protected override void Initialize()
        {
            // The part is looked up only once and kept until Release, so repeated Initialize calls
            // reuse the same toolbar.
            if (_ToolBar == null)
                _ToolBar = GetTemplateChild<UIToolBar>(TOOL_BAR_NAME);

            // Runs after _ToolBar is assigned, so the sealed accessors below return the toolbar
            // during base initialization.
            base.Initialize();
        }

        protected override void Release()
        {
            // The base runs while _ToolBar is still set, so it can still reach the toolbar through
            // the accessors before the reference is cleared.
            base.Release();

            _ToolBar = null;
        }

        protected override sealed UIToolBar GetItemsContainer() => _ToolBar;

        /// <summary>
        /// Returns null when no toolbar has been resolved or after Release.
        /// </summary>
        protected override sealed IList GetItemsContainerItems() => _ToolBar?.Items;

        protected override sealed DependencyProperty GetItemsContainerItemsSource() => UIToolBar.ItemsSourceProperty;

        protected override sealed DependencyProperty GetItemsContainerItemTemplate() => UIToolBar.ItemTemplateProperty;

        protected override sealed DependencyProperty GetItemsContainerItemTemplateSelector() => UIToolBar.ItemTemplateSelectorProperty;

        #endregion Methods

        #region Enums

        #region LayerDefault
        public enum LayerDefault
        {
            Bg = 0
        }

        #endregion LayerDefault

        #region Spacing
        public enum Spacing
        {
            Margin,
            Width,
            ToolbarMargin,
            ToolbarMarginVertical
        }
        #endregion Spacing

        #endregion Enums
    }
}
