/*
 * Wires elements into the WPF drag-and-drop loop through two provider interfaces: a drag source
 * that builds the data and a drag target that accepts or rejects drops. Setting either attached
 * property moves the handlers from the old provider's element to the new one's. All drag state
 * lives in static fields, so one drag is tracked at a time. A press records the start point, and a
 * move past the system drag distance asks the source to begin and runs DoDragDrop. The target
 * handlers then keep the current target and the feedback visual in step until a drop, leave or
 * cancel.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal static class UIDragDropBehaviour
    {
        public static readonly DependencyProperty DragDropSourceProperty = DependencyProperty.RegisterAttached("DragDropSource", typeof(IUIDragSourceProvider), typeof(UIDragDropBehaviour), new PropertyMetadata(null, DragDropSourcePropertyChanged));

        public static readonly DependencyProperty DragDropTargetProperty = DependencyProperty.RegisterAttached("DragDropTarget", typeof(IUIDragTargetProvider), typeof(UIDragDropBehaviour), new PropertyMetadata(null, DragDropTargetPropertyChanged));

        /// <summary>
        /// Where the left button went down, relative to the source element. It is null when no
        /// press is pending, which stops a move from starting a drag.
        /// </summary>
        private static Point? _StartPoint;

        /// <summary>
        /// Feedback visual handed out by the source's BeginDrag and passed by ref to every CanDrop
        /// call, so the target can replace it.
        /// </summary>
        private static UIElement _VisualFeedBack;
        /// <summary>
        /// Source and target of the drag in progress. Cleanup paths end whichever of the two they
        /// still hold and then set it to null.
        /// </summary>
        private static IUIDragSourceProvider _CurrentDragSource;
        private static IUIDragTargetProvider _CurrentDragTarget;

        private static IUIDragSourceProvider GetDragDropSource(DependencyObject element)
        {
            return element.GetValue(DragDropSourceProperty) as IUIDragSourceProvider;
        }

        public static void SetDragDropSource(DependencyObject element, IUIDragSourceProvider value)
        {
            element.SetValue(DragDropSourceProperty, value);
        }

        internal static IUIDragTargetProvider GetDragDropTarget(DependencyObject element)
        {
            return element.GetValue(DragDropTargetProperty) as IUIDragTargetProvider;
        }

        public static void SetDragDropTarget(DependencyObject element, IUIDragTargetProvider value)
        {
            element.SetValue(DragDropTargetProperty, value);
        }

        private static void DragDropSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IUIDragSourceProvider oldSourceProvider = e.OldValue as IUIDragSourceProvider;
            // Detaching from the old provider's element first keeps an element from collecting
            // duplicate handlers when the provider changes.
            if (oldSourceProvider != null)
            {
                oldSourceProvider.Element.PreviewMouseLeftButtonDown -= OnDragSourcePreviewMouseLeftButtonDown;
                oldSourceProvider.Element.PreviewMouseMove -= OnDragSourcePreviewMouseMove;
                oldSourceProvider.Element.PreviewMouseUp -= OnDragSourcePreviewMouseLeftButtonUp;
                oldSourceProvider.Element.PreviewQueryContinueDrag -= OnDragSourceQueryContinueDrag;
            }
            IUIDragSourceProvider newSourceProvider = e.NewValue as IUIDragSourceProvider;
            // The handlers go on the provider's Element, and the mouse handlers look the provider
            // up on that sender. A drag therefore only starts when the property is set on that
            // same element.
            if (newSourceProvider != null)
            {
                newSourceProvider.Element.PreviewMouseLeftButtonDown += OnDragSourcePreviewMouseLeftButtonDown;
                newSourceProvider.Element.PreviewMouseMove += OnDragSourcePreviewMouseMove;
                newSourceProvider.Element.PreviewMouseUp += OnDragSourcePreviewMouseLeftButtonUp;
                newSourceProvider.Element.PreviewQueryContinueDrag += OnDragSourceQueryContinueDrag;
            }
        }

        private static void DragDropTargetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IUIDragTargetProvider oldTargetProvider = e.OldValue as IUIDragTargetProvider;
            if (oldTargetProvider != null)
            {
                oldTargetProvider.Element.PreviewDragEnter -= OnDragTargetDragEnter;
                oldTargetProvider.Element.PreviewDragOver -= OnDragTargetDragOver;
                oldTargetProvider.Element.PreviewDragLeave -= OnDragTargetDragLeave;
                oldTargetProvider.Element.PreviewDrop -= OnDragTargetDrop;
                oldTargetProvider.Element.PreviewGiveFeedback -= OnDragTargetGiveFeedback;
            }
            IUIDragTargetProvider newTargetProvider = e.NewValue as IUIDragTargetProvider;
            if (newTargetProvider != null)
            {
                newTargetProvider.Element.PreviewDragEnter += OnDragTargetDragEnter;
                newTargetProvider.Element.PreviewDragOver += OnDragTargetDragOver;
                newTargetProvider.Element.PreviewDragLeave += OnDragTargetDragLeave;
                newTargetProvider.Element.PreviewDrop += OnDragTargetDrop;
                newTargetProvider.Element.PreviewGiveFeedback += OnDragTargetGiveFeedback;
            }
        }

        private static void OnDragSourcePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            IUIDragSourceProvider dragDropSource = GetDragDropSource(sender as DependencyObject);
            if (dragDropSource != null)
            {
                _StartPoint = e.GetPosition(dragDropSource.Element);
            }
        }

        private static void OnDragSourcePreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (_StartPoint.HasValue && e.LeftButton == MouseButtonState.Pressed)
            {
                IUIDragSourceProvider dragDropSource = GetDragDropSource(sender as DependencyObject);
                if (dragDropSource != null)
                {
                    // Example: if both minimum distances were 4, a press at (10,10) and a move to
                    // (13,15) would give (-3,-5), and 5 > 4 would start the drag.
                    Vector vector = _StartPoint.Value - e.GetPosition(dragDropSource.Element);
                    if (Math.Abs(vector.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(vector.Y) > SystemParameters.MinimumVerticalDragDistance)
                    {
                        // BeginDrag can return null to refuse the drag. The start point is cleared
                        // either way, so one press makes at most one attempt.
                        IDataObject data = dragDropSource.BeginDrag(_StartPoint.Value, e, out _VisualFeedBack);
                        _StartPoint = null;
                        if (data != null)
                        {
                            _CurrentDragSource = dragDropSource;
                            // DoDragDrop returns only when the drag ends, and the target and query
                            // handlers run meanwhile. Any source or target still set afterwards is
                            // ended with None and cleared.
                            DragDrop.DoDragDrop(dragDropSource.Element, data, dragDropSource.SupportedEffects);
                            if (_CurrentDragSource != null)
                            {
                                _CurrentDragSource.EndDrag(DragDropEffects.None, null);
                                _CurrentDragSource = null;
                            }
                            if (_CurrentDragTarget != null)
                            {
                                _CurrentDragTarget.LeaveDrag(new Point(0.0, 0.0), null);
                                _CurrentDragTarget = null;
                            }
                        }
                    }
                }
            }
        }

        private static void OnDragSourcePreviewMouseLeftButtonUp(object sender, MouseEventArgs e)
        {
            // Hooked to PreviewMouseUp, so releasing any button drops the pending start point and
            // later moves start nothing.
            _StartPoint = null;
        }

        private static void OnDragSourceQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // Escape cancels the drag: the target is told to leave and the source ends with no
            // effect.
            if (e.EscapePressed)
            {
                _CurrentDragTarget?.LeaveDrag(new Point(0.0, 0.0), null);
                _CurrentDragSource?.EndDrag(DragDropEffects.None, null);
                _CurrentDragSource = null;
                _CurrentDragTarget = null;
                e.Action = DragAction.Cancel;
                e.Handled = true;
            }
            else if (!e.KeyStates.HasFlag(DragDropKeyStates.LeftMouseButton) && _CurrentDragTarget == null)
            {
                _CurrentDragSource?.EndDrag(DragDropEffects.None, null);
                _CurrentDragSource = null;
                e.Action = DragAction.Cancel;
                e.Handled = true;
            }
        }

        private static void OnDragTargetDragEnter(object sender, DragEventArgs e)
        {
            Point position = e.GetPosition(sender as UIElement ?? throw new ArgumentNullException("sender"));
            // The provider is read again from the sender on each event, so moving between targets
            // updates the current target. A sender that is not a UIElement throws
            // ArgumentNullException.
            _CurrentDragTarget = GetDragDropTarget((DependencyObject)sender);
            _CurrentDragTarget.EnterDrag(position, e);
            // The effects result is not assigned here. CanDrop can still replace the feedback
            // visual through the ref.
            CheckDraggedData(_CurrentDragTarget, position, e);
        }

        private static void OnDragTargetDragOver(object sender, DragEventArgs e)
        {
            Point position = e.GetPosition(sender as UIElement ?? throw new ArgumentNullException("sender"));
            _CurrentDragTarget = GetDragDropTarget((DependencyObject)sender);
            _CurrentDragTarget.DragOver(position);
            e.Effects = CheckDraggedData(_CurrentDragTarget, position, e);
            // The effects CanDrop returns are reported to the drag loop for this position.
            e.Handled = true;
        }

        private static void OnDragTargetDragLeave(object sender, DragEventArgs e)
        {
            Point dropPoint = e.GetPosition(sender as UIElement ?? throw new ArgumentNullException("sender"));
            _CurrentDragTarget = GetDragDropTarget((DependencyObject)sender);
            _CurrentDragTarget.LeaveDrag(dropPoint, e);
            e.Effects = CheckDraggedData(_CurrentDragTarget, dropPoint);
            // Once the target is cleared, a button release is cancelled in the query handler
            // rather than awaiting a drop.
            _CurrentDragTarget = null;
            e.Handled = true;
        }

        private static void OnDragTargetDrop(object sender, DragEventArgs e)
        {
            Point dropPoint = e.GetPosition(sender as UIElement ?? throw new ArgumentNullException("sender"));
            _CurrentDragTarget = GetDragDropTarget((DependencyObject)sender);
            DragDropEffects dragDropEffects = CheckDraggedData(_CurrentDragTarget, dropPoint, e);
            // A drop the target refuses ends both sides with None.
            if (dragDropEffects == DragDropEffects.None)
            {
                _CurrentDragTarget?.LeaveDrag(new Point(0.0, 0.0), null);
                _CurrentDragTarget = null;
                _CurrentDragSource?.EndDrag(DragDropEffects.None, null);
                _CurrentDragSource = null;
                return;
            }
            object dropTargetObject = _CurrentDragTarget.GetDropTargetObject(dropPoint, dragDropEffects, e);
            bool dropAllowed = true;
            // The source is ended with the real effect, and may veto the drop, when the drop lands
            // on another element or the target reports it cannot move. For a move within the same
            // element, the source stays set until the drop is done.
            if (_CurrentDragSource != null && (_CurrentDragSource.Element != _CurrentDragTarget.Element || !_CurrentDragTarget.CanMove(e)))
            {
                dropAllowed = _CurrentDragSource.EndDrag(dragDropEffects, e.Data);
                _CurrentDragSource = null;
            }
            if (dropAllowed)
            {
                _CurrentDragTarget.Drop(dropPoint, dragDropEffects, e, dropTargetObject);
            }
            _CurrentDragSource?.EndDrag(DragDropEffects.None, null);
            // The target is not cleared here. If the drag began in the move handler, that target
            // gets LeaveDrag with a zero point once DoDragDrop returns.
            _CurrentDragSource = null;
        }

        private static void OnDragTargetGiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            e.UseDefaultCursors = true;
            // The combined test holds only when Effects is None. In that case the default cursor
            // is replaced with the no-drop cursor.
            if (!e.Effects.HasFlag(DragDropEffects.Copy) && !e.Effects.HasFlag(DragDropEffects.Move) && e.Effects != DragDropEffects.Link && e.Effects != DragDropEffects.Scroll && e.Effects == DragDropEffects.None)
            {
                e.UseDefaultCursors = false;
                Mouse.SetCursor(UICursors.No);
            }
            e.Handled = true;
        }

        private static DragDropEffects CheckDraggedData(IUIDragTargetProvider target, Point dropPoint, DragEventArgs e = null, DragDropEffects? effects = default)
        {
            if (target == null)
            {
                return DragDropEffects.None;
            }
            // An explicit effects argument overrides the target's SupportedEffects, and a null
            // target yields None.
            DragDropEffects offeredEffects = ((effects.HasValue) ? effects.GetValueOrDefault() : target.SupportedEffects);
            return target.CanDrop(dropPoint, offeredEffects, e, ref _VisualFeedBack);
        }
    }
}
