/*
 * Provides an automation peer for a FrameworkElement, with all behaviour inherited unchanged.
 */
using System.Windows;
using System.Windows.Automation.Peers;

namespace Zenlelio.WELVIREL.UI.Windows
{
    internal class UIFrameworkElementAutomationPeer : FrameworkElementAutomationPeer
    {
        public UIFrameworkElementAutomationPeer(FrameworkElement owner) : base(owner)
        {
        }
    }
}
