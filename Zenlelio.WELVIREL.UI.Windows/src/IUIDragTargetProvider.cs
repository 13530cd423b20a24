using System;
using System.Windows;

namespace Zenlelio.WELVIREL.UI.Windows
{
    /// <summary>
    /// An intermediate <see cref="IUIDragDropProvider"/> to enable parameterized <see cref="UIDragDropBehavior"/>.
    /// </summary>
    internal interface IUIDragTargetProvider : IUIDragDropProvider
    {
        /// <summary>
        /// Is raised when the drop operation finished.
        /// </summary>
        event EventHandler<DragAction> DropFinished;

        /// <summary>
        /// Is raised when the draging enterd the drop zone.
        /// </summary>
        event EventHandler DragEntered;

        /// <summary>
        /// Is raised when the draging leave the drop zone.
        /// </summary>
        event EventHandler DragLeft;

        /// <summary>
        /// Is raised when the draging enterd the drop zone.
        /// </summary>
        event EventHandler<Point> DraggingOver;

        /// <summary>
        /// Determines whether this instance can drop the specified dragged object on the drop point under at the given effect.
        /// </summary>
        /// <param name="dropPoint">The drop point.</param>
        /// <param name="effect">The effects.</param>
        /// <param name="visualFeedbackElement">The visual feedback element if any; otherwise <c>null</c>.</param>
        /// <returns>The allowed drag drop effects for this drop if allowed; otherwise <see cref="DragDropEffects.None"/>.</returns>
        DragDropEffects CanDrop(Point dropPoint, DragDropEffects effect, DragEventArgs args, ref UIElement visualFeedbackElement);

        /// <summary>
        /// Determines whether this instance can move the specified dragged object.
        /// </summary>
        /// <param name="args">The dragged object.</param>
        /// <returns>
        ///   <c>true</c> if <see cref="T:Zenlelio.WELVIREL.UI.Windows.UIDragDropBehavior"/> can move the specified dragged object; otherwise, <c>false</c>.
        /// </returns>
        bool CanMove(DragEventArgs args);

        /// <summary>
        /// Gets the target object for the drop point if any; otherwise <c>null</c>.
        /// </summary>
        /// <param name="dropPoint">The drop point.</param>
        /// <param name="effect">The effects.</param>
        /// <returns><see cref="DragDropEffects"/> if dropping is allowed; otherwise <c>null</c>.</returns>
        object GetDropTargetObject(Point dropPoint, DragDropEffects effect, DragEventArgs args);

        /// <summary>
        /// Drops the specified dragged data.
        /// </summary>
        /// <param name="dropPoint">The drop point.</param>
        /// <param name="effect">The effect.</param>
        /// <param name="args">The current drag and drop data</param>
        /// <param name="targetObject">The target object.</param>
        void Drop(Point dropPoint, DragDropEffects effect, DragEventArgs args, object targetObject);

        /// <summary>
        /// Called when the mouse is entering the drop zone.
        /// </summary>
        /// <param name="enterPoint">The enter point.</param>
        /// <param name="args">Event args.</param>
        void EnterDrag(Point enterPoint, DragEventArgs args);

        /// <summary>
        /// Called when the mouse left the drop zone.
        /// </summary>
        /// <param name="leavePoint">The leave point.</param>
        /// <param name="args">Event args.</param>
        void LeaveDrag(Point leavePoint, DragEventArgs args);

        /// <summary>
        /// Called when dragging over the drop zone.
        /// </summary>
        /// <param name="dragPoint">The current drag point.</param>
        void DragOver(Point dragPoint);
    }
}
