/*
 * Exposes a fixed palette of WPF colors as static read-only properties, each backed by a nullable
 * field that caches the value fetched from UIColorsHelpers.GetAsColor for the EUIColors member of
 * the same name. A property read checks its field first, calls the helper only while the field is
 * null, then stores the result and returns its Value. Reset sets every field back to null, so the
 * next read of any property fetches again through the helper. Nothing is fetched until a property
 * is read, and the fields are the only state the class holds.
 */
namespace Zenlelio.WELVIREL.UI.Windows
{
    /// <summary>
    /// The class is static, so the cache lives as long as the application domain and every caller
    /// shares it; there is no instance to create or dispose. Adding a color takes three matching
    /// edits: a nullable field, a null assignment in Reset, and a property that passes the
    /// EUIColors member of the same name. If the Reset line is left out, that one color keeps its
    /// first fetched value after a Reset while every other color is fetched again.
    /// </summary>
    public static class UIColors
    {
        #region Private Fields

        /// <summary>
        /// Each field is the cache slot for the property with the same name minus the leading
        /// underscore. Null means the color has not been fetched yet or was cleared by Reset; a
        /// non-null value is handed back unchanged on every later read. The nullable type lets the
        /// getters tell an empty slot apart from a fetched color, because a plain Color field
        /// always holds some color and could not mark a slot as empty.
        /// </summary>
        private static System.Windows.Media.Color? _cad_grey_01;
        private static System.Windows.Media.Color? _cad_grey_02;
        private static System.Windows.Media.Color? _cad_grey_03;
        private static System.Windows.Media.Color? _cad_grey_04;
        private static System.Windows.Media.Color? _cad_grey_05;
        private static System.Windows.Media.Color? _cad_grey_06;
        private static System.Windows.Media.Color? _cad_grey_07;
        private static System.Windows.Media.Color? _cad_grey_08;
        private static System.Windows.Media.Color? _cad_grey_09;
        private static System.Windows.Media.Color? _cad_grey_10;
        private static System.Windows.Media.Color? _cad_grey_11;
        private static System.Windows.Media.Color? _cad_grey_12;
        private static System.Windows.Media.Color? _cad_grey_13;
        private static System.Windows.Media.Color? _cad_grey_14;
        private static System.Windows.Media.Color? _cad_grey_15;
        private static System.Windows.Media.Color? _cad_grey_16;
        private static System.Windows.Media.Color? _cad_grey_17;
        private static System.Windows.Media.Color? _cad_grey_18;
        private static System.Windows.Media.Color? _cad_grey_19;
        private static System.Windows.Media.Color? _cad_grey_20;
        private static System.Windows.Media.Color? _cad_grey_21;
        /// <summary>
        /// The single named cad_ slots start here. They follow the same null-until-read rule as the
        /// grey slots above and are cleared in the same Reset pass. Each slot is independent, so
        /// declaring them in a different order changes nothing.
        /// </summary>
        private static System.Windows.Media.Color? _cad_yellow_01;
        private static System.Windows.Media.Color? _cad_blue_01;
        private static System.Windows.Media.Color? _cad_blue_02;
        private static System.Windows.Media.Color? _cad_blue_03;
        private static System.Windows.Media.Color? _cad_green_01;
        private static System.Windows.Media.Color? _cad_green_02;
        private static System.Windows.Media.Color? _cad_red_01;
        private static System.Windows.Media.Color? _cad_red_02;
        private static System.Windows.Media.Color? _cad_purple_01;
        private static System.Windows.Media.Color? _cad_greyblue_01;
        /// <summary>
        /// The GS_ slots run from 130 down to 10 in uneven steps. The numbers exist only in the
        /// names: this class never reads, compares or computes with them. Adding a step in between
        /// therefore needs no arithmetic, only the three matching edits.
        /// </summary>
        private static System.Windows.Media.Color? _GS_130;
        private static System.Windows.Media.Color? _GS_120;
        private static System.Windows.Media.Color? _GS_115;
        private static System.Windows.Media.Color? _GS_110;
        private static System.Windows.Media.Color? _GS_105;
        private static System.Windows.Media.Color? _GS_100;
        private static System.Windows.Media.Color? _GS_95;
        private static System.Windows.Media.Color? _GS_90;
        private static System.Windows.Media.Color? _GS_85;
        private static System.Windows.Media.Color? _GS_80;
        private static System.Windows.Media.Color? _GS_70;
        private static System.Windows.Media.Color? _GS_60;
        private static System.Windows.Media.Color? _GS_50;
        private static System.Windows.Media.Color? _GS_40;
        private static System.Windows.Media.Color? _GS_35;
        private static System.Windows.Media.Color? _GS_30;
        private static System.Windows.Media.Color? _GS_20;
        private static System.Windows.Media.Color? _GS_10;
        /// <summary>
        /// Seven PB_ slots, named from 120 down to 60 in steps of 10. As with GS_, the numbers are
        /// part of the names and carry no value the code uses.
        /// </summary>
        private static System.Windows.Media.Color? _PB_120;
        private static System.Windows.Media.Color? _PB_110;
        private static System.Windows.Media.Color? _PB_100;
        private static System.Windows.Media.Color? _PB_90;
        private static System.Windows.Media.Color? _PB_80;
        private static System.Windows.Media.Color? _PB_70;
        private static System.Windows.Media.Color? _PB_60;
        /// <summary>
        /// The SC_ slots come in groups of three for each middle letter, ordered 110, 100, 90
        /// within each group. Nothing depends on this order, because each field is used only by its
        /// own getter and by Reset.
        /// </summary>
        private static System.Windows.Media.Color? _SC_R_110;
        private static System.Windows.Media.Color? _SC_R_100;
        private static System.Windows.Media.Color? _SC_R_90;
        private static System.Windows.Media.Color? _SC_P_110;
        private static System.Windows.Media.Color? _SC_P_100;
        private static System.Windows.Media.Color? _SC_P_90;
        private static System.Windows.Media.Color? _SC_B_110;
        private static System.Windows.Media.Color? _SC_B_100;
        private static System.Windows.Media.Color? _SC_B_90;
        private static System.Windows.Media.Color? _SC_G_110;
        private static System.Windows.Media.Color? _SC_G_100;
        private static System.Windows.Media.Color? _SC_G_90;
        private static System.Windows.Media.Color? _SC_Y_110;
        private static System.Windows.Media.Color? _SC_Y_100;
        private static System.Windows.Media.Color? _SC_Y_90;
        private static System.Windows.Media.Color? _SC_O_110;
        private static System.Windows.Media.Color? _SC_O_100;
        private static System.Windows.Media.Color? _SC_O_90;
        /// <summary>
        /// The AC_ slots follow the SC_ block's pattern of three per group, with seven groups in
        /// all, and none of them shares storage with another.
        /// </summary>
        private static System.Windows.Media.Color? _AC_PU_110;
        private static System.Windows.Media.Color? _AC_PU_100;
        private static System.Windows.Media.Color? _AC_PU_90;
        private static System.Windows.Media.Color? _AC_V_110;
        private static System.Windows.Media.Color? _AC_V_100;
        private static System.Windows.Media.Color? _AC_V_90;
        private static System.Windows.Media.Color? _AC_T_110;
        private static System.Windows.Media.Color? _AC_T_100;
        private static System.Windows.Media.Color? _AC_T_90;
        private static System.Windows.Media.Color? _AC_CG_110;
        private static System.Windows.Media.Color? _AC_CG_100;
        private static System.Windows.Media.Color? _AC_CG_90;
        private static System.Windows.Media.Color? _AC_L_110;
        private static System.Windows.Media.Color? _AC_L_100;
        private static System.Windows.Media.Color? _AC_L_90;
        private static System.Windows.Media.Color? _AC_BR_110;
        private static System.Windows.Media.Color? _AC_BR_100;
        private static System.Windows.Media.Color? _AC_BR_90;
        /// <summary>
        /// The AC_DB group is declared in the order 90, 100, 110, the reverse of the groups above.
        /// Declaration order has no effect on behaviour, since fields are matched to getters by
        /// name, never by position.
        /// </summary>
        private static System.Windows.Media.Color? _AC_DB_90;
        private static System.Windows.Media.Color? _AC_DB_100;
        private static System.Windows.Media.Color? _AC_DB_110;

