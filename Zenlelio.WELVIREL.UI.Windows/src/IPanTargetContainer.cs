/*
 * Abstracts a pannable element: reading mouse position, capturing and releasing the mouse around a
 * drag, and moving content by a distance.
 */
using System.Windows;
using System.Windows.Input;

namespace Zenlelio.WELVIREL.UI.Windows
{
    internal interface IPanTargetContainer
    {
        void Move(Vector distance);
        Point GetPosition(MouseEventArgs e);

        void ReleaseMouseCapture();

        bool CaptureMouse();

        bool IsPanningPossible { get; }
        bool IsMouseCaptured { get; }
    }
}
