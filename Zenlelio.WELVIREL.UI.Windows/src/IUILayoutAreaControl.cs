using Zenlelio.WELVIREL.UI.Windows.Enumerations;

namespace Zenlelio.WELVIREL.UI.Windows
{
    /// <summary>
    /// Implement this interface if you want to inform <see cref="T:Zenlelio.WELVIREL.UI.Windows.Controls.UIWindow"/> or <see cref="UIApplicationWindow"/> of <see cref="EUILayoutAreaType"/> changes.
    /// </summary>
    public interface IUILayoutAreaControl
    {
        /// <summary>
        /// Called when <see cref="T:Zenlelio.WELVIREL.UI.Windows.Controls.UIWindow"/> LayoutDisplayMode Changes.
        /// </summary>
        /// <param name="oldArea">The old area.</param>
        /// <param name="newArea">The new area.</param>
        void OnLayoutAreaChanged(EUILayoutAreaType? oldArea, EUILayoutAreaType? newArea);
    }
}
