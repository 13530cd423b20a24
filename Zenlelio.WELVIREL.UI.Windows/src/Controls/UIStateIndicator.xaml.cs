/*
 * A sealed UIStateBase control whose default style key maps to its own type, so WPF applies the
 * style defined for it.
 */
using System.Windows;

namespace Zenlelio.WELVIREL.UI.Windows.Controls;

public sealed class UIStateIndicator : UIStateBase
{
    #region Static constructor

    static UIStateIndicator()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(UIStateIndicator), new FrameworkPropertyMetadata(typeof(UIStateIndicator)));
    }

    #endregion Static constructor

    #region Enumarations

    public enum Spacing
    {
        Margin
    }

    #endregion Enumarations
}
