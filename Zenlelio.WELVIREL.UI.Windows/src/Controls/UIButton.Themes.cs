/*
 * Declares enumerations nested in UIButton: two with a single Height member, and three sharing the
 * same four members, which are hidden from editor member lists.
 */
using System.ComponentModel;
using System.Windows;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    public partial class UIButton
    {
        public enum SpacingDefault
        {
            Height,
        }

        /// <summary>
        /// EditorBrowsableState.Never only hides this type from code completion; it stays public
        /// and usable from code.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public enum LayerDefault
        {
            BgFill,
            BgStroke,
            Txt,
            Icn,
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public enum LayerHighlight
        {
            BgFill,
            BgStroke,
            Txt,
            Icn,
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public enum LayerActivePrimary
        {
            BgFill,
            BgStroke,
            Txt,
            Icn,
        }

        public enum SpacingPrimary
        {
            Height,
        }
    }
}
