using System.Windows.Input;

namespace Zenlelio.WELVIREL.UI.Windows
{
    /// <summary>
    /// Interface for accessing static WPF keyboard for improving unit testability.
    /// </summary>
    internal interface IUIKeyboard
    {
        /// <summary>
        /// Wraps the static keyboard state so that tests can supply key presses.
        /// </summary>
        bool IsKeyDown(Key key);
    }
}
