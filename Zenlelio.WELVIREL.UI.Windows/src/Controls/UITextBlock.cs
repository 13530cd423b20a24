using System.Windows;
using System.Windows.Controls;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Text block of the control library, styled by the theme's default UITextBlock style.
    /// </summary>
    public class UITextBlock : TextBlock
    {
        static UITextBlock()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UITextBlock), new FrameworkPropertyMetadata(typeof(UITextBlock)));
        }
    }
}
