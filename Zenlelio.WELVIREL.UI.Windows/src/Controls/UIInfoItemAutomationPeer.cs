using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Adds nothing over UIFrameworkElementAutomationPeer, so the info item is exposed to
    /// automation clients exactly as the shared base defines.
    /// </summary>
    internal class UIInfoItemAutomationPeer : UIFrameworkElementAutomationPeer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UIInfoItemAutomationPeer" /> class.
        /// </summary>
        /// <param name="owner">
        /// The owner <see cref="System.Windows.FrameworkElement" />.
        /// </param>
        public UIInfoItemAutomationPeer(System.Windows.FrameworkElement owner)
            : base(owner)
        {
        }
    }
}
