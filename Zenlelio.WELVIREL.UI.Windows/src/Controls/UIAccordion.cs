/*
 * Hosts collapsible items and, in Single expand mode, keeps at most one UIAccordionItem among its
 * visual children expanded. Initialize fetches the templated items control and binds its layout
 * area to this control's; Release clears that binding and drops the reference. UpdateExpandedChild
 * collapses every other expanded item. OnExpandModeChanged reuses it, so switching to Single keeps
 * only the first fully expanded item open.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
  /// <summary>
  /// A collapsible container.
  /// </summary>
  public sealed class UIAccordion : UIItemsSourceControl<System.Collections.IEnumerable>
  {
    #region Public Constructors

    /// <summary>
    /// Static constructor.
    /// </summary>
    static UIAccordion()
    {
      // Makes the theme resolve a style keyed to UIAccordion instead of the base control's style.
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(UIAccordion), new FrameworkPropertyMetadata(typeof(UIAccordion)));
    }

    #endregion Public Constructors

    #region Automated Layout

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public enum LayerDefault : int
    {
      BgFill,
      BgStroke,
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public enum Spacing : int
    {
      Margin,
      BorderThickness,
    }

    #endregion Automated Layout

    #region ExpandMode Property

    /// <summary>
    /// Identifies the <see cref="ExpandMode"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty ExpandModeProperty = DependencyProperty.Register(
      "ExpandMode",
      typeof(EUIAccordionExpandMode),
      typeof(UIAccordion),
      new FrameworkPropertyMetadata(EUIAccordionExpandMode.Multiple, FrameworkPropertyMetadataOptions.AffectsMeasure, (o, args) => ((UIAccordion)o).OnExpandModeChanged()));

    /// <summary>
    /// Gets or sets the expand state.
    /// </summary>
    [System.ComponentModel.Category("UI"), System.ComponentModel.Description("Gets or sets the expand state.")]
    public EUIAccordionExpandMode ExpandMode
    {
      get
      {
        return (EUIAccordionExpandMode)GetValue(ExpandModeProperty);
      }
      set
      {
        SetValue(ExpandModeProperty, value);
      }
    }

    #endregion ExpandMode Property

    #region Protected Methods

    /// <summary>
    /// Is called once the visual tree ready.
    /// </summary>
    protected override void Initialize()
    {
      base.Initialize();
      _ItemsControl = this.GetTemplateChild<UIItemsControl>(ITEMS_CONTROL_NAME);
      // One-way binding with this control as source, so layout area changes flow to the inner
      // items control but never back.
      BindingOperations.SetBinding(_ItemsControl, UISettings.LayoutAreaProperty, new Binding { Source = this, Path = new PropertyPath(UISettings.LayoutAreaProperty), Mode = BindingMode.OneWay });
    }

    /// <summary>
    /// Is called once the visual tree released.
    /// </summary>
    protected override void Release()
    {
      // Skips cleanup when Initialize never ran or Release already ran.
      if (_ItemsControl != null)
      {
        // The binding is cleared before the reference is dropped, so the released items control
        // stops following this control's layout area.
        BindingOperations.ClearBinding(_ItemsControl, UISettings.LayoutAreaProperty);

        _ItemsControl = null;
      }

      base.Release();
    }

    #endregion Protected Methods

    #region Private Methods

    internal void UpdateExpandedChild(UIAccordionItem newExpandedItem)
    {
      // A null item or Multiple mode does nothing. For example, in Single mode with A and B
      // expanded and B passed in, only A is collapsed.
      if (newExpandedItem != null && ExpandMode == EUIAccordionExpandMode.Single)
      {
        // The matches are copied to a list first, then collapsed, so the tree is not walked while
        // items change.
        this.FindVisualChildren<UIAccordionItem>()
        .Where(item => item.IsExpanded && item != newExpandedItem)
          .ToList()
          .ForEach(item => item.IsExpanded = false);
      }
    }

    private void OnExpandModeChanged()
    {
      // If no item is both in the Expanded state and has IsExpanded set, null is passed and
      // nothing collapses.
      UpdateExpandedChild(this.FindVisualChildren<UIAccordionItem>().FirstOrDefault(item => item.State == EUICollapsibleAreaExpanderState.Expanded && item.IsExpanded));
    }

    #endregion Private Methods

    #region Private Fields

    private UIItemsControl _ItemsControl;

    #endregion Private Fields

  }
}
