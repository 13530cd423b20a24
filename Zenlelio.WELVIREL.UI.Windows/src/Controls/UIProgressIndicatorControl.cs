using System.Windows;
using System.Windows.Controls;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Shows the progress of the progress view model it gets as data context (instruction, percentage,
    /// cancel button); its look comes from the theme's default UIProgressIndicatorControl style.
    /// </summary>
    public class UIProgressIndicatorControl : Control
    {
        static UIProgressIndicatorControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UIProgressIndicatorControl), new FrameworkPropertyMetadata(typeof(UIProgressIndicatorControl)));
        }
    }
}
