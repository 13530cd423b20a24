
/*
 * Builds three fixed palettes of solid-color brush items for color chooser controls. Each entry is
 * a UIGradientChooserBrushItem whose Brush is a UISolidColorBrushData made from a UIColorData,
 * with 1 as its second argument. The UIColorData comes from an EUIColors value, from one of the
 * local hex constants, or from UIColorData.Transparent. Each static property is built once and
 * wrapped in a ReadOnlyCollection, so the entry list cannot be changed through it. The items
 * themselves are still mutable view models, though. Every consumer of a palette sees the same item
 * objects, so setting IsChecked or IsEnabled on one item shows up wherever that palette is bound.
 */
using Zenlelio.WELVIREL.UI.Enumerations;

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// Represents available helpers for UI color chooser controls.
    /// </summary>
    public static class UIColorChooserHelpers
    {
        #region Colors

        // standard colors
        private const string _SC_Y = "#FFFDB700";
        /// <summary>
        /// _SC_Y, _SC_O and _SC_R are used only by DefaultStandardItems, as its third to fifth
        /// entries. DefaultStandardItemsTransparent fills the same positions from
        /// EUIColors.SC_Y_100, SC_O_100 and SC_R_100 instead, so editing these constants changes
        /// only the first palette.
        /// </summary>
        private const string _SC_O = "#FFFF824B";
        /// <summary>
        /// Every constant here uses the eight-hex-digit form with FF as its leading pair. Because
        /// they are const, their values are inlined at compile time. That means the order of these
        /// declarations relative to the static property initializers below has no effect.
        /// </summary>
        private const string _SC_R = "#FFF54B4B";

        // additional colors
        private const string _AC_B = "#FF0076B2";
        /// <summary>
        /// The _AC_ constants appear only in the fourth and last block of DefaultAdvancedItems.
        /// They fill its first seven slots in declaration order, and GS_95 fills the eighth.
        /// </summary>
        private const string _AC_G = "#FF209772";
        /// <summary>
        /// DefaultAdvancedItems holds 32 entries in four blocks of eight, and each block keeps the
        /// same letter order: B, G, L, Y, O, R, P, then a grayscale entry. The first three blocks
        /// use the EUIColors _90, _100 and _110 variants with GS_40, GS_60 and GS_80. The fourth
        /// block uses these constants with GS_95. A control that lays the entries out eight per row
        /// depends on this count and order, so adding or removing one entry shifts every later
        /// position.
        /// </summary>
        private const string _AC_L = "#FF81B120";
        private const string _AC_Y = "#FFD69F10";
        private const string _AC_O = "#FFC6592A";
        private const string _AC_R = "#FFB73131";
        /// <summary>
        /// Reordering these declarations changes nothing. Only the order of the array entries that
        /// use them decides where each color appears in DefaultAdvancedItems.
        /// </summary>
        private const string _AC_P = "#FFE21897";
        #endregion

        #region Public Properties

        /// <summary>
        /// Returns <see cref="IUIGradientChooserBrushItem"/>'s items of standard colors.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<IUIGradientChooserBrushItem> DefaultStandardItems { get; } = new System.Collections.ObjectModel.ReadOnlyCollection<IUIGradientChooserBrushItem>(
            new IUIGradientChooserBrushItem[] {
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.PB_80), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.AC_CG_100), 1)},
                new UIGradientChooserBrushItem{ Brush = new UISolidColorBrushData( new UIColorData(_SC_Y), 1)},
                new UIGradientChooserBrushItem{ Brush = new UISolidColorBrushData( new UIColorData(_SC_O), 1)},
                new UIGradientChooserBrushItem{ Brush = new UISolidColorBrushData( new UIColorData(_SC_R), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.AC_PU_90), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.AC_V_90), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.GS_85), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.GS_100), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.GS_120), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.GS_10), 1)},
            });

        /// <summary>
        /// Returns <see cref="IUIGradientChooserBrushItem"/>'s items of standard colors with trasparent colors included.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<IUIGradientChooserBrushItem> DefaultStandardItemsTransparent { get; } = new System.Collections.ObjectModel.ReadOnlyCollection<IUIGradientChooserBrushItem>(
            new IUIGradientChooserBrushItem[] {
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.SC_B_100), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.AC_CG_100), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.SC_Y_100), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.SC_O_100), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.SC_R_100), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.SC_P_100), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.AC_PU_90), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.GS_85), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.GS_100), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.GS_120), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.GS_10), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( UIColorData.Transparent, 1)},
            });

        /// <summary>
        /// Returns <see cref="IUIGradientChooserBrushItem"/>'s items of advanced colors.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<IUIGradientChooserBrushItem> DefaultAdvancedItems { get; } = new System.Collections.ObjectModel.ReadOnlyCollection<IUIGradientChooserBrushItem>(
            new IUIGradientChooserBrushItem[] {

                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.SC_B_90), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.SC_G_90), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.AC_L_90), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.SC_Y_90), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.SC_O_90), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.SC_R_90), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.SC_P_90), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.GS_40), 1)},

                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.SC_B_100), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.SC_G_100), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.AC_L_100), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.SC_Y_100), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.SC_O_100), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.SC_R_100), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.SC_P_100), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.GS_60), 1)},

                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.SC_B_110), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.SC_G_110), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.AC_L_110), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.SC_Y_110), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.SC_O_110), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.SC_R_110), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.SC_P_110), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.GS_80), 1)},

                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(_AC_B), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(_AC_G), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(_AC_L), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(_AC_Y), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(_AC_O), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(_AC_R), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(_AC_P), 1)},
                new UIGradientChooserBrushItem { Brush = new UISolidColorBrushData( new UIColorData(EUIColors.GS_95), 1)},
            });

        #endregion
    }
}
