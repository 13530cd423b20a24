using System.Windows.Controls;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    public class UISplashScreen : Control
    {
        #region Construction

        public UISplashScreen()
        {
        }

        #endregion

        #region Internal

        /// <summary>
        /// Enum order is the layer order the control theme looks up, so reordering changes which
        /// resource each layer gets.
        /// </summary>
        public enum LayerDefault
        {
            BgFill, // fill of background
            BgFooter, // footer with logo
            Txt, // text
            TxtSecondary, // text (license, version, etc.) in footer
            Icn  // icon with logo
        }

        public enum Spacing
        {
            Settings,
        }

        #endregion
    }
}
