#region Using directives

using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

#endregion

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
  /// <summary>
  /// An item of <see cref="UIAccordion" />.
  /// </summary>
  public sealed class UIAccordionItem: UICollapsibleArea
  {
    #region Public constant

    /// <summary>
    /// The AutomationID used for the expander button in this class.
    /// </summary>
    public const string AUTOMATIONID_EXPBTN = "UIAccordionItemExpanderButton";

    #endregion


    #region Public enumerations

    /// <summary>
    /// The different spacing properties of the Accordion item.
    /// </summary>
    public enum Spacing
    {
      /// <summary>
      /// Distance from the right side border to its header.
      /// </summary>
      Width,

      /// <summary>
      /// Height of its header.
      /// </summary>
      HeaderHeight,

      /// <summary>
      /// The space between the border and the content presenter.
      /// </summary>
      Padding,

      /// <summary>
      /// Margin of the whole control.
      /// </summary>
      Margin,

      /// <summary>
      /// The space between the border and the toggle button.
      /// </summary>
      ToggleButtonPadding
    } /* Spacing */

    /// <summary>
    /// The different property layers of the Accordion item.
    /// </summary>
    public enum LayerDefault
    {
      /// <summary>
      /// Used background stroke brush in light style.
      /// </summary>
      BgStroke,

      /// <summary>
      /// Default header text brush.
      /// </summary>
      HeaderTxt,

      /// <summary>
      /// Used foreground stroke brush in light style.
      /// </summary>
      ExpanderIcn,

      /// <summary>
      /// Text brush of the header in case the item is selected.
      /// </summary>
      SelectedHeaderTxt,
    } /* LayerDefault */

    #endregion


    static UIAccordionItem() 
    {
      // Makes the item pick up the style keyed by its own type instead of the one for
      // UICollapsibleArea.
      DefaultStyleKeyProperty.OverrideMetadata(typeof(UIAccordionItem), new FrameworkPropertyMetadata(typeof(UIAccordionItem)));
    } /* UIAccordionItem */

    #region Interface implementations

    #region UICollapsibleArea

    /// <inheritdoc />
    protected override void Initialize()
    {
      base.Initialize();

      ToggleButton ToggleButton = GetTemplateChild<ToggleButton>(EXPANDER_TOGGLE_BUTTON_NAME);
      // A fixed AutomationId lets UI automation find the expander button of every item by the same
      // identifier.
      AutomationProperties.SetAutomationId(ToggleButton, AUTOMATIONID_EXPBTN);
    } /* Initialize */

    /// <inheritdoc />
    protected override void OnIsExpandedChanged(bool oldValue, bool newValue)
    {
      base.OnIsExpandedChanged(oldValue, newValue);

      // Only expansion is reported, and only in the RegularHeader state. Collapsing is never
      // reported to the accordion.
      if (newValue && State == EUICollapsibleAreaExpanderState.RegularHeader)
      {
        // An item with no UIAccordion ancestor expands without notifying anyone.
        UIAccordion ParentAccordion = this.FindAncestor<UIAccordion>();
        ParentAccordion?.UpdateExpandedChild(this);
      }
    } /* OnIsExpandedChanged */

    /// <inheritdoc />
    protected override void OnStateChanged(EUICollapsibleAreaExpanderState oldValue, EUICollapsibleAreaExpanderState newValue)
    {
      base.OnStateChanged(oldValue, newValue);

      // This covers the other order of the same two changes. An item that is already expanded and
      // switches to RegularHeader is reported as well, so either order reaches the accordion.
      if (newValue == EUICollapsibleAreaExpanderState.RegularHeader && IsExpanded)
      {
        UIAccordion ParentAccordion = this.FindAncestor<UIAccordion>();
        ParentAccordion?.UpdateExpandedChild(this);
      }
    } /* OnStateChanged */

    /// <inheritdoc />
    protected override EUILayoutAreaType GetItemsLayoutArea(EUILayoutAreaType? initial = null) => (initial ?? UISettings.GetLayoutArea(this)).SetFlags(EUILayoutAreaType.AccordionItem);

    #endregion

    #endregion
  } /* UIAccordionItem */
} /* Zenlelio.WELVIREL.UI.Windows.Controls */
