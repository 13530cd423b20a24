#region Using directives

using System.Windows.Automation.Peers;
using System.Windows.Controls;

#endregion

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
  /// <summary>
  /// Derived class of <see cref="Border" />,
  /// which provides its own automation peer for our UI framework.
  /// </summary>
  internal class UIBorder : Border
  {
    /// <summary>
    /// A custom <see cref="FrameworkElementAutomationPeer" /> for <see cref="UIBorder" />.
    /// </summary>
    private class UIBorderAutomationPeer : FrameworkElementAutomationPeer
    {
      /// <summary>
      /// Constructor with the owner <see paramref="owner" />.
      /// </summary>
      public UIBorderAutomationPeer(System.Windows.FrameworkElement owner)
        : base(owner)
      {
      } /* UIBorderAutomationPeer */
    } /* UIBorderAutomationPeer */

    #region Interface implementations

    #region Controls.Border

    /// <inheritdoc />
    protected override AutomationPeer OnCreateAutomationPeer() => new UIBorderAutomationPeer(this);

    #endregion

    #endregion
  } /* UIBorder */
} /* Zenlelio.WELVIREL.UI.Windows.Controls */