        #endregion Private Fields

        #region Internal Methods

        /// <summary>
        /// Resets ALL UIColors.
        /// </summary>
        internal static void Reset()
        {
            // Reset only drops cached values. It does not change whatever UIColorsHelpers reads
            // from, and it fetches nothing itself, so a Reset that no reads follow costs nothing
            // further. Because the method is internal, only code in this assembly can clear the
            // cache. Example: after GS_100 has been read once, Reset sets _GS_100 to null, and the
            // next GS_100 read calls GetAsColor(EUIColors.GS_100) again and caches whatever that
            // returns at that moment. Colors that callers copied out earlier stay as they were,
            // because Color is a struct returned by value.
            _cad_grey_01 = null;
            _cad_grey_02 = null;
            _cad_grey_03 = null;
            _cad_grey_04 = null;
            _cad_grey_05 = null;
            _cad_grey_06 = null;
            _cad_grey_07 = null;
            _cad_grey_08 = null;
            _cad_grey_09 = null;
            _cad_grey_10 = null;
            _cad_grey_11 = null;
            _cad_grey_12 = null;
            _cad_grey_13 = null;
            _cad_grey_14 = null;
            _cad_grey_15 = null;
            _cad_grey_16 = null;
            _cad_grey_17 = null;
            _cad_grey_18 = null;
            _cad_grey_19 = null;
            _cad_grey_20 = null;
            _cad_grey_21 = null;
            _cad_yellow_01 = null;
            _cad_blue_01 = null;
            _cad_blue_02 = null;
            _cad_blue_03 = null;
            _cad_green_01 = null;
            _cad_green_02 = null;
            _cad_red_01 = null;
            _cad_red_02 = null;
            _cad_purple_01 = null;
            _cad_greyblue_01 = null;
            // The GS_ slots are cleared in their declaration order. The order is irrelevant to the
            // result, but keeping this list parallel to the field list makes a missing line easy
            // to spot when a color is added.
            _GS_130 = null;
            _GS_120 = null;
            _GS_115 = null;
            _GS_110 = null;
            _GS_105 = null;
            _GS_100 = null;
            _GS_95 = null;
            _GS_90 = null;
            _GS_85 = null;
            _GS_80 = null;
            _GS_70 = null;
            _GS_60 = null;
            _GS_50 = null;
            _GS_40 = null;
            _GS_35 = null;
            _GS_30 = null;
            _GS_20 = null;
            _GS_10 = null;
            // The PB_ slots and then the SC_ groups follow. Each null assignment pairs with
            // exactly one field, so clearing one slot never affects another.
            _PB_120 = null;
            _PB_110 = null;
            _PB_100 = null;
            _PB_90 = null;
            _PB_80 = null;
            _PB_70 = null;
            _PB_60 = null;
            _SC_R_110 = null;
            _SC_R_100 = null;
            _SC_R_90 = null;
            _SC_P_110 = null;
            _SC_P_100 = null;
            _SC_P_90 = null;
            _SC_B_110 = null;
            _SC_B_100 = null;
            _SC_B_90 = null;
            _SC_G_110 = null;
            _SC_G_100 = null;
            _SC_G_90 = null;
            _SC_Y_110 = null;
            _SC_Y_100 = null;
            _SC_Y_90 = null;
            _SC_O_110 = null;
            _SC_O_100 = null;
            _SC_O_90 = null;
            // The AC_ groups are cleared here. Assigning null to a slot that was never read is
            // harmless, so Reset can run at any time, even before any property has been used.
            _AC_PU_110 = null;
            _AC_PU_100 = null;
            _AC_PU_90 = null;
            _AC_V_110 = null;
            _AC_V_100 = null;
            _AC_V_90 = null;
            _AC_T_110 = null;
            _AC_T_100 = null;
            _AC_T_90 = null;
            _AC_CG_110 = null;
            _AC_CG_100 = null;
            _AC_CG_90 = null;
            _AC_L_110 = null;
            _AC_L_100 = null;
            _AC_L_90 = null;
            _AC_BR_110 = null;
            _AC_BR_100 = null;
            _AC_BR_90 = null;
            // The AC_DB lines mirror those fields' declaration order. They are the last fields
            // cleared, and after this line every cache slot in the class is empty.
            _AC_DB_90 = null;
            _AC_DB_100 = null;
            _AC_DB_110 = null;
        }

