using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Zenlelio.WELVIREL.UI.Windows.Helpers;
using Zenlelio.WELVIREL.UI.Windows.Helpers.Exceptions;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
  /// <summary>
  /// A composite container intended to presenting actions.
  /// </summary>
  [TemplatePart(Name = "PART_ItemsControl", Type = typeof(UIListBox))]
  [System.Windows.Markup.ContentProperty("Items")]
  [System.ComponentModel.DefaultProperty("Items")]
  public class UIActionBar : UIItemsSourceControl<IEnumerable<object>>
  {
    private UIListBox _ItemsControl;

    #region Public Constructors

    /// <summary>
    /// Static constructor.
    /// </summary>
    static UIActionBar()
    {
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(UIActionBar), new FrameworkPropertyMetadata(typeof(UIActionBar)));
    }

    #endregion Public Constructors

    #region Automated Layout

    public enum LayerActivePrimary : int
    {
      Fg,
      ItemBgFill,
      ItemIcn,
    }

    public enum LayerDefault : int
    {
      Fg,
      BgFill,
      ItemBgFill,
    }

    public enum Spacing : int
    {
      Width,
      Height,
    }

    #endregion Automated Layout

    #region SelectedIndex Property

    /// <summary>
    /// Identifies the <see cref="SelectedIndex"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register(
      "SelectedIndex",
      typeof(int),
      typeof(UIActionBar),
      new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// Gets or sets the selected item index.
    /// </summary>
    [System.ComponentModel.Category("UI"), System.ComponentModel.Description("Gets or sets the selected item index.")]
    public int SelectedIndex
    {
      get { return (int)GetValue(SelectedIndexProperty); }
      set { SetValue(SelectedIndexProperty, value); }
    }

    #endregion SelectedIndex Property

    #region SelectedItem Property

    /// <summary>
    /// Identifies the <see cref="SelectedItem"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty SelectedItemProperty =
      DependencyProperty.Register(
        "SelectedItem",
        typeof(object),
        typeof(UIActionBar),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// Gets or sets the selected item of the control.
    /// </summary>
    /// <returns>
    /// The selected item.
    /// </returns>
    public object SelectedItem
    {
      get { return GetValue(SelectedItemProperty); }
      set { SetValue(SelectedItemProperty, value); }
    }

    /// <summary>
    /// Occurs when the selected item changes.
    /// </summary>
    public event SelectionChangedEventHandler SelectionChanged;

    #endregion SelectedItem Property

    #region Protected Methods

    /// <summary>
    /// Is called once the visual tree ready.
    /// </summary>
    protected override void Initialize()
    {
      base.Initialize();

      // Subscribes only once per template instance; Release nulls the field, so the next template
      // gets a fresh subscription.
      if (_ItemsControl == null)
      {
        _ItemsControl = this.GetTemplateChild<UIListBox>(ITEMS_CONTROL_NAME);
        _ItemsControl.SelectionChanged += OnItemsControlSelectionChanged;
      }

      // Restores the selection captured in the last Release after the template is reloaded. On the
      // first Initialize the stored value is -2, and the list box keeps its own selection.
      if (_StoredSelectedIndex > -2)
      {
        _ItemsControl.SelectedIndex = _StoredSelectedIndex;
      }
    }

    /// <summary>
    /// Is called once the visual tree released.
    /// </summary>
    protected override void Release()
    {
      if (_ItemsControl != null)
      {
        // The selection is saved before the part is dropped, because the new template brings a
        // fresh list box that starts with no selection.
        _StoredSelectedIndex = _ItemsControl.SelectedIndex;
        _ItemsControl.SelectionChanged -= OnItemsControlSelectionChanged;
        _ItemsControl = null;
      }

      base.Release();
    }

    /// <summary>
    /// Invoked when an unhandled <see cref="E:System.Windows.Input.Mouse.MouseDown"/> attached event reaches an element in its route that is derived from this class. Implement this method to add class handling for this event.
    /// </summary>
    /// <param name="e">
    /// The <see cref="T:System.Windows.Input.MouseButtonEventArgs"/> that contains the event data. The event data reports that the right mouse button was pressed.
    /// </param>
    protected override void OnPreviewMouseRightButtonDown(MouseButtonEventArgs e)
    {
      // Right-button presses are swallowed in the preview phase, so right-clicks never reach the
      // items and cannot change the selection.
      e.Handled = true;
    }

    #endregion Protected Methods

    #region Private Methods

    #region EventHandlers

    private void OnItemsControlSelectionChanged(object sender, SelectionChangedEventArgs args)
    {
      // Re-raised with this bar as sender, so consumers never touch the inner list box.
      SelectionChanged?.Invoke(this, args);
    }

    #endregion EventHandlers

    #endregion Private Methods

    #region Internal Properties

    /// <summary>
    /// Null while no template is loaded, meaning between Release and the next Initialize.
    /// </summary>
    internal ItemContainerGenerator ItemContainerGenerator => ((IUIItemsControl)_ItemsControl)?.ItemContainerGenerator;

    #endregion Internal Properties

    #region Private Fields

    /// <summary>
    /// -2 means nothing has been stored yet. It is kept apart from -1, the ListBox value for no
    /// selection, so an empty selection saved in Release is still put back.
    /// </summary>
    private int _StoredSelectedIndex = -2;

    #endregion Private Fields
  }
}
