/*
 * Reports whether a key is pressed by forwarding to WPF's Keyboard.
 */
using System.Windows.Input;

namespace Zenlelio.WELVIREL.UI.Windows
{
    internal class UIKeyboardWrapper : IUIKeyboard
    {
        public bool IsKeyDown(Key key)
        {
            return Keyboard.IsKeyDown(key);
        }
    }
}
