using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Forwards input raised on an overlay element to the elements found beneath it, by raising a
    /// fresh copy of each event on every target. The source is held only weakly, so the router does
    /// not keep the overlay alive. The overlay's event subscriptions do hold the router, though, so
    /// it lives as long as the overlay does or until Dispose is called.
    /// </summary>
    public class InputEventsRouter : IDisposable
    {
        #region Fields

        /// <summary>
        /// Does router registered all available events
        /// </summary>
        private readonly Boolean _EventsRegistered;

        /// <summary>
        /// Source element
        /// </summary>
        private WeakReference<FrameworkElement> _Source;

        /// <summary>
        /// Target selector function
        /// </summary>
        private Func<InputEventArgs, IEnumerable<FrameworkElement>> _TargetsSelector;

        /// <summary>
        /// Simple recursion protection
        /// </summary>
        private Boolean _ReentrancyLock;

        #endregion

        #region Constructor(s)

        /// <summary>
        /// Input events router constructor
        /// </summary>
        /// <param name="source"></param>
        /// <param name="registerEvents"></param>
        /// <param name="targetsSelector"></param>
        /// <exception cref="ArgumentNullException"></exception>
        public InputEventsRouter(FrameworkElement source,
                                 Boolean registerEvents = true,
                                 Func<InputEventArgs, IEnumerable<FrameworkElement>> targetsSelector = null)
        {
            // validate arguments
            if (source == null)
            {
                // A null source is rejected here because every later step reads the source through
                // the weak reference and would otherwise have nothing to attach to or hit-test
                // against.
                throw new ArgumentNullException(nameof(source));
            }

            // store properties
            _Source = new WeakReference<FrameworkElement>(source);
            // Without a custom selector, the default picks the single element under the input
            // device while skipping the source itself. The router then forwards to whatever the
            // overlay covers.
            _TargetsSelector = targetsSelector ?? NextUnderlyingElementInt;
            // This flag makes AddEventHandler and RemoveEventHandler do nothing and report
            // success. The full set of handlers was attached here already, and adding one again
            // would deliver that event twice.
            _EventsRegistered = registerEvents;

            // if automatic is true register all available handlers
            if (registerEvents)
            {
                // preview mouse
                source.PreviewMouseDown += OnPreviewMouseDown;
                // Every subscription in this block must have a matching unsubscription in Dispose.
                // Any handler added here but not removed there keeps the router attached to the
                // source.
                source.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
                source.PreviewMouseLeftButtonUp += OnPreviewMouseLeftButtonUp;
                source.PreviewMouseMove += OnPreviewMouseMove;
                source.PreviewMouseRightButtonDown += OnPreviewMouseRightButtonDown;
                source.PreviewMouseRightButtonUp += OnPreviewMouseRightButtonUp;
                source.PreviewMouseUp += OnPreviewMouseUp;
                source.PreviewMouseWheel += OnPreviewMouseWheel;

                // mouse
                source.MouseDown += OnMouseDown;
                source.MouseEnter += OnMouseEnter;
                source.MouseLeave += OnMouseLeave;
                source.MouseLeftButtonDown += OnMouseLeftButtonDown;
                source.MouseLeftButtonUp += OnMouseLeftButtonUp;
                source.MouseMove += OnMouseMove;
                source.MouseRightButtonDown += OnMouseRightButtonDown;
                source.MouseRightButtonUp += OnMouseRightButtonUp;
                source.MouseUp += OnMouseUp;
                source.MouseWheel += OnMouseWheel;

                // preview stylus
                source.PreviewStylusButtonDown += OnPreviewStylusButtonDown;
                source.PreviewStylusButtonUp += OnPreviewStylusButtonUp;
                source.PreviewStylusDown += OnPreviewStylusDown;
                source.PreviewStylusInAirMove += OnPreviewStylusInAirMove;
                source.PreviewStylusInRange += OnPreviewStylusInRange;
                source.PreviewStylusMove += OnPreviewStylusMove;
                source.PreviewStylusOutOfRange += OnPreviewStylusOutOfRange;
                source.PreviewStylusSystemGesture += OnPreviewStylusSystemGesture;
                source.PreviewStylusUp += OnPreviewStylusUp;

                // stylus
                source.StylusButtonDown += OnStylusButtonDown;
                source.StylusButtonUp += OnStylusButtonUp;
                source.StylusDown += OnStylusDown;
                source.StylusEnter += OnStylusEnter;
                source.StylusInAirMove += OnStylusInAirMove;
                source.StylusInRange += OnStylusInRange;
                source.StylusLeave += OnStylusLeave;
                source.StylusMove += OnStylusMove;
                source.StylusOutOfRange += OnStylusOutOfRange;
                source.StylusSystemGesture += OnStylusSystemGesture;
                source.StylusUp += OnStylusUp;

                // preview touch
                source.PreviewTouchDown += OnPreviewTouchDown;
                source.PreviewTouchMove += OnPreviewTouchMove;
                source.PreviewTouchUp += OnPreviewTouchUp;

                // touch
                source.TouchDown += OnTouchDown;
                source.TouchEnter += OnTouchEnter;
                source.TouchLeave += OnTouchLeave;
                source.TouchMove += OnTouchMove;
                source.TouchUp += OnTouchUp;

                // preview keys
                source.PreviewKeyDown += OnPreviewKeyDown;
                source.PreviewKeyUp += OnPreviewKeyUp;

                // keys
                source.KeyDown += OnKeyDown;
                source.KeyUp += OnKeyUp;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Unregisters all handlers and releases references
        /// </summary>
        public void Dispose()
        {
            // dispose events
            if (_Source.TryGetTarget(out var source))
            {
                // preview mouse
                source.PreviewMouseDown -= OnPreviewMouseDown;
                source.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
                source.PreviewMouseLeftButtonUp -= OnPreviewMouseLeftButtonUp;
                source.PreviewMouseMove -= OnPreviewMouseMove;
                source.PreviewMouseRightButtonDown -= OnPreviewMouseRightButtonDown;
                source.PreviewMouseRightButtonUp -= OnPreviewMouseRightButtonUp;
                source.PreviewMouseUp -= OnPreviewMouseUp;
                source.PreviewMouseWheel -= OnPreviewMouseWheel;

                // mouse
                source.MouseDown -= OnMouseDown;
                source.MouseEnter -= OnMouseEnter;
                source.MouseLeave -= OnMouseLeave;
                source.MouseLeftButtonDown -= OnMouseLeftButtonDown;
                source.MouseLeftButtonUp -= OnMouseLeftButtonUp;
                source.MouseMove -= OnMouseMove;
                source.MouseRightButtonDown -= OnMouseRightButtonDown;
                source.MouseRightButtonUp -= OnMouseRightButtonUp;
                source.MouseUp -= OnMouseUp;
                source.MouseWheel -= OnMouseWheel;

                // preview stylus
                source.PreviewStylusButtonDown -= OnPreviewStylusButtonDown;
                source.PreviewStylusButtonUp -= OnPreviewStylusButtonUp;
                source.PreviewStylusDown -= OnPreviewStylusDown;
                source.PreviewStylusInAirMove -= OnPreviewStylusInAirMove;
                source.PreviewStylusInRange -= OnPreviewStylusInRange;
                source.PreviewStylusMove -= OnPreviewStylusMove;
                source.PreviewStylusOutOfRange -= OnPreviewStylusOutOfRange;
                source.PreviewStylusSystemGesture -= OnPreviewStylusSystemGesture;
                source.PreviewStylusUp -= OnPreviewStylusUp;

                // stylus
                source.StylusButtonDown -= OnStylusButtonDown;
                source.StylusButtonUp -= OnStylusButtonUp;
                source.StylusDown -= OnStylusDown;
                source.StylusEnter -= OnStylusEnter;
                source.StylusInAirMove -= OnStylusInAirMove;
                source.StylusInRange -= OnStylusInRange;
                source.StylusLeave -= OnStylusLeave;
                source.StylusMove -= OnStylusMove;
                source.StylusOutOfRange -= OnStylusOutOfRange;
                source.StylusSystemGesture -= OnStylusSystemGesture;
                source.StylusUp -= OnStylusUp;

                // preview touch
                source.PreviewTouchDown -= OnPreviewTouchDown;
                source.PreviewTouchMove -= OnPreviewTouchMove;
                source.PreviewTouchUp -= OnPreviewTouchUp;

                // touch
                source.TouchDown -= OnTouchDown;
                source.TouchEnter -= OnTouchEnter;
                source.TouchLeave -= OnTouchLeave;
                source.TouchMove -= OnTouchMove;
                source.TouchUp -= OnTouchUp;

                // preview keys
                source.PreviewKeyDown -= OnPreviewKeyDown;
                source.PreviewKeyUp -= OnPreviewKeyUp;

                // keys
                source.KeyDown -= OnKeyDown;
                source.KeyUp -= OnKeyUp;
            }

            // dispose properties
            _Source = null;
            _TargetsSelector = null;
        }

        /// <summary>
        /// Add event handler
        /// </summary>
        /// <param name="eventName"></param>
        /// <returns></returns>
        public Boolean AddEventHandler(String eventName)
        {
            // if events are registered there is no need to add any
            if (_EventsRegistered)
            {
                // This returns true without doing anything: all handlers are already attached, so
                // adding the named one again would make it fire twice.
                return true;
            }

            // try to get source param
            if (_Source.TryGetTarget(out var source))
            {
                // try to get target dynamic event
                var eventInfo = source.GetType().GetEvent(eventName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy);
                // The handler is looked up by naming convention, so the event name must match the
                // suffix of a private "On..." method in this class. For example, "MouseMove" finds
                // OnMouseMove. If either the event or the method is missing, nothing is attached
                // and false is returned.
                var methodInfo = GetType().GetMethod("On" + eventName, BindingFlags.Instance | BindingFlags.NonPublic);
                if (methodInfo != null && eventInfo?.EventHandlerType != null)
                {
                    // create event handler and assign it to dynamic event
                    var eventDelegate = methodInfo.CreateDelegate(eventInfo.EventHandlerType, this);
                    // CreateDelegate throws ArgumentException if the handler's parameter types are
                    // not compatible with the event's delegate type. Each "On..." method must
                    // therefore take the argument type that its event declares.
                    eventInfo.AddEventHandler(source, eventDelegate);
                    return true;
                }
            }

            // return info if possible
            return false;
        }

        /// <summary>
        /// Remove event handler
        /// </summary>
        /// <param name="eventName"></param>
        /// <returns></returns>
        public Boolean RemoveEventHandler(String eventName)
        {
            // if events are registered there is no need to remove any
            if (_EventsRegistered)
            {
                // This mirrors AddEventHandler: when all events were attached in the constructor,
                // they are only removed together in Dispose. Removing one here would also
                // desynchronise the two paths.
                return true;
            }

            // try to get source param
            if (_Source.TryGetTarget(out var source))
            {
                // try to get target dynamic event
                var eventInfo = source.GetType().GetEvent(eventName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy);
                // The handler is resolved with the same naming convention as AddEventHandler, so
                // the two methods stay symmetric for any given event name.
                var methodInfo = GetType().GetMethod("On" + eventName, BindingFlags.Instance | BindingFlags.NonPublic);
                if (methodInfo != null && eventInfo?.EventHandlerType != null)
                {
                    // create event handler and remove it from dynamic event
                    var eventDelegate = methodInfo.CreateDelegate(eventInfo.EventHandlerType, this);
                    // A delegate built fresh from the same method and target compares equal to the
                    // one added earlier, so this removes the earlier subscription. Removing a
                    // handler that was never added has no effect.
                    eventInfo?.RemoveEventHandler(source, eventDelegate);
                    return true;
                }
            }

            // return info if possible
            return false;
        }

        /// <summary>
        /// Provides next element underneath active input device
        /// </summary>
        /// <param name="device"></param>
        /// <param name="toSkip"></param>
        /// <returns></returns>
        private static FrameworkElement NextUnderlyingElement(InputDevice device, params FrameworkElement[] toSkip)
        {
            // nothing if not passed
            if (device != null)
            {
                // try to get absolute position and directly over items
                var devicePosition = GetPosition((dynamic) device, ApplicationResources.Instance.VisualTreeRoot) as Point?;
                // The dynamic casts pick the GetPosition and GetDirectlyOver overloads by the
                // device's runtime type. A device type with no specific overload, such as a
                // keyboard, falls back to the InputDevice versions, which return null. The method
                // then returns null, so key events find no target through this default path.
                var devicePositionOverElement = GetDirectlyOver((dynamic) device);

                // only if there is a position and the device is over an element to skip
                if (devicePosition.HasValue && devicePositionOverElement != null && toSkip.Any(tse => ReferenceEquals(tse, devicePositionOverElement)))
                {
                    // try to hit device position marked element
                    HitTestResult hit = null;
                    // This method searches only while the device is directly over one of the
                    // skipped elements; otherwise it returns null. When the input is already over
                    // some other element, WPF delivers the event there itself and nothing needs
                    // forwarding.
                    if (devicePosition.HasValue)
                    {
                        // The device position is measured relative to the same visual tree root
                        // that the hit test starts from. Both must stay the same element, or the
                        // point and the tree would use different coordinate spaces.
                        var parameters = new PointHitTestParameters(devicePosition.Value);
                        // The filter compares elements by reference equality, so only the exact
                        // instances in toSkip are passed over. Their children are still tested, so
                        // content nested inside the overlay can still be hit.
                        VisualTreeHelper.HitTest(ApplicationResources.Instance.VisualTreeRoot,
                                                 elem =>
                                                 {
                                                     // ignore elements to skip but keep their children
                                                     return toSkip.Any(tse => tse == elem as FrameworkElement)
                                                                ? HitTestFilterBehavior.ContinueSkipSelf
                                                                : HitTestFilterBehavior.Continue;
                                                 },
                                                 ir =>
                                                 {
                                                     // Hit testing reports results from the topmost
                                                     // visual downward. Stopping at the first result
                                                     // therefore keeps the frontmost visual under the
                                                     // point that is not a skipped element.
                                                     hit = ir;
                                                     return HitTestResultBehavior.Stop;
                                                 },
                                                 parameters);
                    }

                    // return underlying item
                    return hit?.VisualHit as FrameworkElement;
                }
            }

            // no info
            return null;
        }

        /// <summary>
        /// Provides target selector function
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        private IEnumerable<FrameworkElement> NextUnderlyingElementInt(InputEventArgs args)
        {
            // get device
            var device = args?.Device;

            // try to get source and next underlying element and provide if possible
            var element = _Source.TryGetTarget(out var source) ? NextUnderlyingElement(device, source) : null;
            // The result is null whenever the source has already been collected, the device is
            // null, or the hit visual is not a FrameworkElement. In every one of those cases the
            // event is not forwarded.
            return element != null ? new[] {element} : Enumerable.Empty<FrameworkElement>();
        }

        #region Inputs helper methods

        /// <summary>
        /// Get relative position
        /// </summary>
        /// <param name="device"></param>
        /// <param name="relativeTo"></param>
        /// <returns></returns>
        private static Point? GetPosition(InputDevice device,
                                          FrameworkElement relativeTo)
        {
            // nothing by default
            return null;
        }

        /// <summary>
        /// Mouse and stylus positions come directly from the device. Touch positions go through
        /// GetTouchPoint, because TouchDevice has no GetPosition method.
        /// </summary>
        private static Point? GetPosition(MouseDevice device,
                                          FrameworkElement relativeTo)
        {
            return device.GetPosition(relativeTo);
        }

        private static Point? GetPosition(StylusDevice device,
                                          FrameworkElement relativeTo)
        {
            return device.GetPosition(relativeTo);
        }

        private static Point? GetPosition(TouchDevice device,
                                          FrameworkElement relativeTo)
        {
            return device.GetTouchPoint(relativeTo).Position;
        }

        /// <summary>
        /// Directly over element
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        private static IInputElement GetDirectlyOver(InputDevice device)
        {
            // nothing by default
            return null;
        }

        /// <summary>
        /// These overloads exist so that the dynamic call above can bind to each device type's
        /// DirectlyOver. The three device classes share no common member that exposes it.
        /// </summary>
        private static IInputElement GetDirectlyOver(MouseDevice device)
        {
            return device.DirectlyOver;
        }

        private static IInputElement GetDirectlyOver(StylusDevice device)
        {
            return device.DirectlyOver;
        }

        private static IInputElement GetDirectlyOver(TouchDevice device)
        {
            return device.DirectlyOver;
        }

        #endregion

        #region Events helper methods

        /// <summary>
        /// Is a per-button mouse event, which the framework raises again from the generic one
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        private static Boolean IsButtonSpecificEvent(InputEventArgs args)
        {
            return args is MouseButtonEventArgs
                   && args.RoutedEvent != Mouse.PreviewMouseDownEvent
                   && args.RoutedEvent != Mouse.PreviewMouseUpEvent
                   && args.RoutedEvent != Mouse.MouseDownEvent
                   && args.RoutedEvent != Mouse.MouseUpEvent;
        }

        /// <summary>
        /// Route event on target
        /// </summary>
        /// <param name="args"></param>
        private void RouteEventOnTarget(InputEventArgs args)
        {
            // recursion protection
            if (_ReentrancyLock)
            {
                // A forwarded event raised on a target can route back through the source's
                // handlers, for example when the target is an ancestor of the overlay or the same
                // instance. Returning early here stops that event from being forwarded again and
                // looping.
                return;
            }

            // with all events registered, the forwarded generic button event is raised again on
            // the target as its per-button event, so the per-button one is not forwarded
            if (_EventsRegistered && IsButtonSpecificEvent(args))
            {
                return;
            }

            // find targets
            var targets = _TargetsSelector?.Invoke(args);
            // A null result from the selector means nothing to do. The lock is taken only after
            // this check, so a selector that returns null never leaves the flag set.
            if (targets != null)
            {
                // enable lock
                _ReentrancyLock = true;

                // The lock is released in finally so that an exception thrown by a target's
                // handler does not leave the router permanently ignoring input.
                try
                {
                    // for each target perform action
                    foreach (var target in targets)
                    {
                        // if can handle event
                        if (target.CheckAccess())
                        {
                            // create target event and handle it
                            if (CreateAndHandleEventArgs(args, target)) 
                                args.Handled = true;
                        }
                        // otherwise let target's dispatcher handle event asynchronously
                        else
                        {
                            // A target owned by another dispatcher cannot be touched from this
                            // thread, so the event is queued onto that dispatcher instead. The
                            // queued work runs after this method returns and after the lock is
                            // released. Its Handled result therefore arrives too late to affect
                            // the original event's routing, and it is also unprotected by the
                            // reentrancy lock.
                            target.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                                          () =>
                                                                    {
                                                                        // create target event and handle it
                                                                        if (CreateAndHandleEventArgs(args, target)) 
                                                                            args.Handled = true;
                                                                    });
                        }
                    }
                }
                finally
                {
                    // disable lock
                    _ReentrancyLock = false;
                }
            }
        }

        /// <summary>
        /// Create and handle new event args
        /// </summary>
        /// <param name="args"></param>
        /// <param name="target"></param>
        private Boolean CreateAndHandleEventArgs(InputEventArgs args, FrameworkElement target)
        {
            // if element can accept actions
            if (target.IsEnabled && target.Visibility != Visibility.Collapsed)
            {
                // create target event
                if (CreateEventArgs((dynamic) args, target) is InputEventArgs newArgs)
                {
                    // raise token up
                    target.RaiseEvent(newArgs);
                    // The original event is marked handled only when a target handled its own
                    // copy. A target that merely received the event does not stop routing on the
                    // source.
                    return newArgs.Handled;
                }
            }

            // not handled
            return false;
        }

        #endregion

        #region Create event methods

        /// <summary>
        /// Create new event
        /// </summary>
        /// <param name="args"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        private static MouseEventArgs CreateEventArgs(MouseEventArgs args, FrameworkElement target)
        {
            // new argument for raising down
            return new MouseEventArgs(args.MouseDevice, args.Timestamp, args.StylusDevice) {RoutedEvent = args.RoutedEvent, Source = target};
        }

        /// <summary>
        /// Create new event
        /// </summary>
        /// <param name="args"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        private static MouseWheelEventArgs CreateEventArgs(MouseWheelEventArgs args, FrameworkElement target)
        {
            // new argument for raising down
            return new MouseWheelEventArgs(args.MouseDevice, args.Timestamp, args.Delta) {RoutedEvent = args.RoutedEvent, Source = target};
        }

        /// <summary>
        /// Create new event
        /// </summary>
        /// <param name="args"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        private static MouseButtonEventArgs CreateEventArgs(MouseButtonEventArgs args, FrameworkElement target)
        {
            // new argument for raising down
            return new MouseButtonEventArgs(args.MouseDevice, args.Timestamp, args.ChangedButton, args.StylusDevice)
                   {
                       RoutedEvent = args.RoutedEvent,
                       Source = target
                   };
        }

        /// <summary>
        /// Create new event
        /// </summary>
        /// <param name="args"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        private static StylusEventArgs CreateEventArgs(StylusEventArgs args, FrameworkElement target)
        {
            // new argument for raising down
            return new StylusEventArgs(args.StylusDevice, args.Timestamp) {RoutedEvent = args.RoutedEvent, Source = target};
        }

        /// <summary>
        /// Create new event
        /// </summary>
        /// <param name="args"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        private static StylusButtonEventArgs CreateEventArgs(StylusButtonEventArgs args, FrameworkElement target)
        {
            // new argument for raising down
            return new StylusButtonEventArgs(args.StylusDevice, args.Timestamp, args.StylusButton)
                   {
                       RoutedEvent = args.RoutedEvent,
                       Source = target
                   };
        }

        /// <summary>
        /// Create new event
        /// </summary>
        /// <param name="args"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        private static StylusDownEventArgs CreateEventArgs(StylusDownEventArgs args, FrameworkElement target)
        {
            // new argument for raising down
            return new StylusDownEventArgs(args.StylusDevice, args.Timestamp) {RoutedEvent = args.RoutedEvent, Source = target};
        }

        /// <summary>
        /// Create new event
        /// </summary>
        /// <param name="args"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        private static StylusSystemGestureEventArgs CreateEventArgs(StylusSystemGestureEventArgs args, FrameworkElement target)
        {
            // new argument for raising down
            return new StylusSystemGestureEventArgs(args.StylusDevice, args.Timestamp, args.SystemGesture)
                   {
                       RoutedEvent = args.RoutedEvent,
                       Source = target
                   };
        }

        /// <summary>
        /// Create new event
        /// </summary>
        /// <param name="args"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        private static TouchEventArgs CreateEventArgs(TouchEventArgs args, FrameworkElement target)
        {
            // new argument for raising down
            return new TouchEventArgs(args.TouchDevice, args.Timestamp) {RoutedEvent = args.RoutedEvent, Source = target};
        }

        /// <summary>
        /// Create new event
        /// </summary>
        /// <param name="args"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        private static KeyEventArgs CreateEventArgs(KeyEventArgs args, FrameworkElement target)
        {
            // new argument for raising down
            return new KeyEventArgs(args.KeyboardDevice, args.InputSource, args.Timestamp, args.Key) {RoutedEvent = args.RoutedEvent, Source = target};
        }

        /// <summary>
        /// Create new event
        /// </summary>
        /// <param name="args"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        private static InputEventArgs CreateEventArgs(InputEventArgs args, FrameworkElement target)
        {
            // cannot create any
            return null;
        }

        #endregion

        #endregion

        #region Event handlers

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnPreviewMouseMove(object sender, MouseEventArgs args)
        {
            // Every handler below only forwards its arguments. Its name must stay "On" plus the
            // event name, because AddEventHandler and RemoveEventHandler find handlers by that
            // pattern.
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnPreviewMouseRightButtonUp(object sender, MouseButtonEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnPreviewMouseUp(object sender, MouseButtonEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnMouseEnter(object sender, MouseEventArgs args)
        {
            // The forwarded enter and leave events are raised directly on the target. They
            // therefore reach it even when WPF's own enter and leave tracking has not changed for
            // that target.
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnMouseLeave(object sender, MouseEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnMouseMove(object sender, MouseEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnMouseDown(object sender, MouseButtonEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnMouseRightButtonDown(object sender, MouseButtonEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnMouseRightButtonUp(object sender, MouseButtonEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnMouseUp(object sender, MouseButtonEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnMouseWheel(object sender, MouseWheelEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnPreviewStylusInAirMove(object sender, StylusEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnPreviewStylusInRange(object sender, StylusEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnPreviewStylusMove(object sender, StylusEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnPreviewStylusOutOfRange(object sender, StylusEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnPreviewStylusUp(object sender, StylusEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnPreviewStylusButtonDown(object sender, StylusButtonEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnPreviewStylusButtonUp(object sender, StylusButtonEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnPreviewStylusDown(object sender, StylusDownEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnPreviewStylusSystemGesture(object sender, StylusSystemGestureEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnStylusEnter(object sender, StylusEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnStylusInAirMove(object sender, StylusEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnStylusInRange(object sender, StylusEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnStylusLeave(object sender, StylusEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnStylusMove(object sender, StylusEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnStylusOutOfRange(object sender, StylusEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnStylusUp(object sender, StylusEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnStylusButtonDown(object sender, StylusButtonEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnStylusButtonUp(object sender, StylusButtonEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnStylusDown(object sender, StylusDownEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnStylusSystemGesture(object sender, StylusSystemGestureEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnPreviewTouchDown(object sender, TouchEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnPreviewTouchMove(object sender, TouchEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnPreviewTouchUp(object sender, TouchEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnTouchDown(object sender, TouchEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnTouchEnter(object sender, TouchEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnTouchLeave(object sender, TouchEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnTouchMove(object sender, TouchEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnTouchUp(object sender, TouchEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnPreviewKeyDown(object sender, KeyEventArgs args)
        {
            // Key events reach a target only when a custom selector supplies one. The default
            // selector returns no targets for the keyboard, because it has no position or
            // directly-over element.
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnPreviewKeyUp(object sender, KeyEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnKeyDown(object sender, KeyEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        /// <summary>
        /// Routes event to targets
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnKeyUp(object sender, KeyEventArgs args)
        {
            RouteEventOnTarget(args);
        }

        #endregion
    }
}
