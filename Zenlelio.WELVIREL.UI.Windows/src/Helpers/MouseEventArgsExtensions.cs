/*
 * Reads button states from mouse event args: whether any of the five buttons is pressed, and
 * whether one named button alone has a given state.
 */
using System.Windows.Input;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal static class MouseEventArgsExtensions
    {
        public static bool IsAnyMouseButtonPressed(this MouseEventArgs value)
        {
            return value.LeftButton == MouseButtonState.Pressed
                   || value.MiddleButton == MouseButtonState.Pressed
                   || value.RightButton == MouseButtonState.Pressed
                   || value.XButton1 == MouseButtonState.Pressed
                   || value.XButton2 == MouseButtonState.Pressed;
        }

        /// <summary>
        /// Each case passes the named button first and the other four after it. An unknown
        /// MouseButton returns false. With state Released, the result is true only when that button
        /// is released and all four others are pressed.
        /// </summary>
        public static bool HasOnlyMouseButtonState(this MouseEventArgs value, MouseButton button,
            MouseButtonState state)
        {
            switch (button)
            {
                case MouseButton.Left:
                    return CheckStates(state, value.LeftButton, value.MiddleButton, value.RightButton, value.XButton1,
                        value.XButton2);
                case MouseButton.Middle:
                    return CheckStates(state, value.MiddleButton, value.LeftButton, value.RightButton, value.XButton1,
                        value.XButton2);
                case MouseButton.Right:
                    return CheckStates(state, value.RightButton, value.LeftButton, value.MiddleButton, value.XButton1,
                        value.XButton2);
                case MouseButton.XButton1:
                    return CheckStates(state, value.XButton1, value.LeftButton, value.MiddleButton, value.RightButton,
                        value.XButton2);
                case MouseButton.XButton2:
                    return CheckStates(state, value.XButton2, value.LeftButton, value.MiddleButton, value.RightButton,
                        value.XButton1);
                default:
                    return false;
            }
        }

        /// <summary>
        /// True when checkButton equals state and none of b2 to b5 does. For example, Left and
        /// Right both pressed gives false for Left with Pressed.
        /// </summary>
        private static bool CheckStates(MouseButtonState state, MouseButtonState checkButton,
            MouseButtonState b2, MouseButtonState b3, MouseButtonState b4, MouseButtonState b5)
        {
            return checkButton == state
                   && b2 != state
                   && b3 != state
                   && b4 != state
                   && b5 != state;
        }
    }
}
