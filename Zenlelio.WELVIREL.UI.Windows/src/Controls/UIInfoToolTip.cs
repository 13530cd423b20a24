using System.Windows;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Adds no members. The static constructor only gives this type its own default style key, so
    /// the theme can style it apart from UIToolTip.
    /// </summary>
    public class UIInfoToolTip : UIToolTip
    {
        static UIInfoToolTip()
        {
            // The following line is required for the association of this Control Style with this Control Type
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UIInfoToolTip), new FrameworkPropertyMetadata(typeof(UIInfoToolTip)));
        }
    }
}
