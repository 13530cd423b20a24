using System;
using System.Windows;
using System.Windows.Input;

namespace Zenlelio.WELVIREL.UI.Windows
{
    /// <summary>
    /// An intermediate <see cref="IUIDragDropProvider"/> to enable parameterized <see cref="UIDragDropBehavior"/>.
    /// </summary>
    internal interface IUIDragSourceProvider : IUIDragDropProvider
    {
        /// <summary>
        /// Is raised when the drag start.
        /// </summary>
        event EventHandler DragStarted;

        /// <summary>
        /// Is raised when the drag is canceled.
        /// </summary>
        event EventHandler<DragAction> DragFinished;

        /// <summary>
        /// Prepare the draged data and therefor return it.
        /// </summary>
        /// <param name="startPoint">The start point.</param>
        /// <param name="e">The current input event arguments.</param>
        /// <param name="visualFeedbackElement">The visual feedback element.</param>
        IDataObject BeginDrag(Point startPoint, InputEventArgs e, out UIElement visualFeedbackElement);

        /// <summary>
        /// End the  drag operation.
        /// </summary>
        /// <param name="effect">The effect of the drag.</param>
        /// <param name="draggedData">The dragged data object.</param>
        /// <returns><c>True</c> if draggedData should pe passed to <c>DropTarget</c>.</returns>
        bool EndDrag(DragDropEffects effect, IDataObject draggedData);
    }
}
