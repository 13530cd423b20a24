using System.ComponentModel;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows
{
    /// <summary>
    /// UI Common Layers namespace
    /// </summary>
    public static class UICommonLayers
    {
        /// <summary>
        /// The layer keys.
        /// </summary>
        public enum Layer
        {
            /// <summary>
            /// The main area background.
            /// </summary>
            MainAreaBackground,

            /// <summary>
            /// The 3DCad Viewport background.
            /// </summary>
            MainArea3DCADBackground,

            /// <summary>
            /// The 2DCad Viewport background.
            /// </summary>
            MainArea2DCADBackground,

            /// <summary>
            /// The 3DCad Viewport rendered.
            /// </summary>
            MainArea3DCAD,

            /// <summary>
            /// The 2DCad Viewport rendered.
            /// </summary>
            MainArea2DCAD,

            /// <summary>
            /// The STL Viewport rendered (which one).
            /// </summary>
            MainAreaSTL,

            /// <summary>
            /// The Pointcloud Viewport rendered.
            /// </summary>
            MainAreaPointcloud,

            /// <summary>
            /// The Voxel Viewport rendered.
            /// </summary>
            MainAreaVoxel,

            /// <summary>
            /// The Application Background Color.
            /// </summary>
            BackstageAreaBackground,

            /// <summary>
            /// Editor Background Color.
            /// </summary>
            EditorBackground,

            /// <summary>
            /// Dialog Background.
            /// </summary>
            DialogBackground,

            /// <summary>
            /// Application Color Areas Border Brush.
            /// </summary>
            AreasBorderBrush,

            /// <summary>
            /// Color of the foreground text and icon of the menu item and the quick access toolbar item when the mouse is above it.
            /// </summary>
            ApplicationMenuItemActiveBackground,
        }

        /// <summary>
        /// The layer (still work in progress, value has still changed or is new added) active keys.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public enum LayerActive
        {
            /// <summary>
            /// Color of elevation for being in focus (typically a higher contrast than DividerS.BgStroke)
            /// </summary>
            Highlight,

            /// <summary>
            /// Background fill for H1, e.g. form fields.
            /// </summary>
            H1BgFill,

            /// <summary>
            /// Background fill for H2, e.g. panels raised one level (e.g tab page).
            /// </summary>
            H2BgFill,

            /// <summary>
            /// Background fill for H3, e.g. dialog.
            /// </summary>
            H3BgFill,

            /// <summary>
            /// Background fill for H4, e.g. tooltip.
            /// </summary>
            H4BgFill,

            /// <summary>
            /// Moderate contrast text.
            /// </summary>
            TxtModerate,

            /// <summary>
            /// Moderate contrast icon.
            /// </summary>
            IcnFgModerate,

            /// <summary>
            /// Background fill of actionable controls (e.g. button, toggle, combo box) on H3 bg.
            /// </summary>
            ActionControlsH3BgFill,

            /// <summary>
            /// Border of actionable controls (e.g. button, toggle, combo box) on H3 bg.
            /// </summary>
            ActionControlsH3BgStroke,

            /// <summary>
            /// Foreground of actionable controls (e.g. button, toggle, combo box) on H3 bg.
            /// </summary>
            ActionControlsFg,

            /// <summary>
            /// Foreground of actionable controls (e.g. button, toggle, combo box) on H3 bg.
            /// </summary>
            ActionControlsFgIcn,

            /// <summary>
            /// Background of list items (e.g. list displayed in panel, context menu, dropdown).
            /// </summary>
            ListItemH1BgFill,

            /// <summary>
            /// Border of list items (e.g. list displayed in panel, context menu, dropdown).
            /// </summary>
            ListItemH1BgStroke,

            /// <summary>
            /// Background of list items (e.g. list displayed in panel, context menu, dropdown).
            /// </summary>
            ListItemH2BgFill,

            /// <summary>
            /// Border of list items (e.g. list displayed in panel, context menu, dropdown).
            /// </summary>
            ListItemH2BgStroke,

            /// <summary>
            /// Foreground of list items (e.g. list displayed in panel, context menu, dropdown).
            /// </summary>
            ListItemFg,

            /// <summary>
            /// Foreground of list items (e.g. list displayed in panel, context menu, dropdown).
            /// </summary>
            ListItemFgIcn,

            /// <summary>
            /// Background of drop down list items (e.g. in combo box, menu button, drop down button).
            /// </summary>
            DropDownListItemBgFill,

            /// <summary>
            /// Border of drop down list items (e.g. in combo box, menu button, drop down button).
            /// </summary>
            DropDownListItemBgStroke,

            /// <summary>
            /// Foreground of drop down list items (e.g. in combo box, menu button, drop down button).
            /// </summary>
            DropDownListItemFg,

            /// <summary>
            /// Foreground of drop down list items (e.g. in combo box, menu button, drop down button).
            /// </summary>
            DropDownListItemFgIcn,

            /// <summary>
            /// Background color of small box in H1.
            /// </summary>
            BoxH1BgFill,

            /// <summary>
            /// Background color of small box in H2.
            /// </summary>
            BoxH2BgFill,

            /// <summary>
            /// Border color of small box in H1.
            /// </summary>
            BoxH1BgStroke,

            /// <summary>
            /// Border color of small box in H2.
            /// </summary>
            BoxH2BgStroke,

            /// <summary>
            /// Bubble fill.
            /// </summary>
            BubbleFill,

            /// <summary>
            /// Bubble stroke.
            /// </summary>
            BubbleStroke,
        }

        /// <summary>
        /// The layer (still work in progress, value has still changed or is new added) active keys.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public enum LayerActivePrimary
        {
            /// <summary>
            /// Color of elevation for being in focus (typically a higher contrast than DividerS.BgStroke)
            /// </summary>
            Highlight,

            /// <summary>
            /// Background fill for H1, e.g. form fields.
            /// </summary>
            H1BgFill,

            /// <summary>
            /// Background fill for H2, e.g. panels raised one level (e.g tab page).
            /// </summary>
            H2BgFill,

            /// <summary>
            /// Highlight text.
            /// </summary>
            TxtHighlight,

            /// <summary>
            /// Highlight icon.
            /// </summary>
            IcnFgHighlight,

            /// <summary>
            /// Background fill of actionable controls (e.g. button, toggle, combo box) on H3 bg.
            /// </summary>
            ActionControlsH3BgFill,

            /// <summary>
            /// Border of actionable controls (e.g. button, toggle, combo box) on H3 bg.
            /// </summary>
            ActionControlsH3BgStroke,

            /// <summary>
            /// Foreground of actionable controls (e.g. button, toggle, combo box) on H3 bg.
            /// </summary>
            ActionControlsFg,

            /// <summary>
            /// Foreground of actionable controls (e.g. button, toggle, combo box) on H3 bg.
            /// </summary>
            ActionControlsFgIcn,

            /// <summary>
            /// Background of list items (e.g. list displayed in panel, context menu, dropdown).
            /// </summary>
            ListItemH1BgFill,

            /// <summary>
            /// Border of list items (e.g. list displayed in panel, context menu, dropdown).
            /// </summary>
            ListItemH1BgStroke,

            /// <summary>
            /// Background of list items (e.g. list displayed in panel, context menu, dropdown).
            /// </summary>
            ListItemH2BgFill,

            /// <summary>
            /// Border of list items (e.g. list displayed in panel, context menu, dropdown).
            /// </summary>
            ListItemH2BgStroke,

            /// <summary>
            /// Foreground of list items (e.g. list displayed in panel, context menu, dropdown).
            /// </summary>
            ListItemFg,

            /// <summary>
            /// Foreground of list items (e.g. list displayed in panel, context menu, dropdown).
            /// </summary>
            ListItemFgIcn,

            /// <summary>
            /// Background of drop down list items (e.g. in combo box, menu button, drop down button).
            /// </summary>
            DropDownListItemBgFill,

            /// <summary>
            /// Border of drop down list items (e.g. in combo box, menu button, drop down button).
            /// </summary>
            DropDownListItemBgStroke,

            /// <summary>
            /// Foreground of drop down list items (e.g. in combo box, menu button, drop down button).
            /// </summary>
            DropDownListItemFg,

            /// <summary>
            /// Foreground of drop down list items (e.g. in combo box, menu button, drop down button).
            /// </summary>
            DropDownListItemFgIcn,

            /// <summary>
            /// Bubble fill.
            /// </summary>
            BubbleFill,
        }

        /// <summary>
        /// The layer (still work in progress, value has still changed or is new added) default keys.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public enum LayerDefault
        {
            /// <summary>
            /// Background fill for H1, e.g. form fields.
            /// </summary>
            H1BgFill,

            /// <summary>
            /// Background fill for H2, e.g. panels raised one level (e.g tab page).
            /// </summary>
            H2BgFill,

            /// <summary>
            /// Background fill for H3, e.g. dialog.
            /// </summary>
            H3BgFill,

            /// <summary>
            /// Background fill for H4, e.g. tooltip.
            /// </summary>
            H4BgFill,

            /// <summary>
            /// High contrast text, e.g. headers.
            /// </summary>
            TxtHighlight,

            /// <summary>
            /// Moderate contrast text.
            /// </summary>
            TxtModerate,

            /// <summary>
            /// Muted contrast text.
            /// </summary>
            TxtMuted,

            /// <summary>
            /// Label text.
            /// </summary>
            TxtLabel,

            /// <summary>
            /// Moderate contrast icon.
            /// </summary>
            IcnFgModerate,

            /// <summary>
            /// Muted contrast icon.
            /// </summary>
            IcnFgMuted,

            /// <summary>
            /// Subtle contrast icon.
            /// </summary>
            IcnFgSubtle,

            /// <summary>
            /// High contrast icon for no focused.
            /// </summary>
            IcnFgDefault,

            /// <summary>
            /// High contrast icon.
            /// </summary>
            IcnFgHighlight,

            /// <summary>
            /// Background fill of actionable controls (e.g. button, toggle, combo box) on H3 bg.
            /// </summary>
            ActionControlsH3BgFill,

            /// <summary>
            /// Border of actionable controls (e.g. button, toggle, combo box) on H3 bg.
            /// </summary>
            ActionControlsH3BgStroke,

            /// <summary>
            /// Foreground of actionable controls (e.g. button, toggle, combo box) on H3 bg.
            /// </summary>
            ActionControlsFg,

            /// <summary>
            /// Foreground of actionable controls (e.g. button, toggle, combo box) on H3 bg.
            /// </summary>
            ActionControlsFgIcn,

            /// <summary>
            /// Border color of small divider.
            /// </summary>
            DividerSBgStroke,

            /// <summary>
            /// Border color of large divider.
            /// </summary>
            DividerLBgStroke,

            /// <summary>
            /// Background of list items (e.g. list displayed in panel, context menu, dropdown).
            /// </summary>
            ListItemH1BgFill,

            /// <summary>
            /// Border of list items (e.g. list displayed in panel, context menu, dropdown).
            /// </summary>
            ListItemH1BgStroke,

            /// <summary>
            /// Background of list items (e.g. list displayed in panel, context menu, dropdown).
            /// </summary>
            ListItemH2BgFill,

            /// <summary>
            /// Border of list items (e.g. list displayed in panel, context menu, dropdown).
            /// </summary>
            ListItemH2BgStroke,

            /// <summary>
            /// Foreground of list items (e.g. list displayed in panel, context menu, dropdown).
            /// </summary>
            ListItemFg,

            /// <summary>
            /// Foreground of list items (e.g. list displayed in panel, context menu, dropdown).
            /// </summary>
            ListItemFgIcn,

            /// <summary>
            /// Background of drop down list items (e.g. in combo box, menu button, drop down button).
            /// </summary>
            DropDownListItemBgFill,

            /// <summary>
            /// Border of drop down list items (e.g. in combo box, menu button, drop down button).
            /// </summary>
            DropDownListItemBgStroke,

            /// <summary>
            /// Foreground of drop down list items (e.g. in combo box, menu button, drop down button).
            /// </summary>
            DropDownListItemFg,

            /// <summary>
            /// Foreground of drop down list items (e.g. in combo box, menu button, drop down button).
            /// </summary>
            DropDownListItemFgIcn,

            /// <summary>
            /// Background color of dialog button in H1.
            /// </summary>
            DialogButtonH1BgFill,

            /// <summary>
            /// Border color of dialog button in H1.
            /// </summary>
            DialogButtonH1BgStroke,

            /// <summary>
            /// Background color of small box in H1.
            /// </summary>
            BoxH1BgFill,

            /// <summary>
            /// Background color of small box in H2.
            /// </summary>
            BoxH2BgFill,

            /// <summary>
            /// Background color of validation.
            /// </summary>
            ValidationFill,

            /// <summary>
            /// Border color of validation.
            /// </summary>
            ValidationStroke,

            /// <summary>
            /// Text color of validation.
            /// </summary>
            ValidationTxt,

            /// <summary>
            /// Tile Bg Fill.
            /// </summary>
            TileBgFill,

            /// <summary>
            /// Tile Bg Stroke.
            /// </summary>
            TileBgStroke,

            /// <summary>
            /// Tile Title Txt.
            /// </summary>
            TileTxtTitle,

            /// <summary>
            /// Tile Description Txt.
            /// </summary>
            TileTxtDescription,

            /// <summary>
            /// Custom Icon color 1.
            /// </summary>
            IconLooseMuted,

            /// <summary>
            /// Custom Icon color 2.
            /// </summary>
            IconLooseModerate,

            /// <summary>
            /// Custom Icon color 3.
            /// </summary>
            IconLooseHighlight,

            /// <summary>
            /// Tool bar fill.
            /// </summary>
            ToolBarBgFill,

            /// <summary>
            /// Tool bar stroke.
            /// </summary>
            ToolBarBgStroke,

            /// <summary>
            /// Dim.
            /// </summary>
            Dim,

            /// <summary>
            /// Bubble fill.
            /// </summary>
            BubbleFill,

            /// <summary>
            /// Bubble stroke.
            /// </summary>
            BubbleStroke,

            /// <summary>
            /// Custom Highlight 1
            /// </summary>
            HlCustom,

            /// <summary>
            /// Highlight color info
            /// </summary>
            HlInfo,

            /// <summary>
            /// Highlight color warning
            /// </summary>
            HlWng,

            /// <summary>
            /// Highlight color error
            /// </summary>
            HlErr,

            /// <summary>
            /// Highlight color success
            /// </summary>
            HlSuccess,

            /// <summary>
            /// Highlight color question
            /// </summary>
            HlQuestion,
        }

        /// <summary>
        /// The layer (still work in progress, value has still changed or is new added) highlight keys.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public enum LayerHighlight
        {
            /// <summary>
            /// Highlight color for element not interactive (marked, focused...)
            /// </summary>
            Highlight,

            /// <summary>
            /// Highlight color for element that are mandatory in a process flow (next steps, primary actions of a dialog).
            /// </summary>
            PrimaryHighlight,
        }

		/// <summary>
		/// The layer spacing keys.
		/// </summary>
		public enum Spacing
        {
            /// <summary>
            /// The Spacing of the main border in the application
            /// </summary>
            MainMargin,
            /// <summary>
            /// The height of an element in the main menu.
            /// </summary>
            MainHeight,
            /// <summary>
            /// Color Application Areas Border Thickness.
            /// </summary>
            AreasBorderThickness,
            /// <summary>
            /// Color Application Areas Padding.
            /// </summary>
            AreasPadding,
            /// <summary>
            /// Color Application Areas Padding Minus MainMargin.
            /// </summary>
            AreasPaddingMinusMainMargin,
			/// <summary>
			/// Common spacing value for settings margins and padding.
			/// </summary>
			Settings
		}

        /// <summary>
        /// The spacing Row keys.
        /// </summary>
        public enum SpacingRowHeight
        {
            /// <summary>
            /// The value for spacing it the "x small" size variant.
            /// </summary>
            XS,

            /// <summary>
            /// The value for spacing it the "small" size variant.
            /// </summary>
            S,

            /// <summary>
            /// The value for spacing it the "medium" size variant.
            /// </summary>
            M,

            /// <summary>
            /// The value for spacing it the "large" size variant.
            /// </summary>
            L,

            /// <summary>
            /// The value for spacing it the "x large" size variant.
            /// </summary>
            XL
        }
    }
}
