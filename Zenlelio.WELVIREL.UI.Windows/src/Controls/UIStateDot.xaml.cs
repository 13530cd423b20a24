/*
 * A sealed UIStateBase control that adds a selectable dot size. The static constructor points the
 * default style key at this type, so WPF looks up the style defined for UIStateDot rather than the
 * one for its base class.
 */
using System.ComponentModel;
using System.Windows;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows.Controls;

public sealed class UIStateDot : UIStateBase
{
    #region Dependency properties

    /// <summary>
    /// Defaults to S; AffectsMeasure makes a size change trigger a new layout measure pass, since
    /// the dot's desired size changes with it.
    /// </summary>
    public static readonly DependencyProperty DotSizeProperty = DependencyProperty.Register(nameof(DotSize), typeof(EUIStateDotSize), typeof(UIStateDot), new FrameworkPropertyMetadata(EUIStateDotSize.S, FrameworkPropertyMetadataOptions.AffectsMeasure));

    #endregion Dependency properties

    #region Static constructor

    static UIStateDot()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(UIStateDot), new FrameworkPropertyMetadata(typeof(UIStateDot)));
    }

    #endregion Static constructor

    #region Properties

    [Category("UI")]
    [Description("Gets or sets state of control.")]
    public EUIStateDotSize DotSize { get => (EUIStateDotSize)GetValue(DotSizeProperty); set => SetValue(DotSizeProperty, value); }

    #endregion Properties

    #region Enumarations

    public enum Spacing
    {
        Margin, DotSizeXs, DotSizeS, DotSizeM
    }

    #endregion Enumarations
}