        #endregion Internal Methods

        #region Public Properties

        /// <summary>
        /// Each getter works like this: the null-coalescing operator returns the cached field when
        /// it has a value. Otherwise the assignment stores the helper's result in the field, the
        /// assignment expression yields that stored Color?, and its Value is returned. Example: the
        /// first read of cad_grey_01 finds _cad_grey_01 null, calls
        /// GetAsColor(EUIColors.cad_grey_01), caches the result and returns it, and the second read
        /// skips the helper entirely. If the stored result has no value, Value throws
        /// InvalidOperationException and the field stays null, so the next read calls the helper
        /// again.
        /// </summary>
        public static System.Windows.Media.Color cad_grey_01 { get { return (_cad_grey_01 ?? (_cad_grey_01 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.cad_grey_01))).Value; } }
        public static System.Windows.Media.Color cad_grey_02 { get { return (_cad_grey_02 ?? (_cad_grey_02 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.cad_grey_02))).Value; } }
        public static System.Windows.Media.Color cad_grey_03 { get { return (_cad_grey_03 ?? (_cad_grey_03 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.cad_grey_03))).Value; } }
        public static System.Windows.Media.Color cad_grey_04 { get { return (_cad_grey_04 ?? (_cad_grey_04 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.cad_grey_04))).Value; } }
        public static System.Windows.Media.Color cad_grey_05 { get { return (_cad_grey_05 ?? (_cad_grey_05 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.cad_grey_05))).Value; } }
        public static System.Windows.Media.Color cad_grey_06 { get { return (_cad_grey_06 ?? (_cad_grey_06 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.cad_grey_06))).Value; } }
        public static System.Windows.Media.Color cad_grey_07 { get { return (_cad_grey_07 ?? (_cad_grey_07 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.cad_grey_07))).Value; } }
        public static System.Windows.Media.Color cad_grey_08 { get { return (_cad_grey_08 ?? (_cad_grey_08 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.cad_grey_08))).Value; } }
        public static System.Windows.Media.Color cad_grey_09 { get { return (_cad_grey_09 ?? (_cad_grey_09 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.cad_grey_09))).Value; } }
        public static System.Windows.Media.Color cad_grey_10 { get { return (_cad_grey_10 ?? (_cad_grey_10 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.cad_grey_10))).Value; } }
        public static System.Windows.Media.Color cad_grey_11 { get { return (_cad_grey_11 ?? (_cad_grey_11 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.cad_grey_11))).Value; } }
        public static System.Windows.Media.Color cad_grey_12 { get { return (_cad_grey_12 ?? (_cad_grey_12 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.cad_grey_12))).Value; } }
        public static System.Windows.Media.Color cad_grey_13 { get { return (_cad_grey_13 ?? (_cad_grey_13 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.cad_grey_13))).Value; } }
        public static System.Windows.Media.Color cad_grey_14 { get { return (_cad_grey_14 ?? (_cad_grey_14 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.cad_grey_14))).Value; } }
        public static System.Windows.Media.Color cad_grey_15 { get { return (_cad_grey_15 ?? (_cad_grey_15 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.cad_grey_15))).Value; } }
        public static System.Windows.Media.Color cad_grey_16 { get { return (_cad_grey_16 ?? (_cad_grey_16 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.cad_grey_16))).Value; } }
        public static System.Windows.Media.Color cad_grey_17 { get { return (_cad_grey_17 ?? (_cad_grey_17 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.cad_grey_17))).Value; } }
        public static System.Windows.Media.Color cad_grey_18 { get { return (_cad_grey_18 ?? (_cad_grey_18 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.cad_grey_18))).Value; } }
        public static System.Windows.Media.Color cad_grey_19 { get { return (_cad_grey_19 ?? (_cad_grey_19 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.cad_grey_19))).Value; } }
        public static System.Windows.Media.Color cad_grey_20 { get { return (_cad_grey_20 ?? (_cad_grey_20 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.cad_grey_20))).Value; } }
        public static System.Windows.Media.Color cad_grey_21 { get { return (_cad_grey_21 ?? (_cad_grey_21 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.cad_grey_21))).Value; } }
        /// <summary>
        /// Each getter passes the EUIColors member whose name matches the property, and writes to
        /// the field with the same name. When one of these lines is copied for a new color, all
        /// three names must change together. Otherwise two properties would share a cache slot, or
        /// a property would cache and return another member's color.
        /// </summary>
        public static System.Windows.Media.Color cad_yellow_01 { get { return (_cad_yellow_01 ?? (_cad_yellow_01 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.cad_yellow_01))).Value; } }
        public static System.Windows.Media.Color cad_blue_01 { get { return (_cad_blue_01 ?? (_cad_blue_01 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.cad_blue_01))).Value; } }
        public static System.Windows.Media.Color cad_blue_02 { get { return (_cad_blue_02 ?? (_cad_blue_02 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.cad_blue_02))).Value; } }
        public static System.Windows.Media.Color cad_blue_03 { get { return (_cad_blue_03 ?? (_cad_blue_03 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.cad_blue_03))).Value; } }
        public static System.Windows.Media.Color cad_green_01 { get { return (_cad_green_01 ?? (_cad_green_01 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.cad_green_01))).Value; } }
        public static System.Windows.Media.Color cad_green_02 { get { return (_cad_green_02 ?? (_cad_green_02 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.cad_green_02))).Value; } }
        public static System.Windows.Media.Color cad_red_01 { get { return (_cad_red_01 ?? (_cad_red_01 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.cad_red_01))).Value; } }
        public static System.Windows.Media.Color cad_red_02 { get { return (_cad_red_02 ?? (_cad_red_02 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.cad_red_02))).Value; } }
        public static System.Windows.Media.Color cad_purple_01 { get { return (_cad_purple_01 ?? (_cad_purple_01 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.cad_purple_01))).Value; } }
        public static System.Windows.Media.Color cad_greyblue_01 { get { return (_cad_greyblue_01 ?? (_cad_greyblue_01 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.cad_greyblue_01))).Value; } }
        /// <summary>
        /// GS_ getters: reading GS_95 and then GS_90 makes two separate helper calls on first use,
        /// one per slot. Slots never share a cached value, even when the helper returns the same
        /// color for two members.
        /// </summary>
        public static System.Windows.Media.Color GS_130 { get { return (_GS_130 ?? (_GS_130 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.GS_130))).Value; } }
        public static System.Windows.Media.Color GS_120 { get { return (_GS_120 ?? (_GS_120 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.GS_120))).Value; } }
        public static System.Windows.Media.Color GS_115 { get { return (_GS_115 ?? (_GS_115 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.GS_115))).Value; } }
        public static System.Windows.Media.Color GS_110 { get { return (_GS_110 ?? (_GS_110 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.GS_110))).Value; } }
        public static System.Windows.Media.Color GS_105 { get { return (_GS_105 ?? (_GS_105 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.GS_105))).Value; } }
        public static System.Windows.Media.Color GS_100 { get { return (_GS_100 ?? (_GS_100 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.GS_100))).Value; } }
        public static System.Windows.Media.Color GS_95 { get { return (_GS_95 ?? (_GS_95 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.GS_95))).Value; } }
        public static System.Windows.Media.Color GS_90 { get { return (_GS_90 ?? (_GS_90 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.GS_90))).Value; } }
        public static System.Windows.Media.Color GS_85 { get { return (_GS_85 ?? (_GS_85 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.GS_85))).Value; } }
        public static System.Windows.Media.Color GS_80 { get { return (_GS_80 ?? (_GS_80 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.GS_80))).Value; } }
        public static System.Windows.Media.Color GS_70 { get { return (_GS_70 ?? (_GS_70 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.GS_70))).Value; } }
        public static System.Windows.Media.Color GS_60 { get { return (_GS_60 ?? (_GS_60 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.GS_60))).Value; } }
        public static System.Windows.Media.Color GS_50 { get { return (_GS_50 ?? (_GS_50 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.GS_50))).Value; } }
        public static System.Windows.Media.Color GS_40 { get { return (_GS_40 ?? (_GS_40 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.GS_40))).Value; } }
        public static System.Windows.Media.Color GS_35 { get { return (_GS_35 ?? (_GS_35 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.GS_35))).Value; } }
        public static System.Windows.Media.Color GS_30 { get { return (_GS_30 ?? (_GS_30 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.GS_30))).Value; } }
        public static System.Windows.Media.Color GS_20 { get { return (_GS_20 ?? (_GS_20 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.GS_20))).Value; } }
        public static System.Windows.Media.Color GS_10 { get { return (_GS_10 ?? (_GS_10 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.GS_10))).Value; } }
        /// <summary>
        /// Each read returns a copy of the cached struct. A caller that changes, for example, the
        /// alpha of the Color it received does not alter what later reads of PB_100 or any other
        /// property return.
        /// </summary>
        public static System.Windows.Media.Color PB_120 { get { return (_PB_120 ?? (_PB_120 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.PB_120))).Value; } }
        public static System.Windows.Media.Color PB_110 { get { return (_PB_110 ?? (_PB_110 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.PB_110))).Value; } }
        public static System.Windows.Media.Color PB_100 { get { return (_PB_100 ?? (_PB_100 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.PB_100))).Value; } }
        public static System.Windows.Media.Color PB_90 { get { return (_PB_90 ?? (_PB_90 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.PB_90))).Value; } }
        public static System.Windows.Media.Color PB_80 { get { return (_PB_80 ?? (_PB_80 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.PB_80))).Value; } }
        public static System.Windows.Media.Color PB_70 { get { return (_PB_70 ?? (_PB_70 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.PB_70))).Value; } }
        public static System.Windows.Media.Color PB_60 { get { return (_PB_60 ?? (_PB_60 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.PB_60))).Value; } }
        /// <summary>
        /// SC_ getters: once a slot is filled, nothing in this class replaces it except Reset. A
        /// change in the value the helper would return shows up only after a Reset followed by a
        /// new read.
        /// </summary>
        public static System.Windows.Media.Color SC_R_110 { get { return (_SC_R_110 ?? (_SC_R_110 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.SC_R_110))).Value; } }
        public static System.Windows.Media.Color SC_R_100 { get { return (_SC_R_100 ?? (_SC_R_100 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.SC_R_100))).Value; } }
        public static System.Windows.Media.Color SC_R_90 { get { return (_SC_R_90 ?? (_SC_R_90 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.SC_R_90))).Value; } }
        public static System.Windows.Media.Color SC_P_110 { get { return (_SC_P_110 ?? (_SC_P_110 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.SC_P_110))).Value; } }
        public static System.Windows.Media.Color SC_P_100 { get { return (_SC_P_100 ?? (_SC_P_100 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.SC_P_100))).Value; } }
        public static System.Windows.Media.Color SC_P_90 { get { return (_SC_P_90 ?? (_SC_P_90 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.SC_P_90))).Value; } }
        public static System.Windows.Media.Color SC_B_110 { get { return (_SC_B_110 ?? (_SC_B_110 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.SC_B_110))).Value; } }
        public static System.Windows.Media.Color SC_B_100 { get { return (_SC_B_100 ?? (_SC_B_100 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.SC_B_100))).Value; } }
        public static System.Windows.Media.Color SC_B_90 { get { return (_SC_B_90 ?? (_SC_B_90 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.SC_B_90))).Value; } }
        public static System.Windows.Media.Color SC_G_110 { get { return (_SC_G_110 ?? (_SC_G_110 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.SC_G_110))).Value; } }
        public static System.Windows.Media.Color SC_G_100 { get { return (_SC_G_100 ?? (_SC_G_100 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.SC_G_100))).Value; } }
        public static System.Windows.Media.Color SC_G_90 { get { return (_SC_G_90 ?? (_SC_G_90 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.SC_G_90))).Value; } }
        public static System.Windows.Media.Color SC_Y_110 { get { return (_SC_Y_110 ?? (_SC_Y_110 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.SC_Y_110))).Value; } }
        public static System.Windows.Media.Color SC_Y_100 { get { return (_SC_Y_100 ?? (_SC_Y_100 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.SC_Y_100))).Value; } }
        public static System.Windows.Media.Color SC_Y_90 { get { return (_SC_Y_90 ?? (_SC_Y_90 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.SC_Y_90))).Value; } }
        public static System.Windows.Media.Color SC_O_110 { get { return (_SC_O_110 ?? (_SC_O_110 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.SC_O_110))).Value; } }
        public static System.Windows.Media.Color SC_O_100 { get { return (_SC_O_100 ?? (_SC_O_100 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.SC_O_100))).Value; } }
        public static System.Windows.Media.Color SC_O_90 { get { return (_SC_O_90 ?? (_SC_O_90 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.SC_O_90))).Value; } }
        /// <summary>
        /// AC_ getters: on the first read after startup or after Reset, each property costs one
        /// helper call; after that, a read is a null check and a struct copy.
        /// </summary>
        public static System.Windows.Media.Color AC_PU_110 { get { return (_AC_PU_110 ?? (_AC_PU_110 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.AC_PU_110))).Value; } }
        public static System.Windows.Media.Color AC_PU_100 { get { return (_AC_PU_100 ?? (_AC_PU_100 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.AC_PU_100))).Value; } }
        public static System.Windows.Media.Color AC_PU_90 { get { return (_AC_PU_90 ?? (_AC_PU_90 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.AC_PU_90))).Value; } }
        public static System.Windows.Media.Color AC_V_110 { get { return (_AC_V_110 ?? (_AC_V_110 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.AC_V_110))).Value; } }
        public static System.Windows.Media.Color AC_V_100 { get { return (_AC_V_100 ?? (_AC_V_100 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.AC_V_100))).Value; } }
        public static System.Windows.Media.Color AC_V_90 { get { return (_AC_V_90 ?? (_AC_V_90 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.AC_V_90))).Value; } }
        public static System.Windows.Media.Color AC_T_110 { get { return (_AC_T_110 ?? (_AC_T_110 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.AC_T_110))).Value; } }
        public static System.Windows.Media.Color AC_T_100 { get { return (_AC_T_100 ?? (_AC_T_100 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.AC_T_100))).Value; } }
        public static System.Windows.Media.Color AC_T_90 { get { return (_AC_T_90 ?? (_AC_T_90 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.AC_T_90))).Value; } }
        public static System.Windows.Media.Color AC_CG_110 { get { return (_AC_CG_110 ?? (_AC_CG_110 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.AC_CG_110))).Value; } }
        public static System.Windows.Media.Color AC_CG_100 { get { return (_AC_CG_100 ?? (_AC_CG_100 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.AC_CG_100))).Value; } }
        public static System.Windows.Media.Color AC_CG_90 { get { return (_AC_CG_90 ?? (_AC_CG_90 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.AC_CG_90))).Value; } }
        public static System.Windows.Media.Color AC_L_110 { get { return (_AC_L_110 ?? (_AC_L_110 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.AC_L_110))).Value; } }
        public static System.Windows.Media.Color AC_L_100 { get { return (_AC_L_100 ?? (_AC_L_100 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.AC_L_100))).Value; } }
        public static System.Windows.Media.Color AC_L_90 { get { return (_AC_L_90 ?? (_AC_L_90 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.AC_L_90))).Value; } }
        public static System.Windows.Media.Color AC_BR_110 { get { return (_AC_BR_110 ?? (_AC_BR_110 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.AC_BR_110))).Value; } }
        public static System.Windows.Media.Color AC_BR_100 { get { return (_AC_BR_100 ?? (_AC_BR_100 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.AC_BR_100))).Value; } }
        public static System.Windows.Media.Color AC_BR_90 { get { return (_AC_BR_90 ?? (_AC_BR_90 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.AC_BR_90))).Value; } }
        /// <summary>
        /// The AC_DB getters are listed 90, 100, 110 to match their fields. Like every other
        /// property, each depends only on its own field and its own EUIColors member.
        /// </summary>
        public static System.Windows.Media.Color AC_DB_90 { get { return (_AC_DB_90 ?? (_AC_DB_90 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.AC_DB_90))).Value; } }
        public static System.Windows.Media.Color AC_DB_100 { get { return (_AC_DB_100 ?? (_AC_DB_100 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.AC_DB_100))).Value; } }
        /// <summary>
        /// This is the last property. A color added after it still needs its field among the
        /// declarations and its null line in Reset, which sit in separate regions from the getters.
        /// </summary>
        public static System.Windows.Media.Color AC_DB_110 { get { return (_AC_DB_110 ?? (_AC_DB_110 = UIColorsHelpers.GetAsColor(UI.Enumerations.EUIColors.AC_DB_110))).Value; } }

        #endregion Public Properties
    }
}
