/*
 * Notifies a control when its test-mode flag changes, with nullable old and new values.
 */
namespace Zenlelio.WELVIREL.UI.Windows
{
    internal interface IUITestableControl
    {
        void OnIsInTestModeChanged(bool? oldValue, bool? newValue);
    }
}
