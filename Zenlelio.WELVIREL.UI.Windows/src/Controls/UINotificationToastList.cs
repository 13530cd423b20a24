/*
 * Shows notifications as a vertically scrolling stack, with the last collection item on top,
 * animates insertions, removals and scrolling, and, when ExpiredItemAction is set, passes each
 * item to that action five seconds after it arrives. The control copies its ItemsSource into a
 * private ObservableCollection that the template's items container displays. A weak events handler
 * replays the source's Add, Remove and Reset changes onto that copy, so a removal can wait for its
 * animation to finish. A nested panel lays the rows out in reverse order from a scroll position
 * and publishes that position, the item count and the visible count into the container's
 * UISettings variables, which the scroll buttons read. Initialize builds the handler, the copy and
 * the panel, and must run before any change is handled; Release takes them down again.
 */
#pragma warning disable 1591
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Displays a vertical list of <see cref="IUINotification"/> items, with expiration and additional scroll buttons.
    /// </summary>
    [TemplatePart(Name = SCROLL_BUTTON_NEXT_NAME, Type = typeof(Button))]
    [TemplatePart(Name = SCROLL_BUTTON_PREV_NAME, Type = typeof(Button))]
    public sealed class UINotificationToastList : UIItemsSourceControl<IEnumerable<IUINotification>>
    {
        /// <summary>
        /// Public automation identifier, hidden from editor completion by EditorBrowsable(Never).
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string AUTOMATIONID_PART_NOTIFICATION_TOAST = "UINotificationToastItem";

        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string AUTOMATIONID_NEXT_SCROLL_BUTTON = "UINotificationToastListNextScrollButton";

        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string AUTOMATIONID_PREV_SCROLL_BUTTON = "UINotificationToastListPrevScrollButton";

        /// <summary>
        /// Name of the template part looked up in Initialize; the result is used without a null
        /// check, so the control template has to contain a Button with this name.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal const string SCROLL_BUTTON_NEXT_NAME = "PART_ScrollButtonNext";

        [EditorBrowsable(EditorBrowsableState.Never)]
        internal const string SCROLL_BUTTON_PREV_NAME = "PART_ScrollButtonPrev";

        /// <summary>
        /// Interval of every expiry timer, set to five seconds in the static constructor; each
        /// batch of arriving items gets its own timer with this delay.
        /// </summary>
        private static readonly TimeSpan _ExpirationDelay;
        private Button _ScrollButtonPrev;
        private Button _ScrollButtonNext;
        /// <summary>
        /// Built once in the constructor. Their CanExecute reads the UISettings variables that the
        /// panel pushes onto the items container, and OnMouseWheel casts them back to RelayCommand
        /// to re-run those checks.
        /// </summary>
        private readonly ICommand<ItemsControl> _ScrollButtonPrevCommand;
        private readonly ICommand<ItemsControl> _ScrollButtonNextCommand;
        /// <summary>
        /// Weak subscription to the source's target and collection changes. It is created once in
        /// Initialize and disposed in Release, and OnItemsSourceChanged does nothing while it is
        /// null.
        /// </summary>
        private IUIWeakCollectionAndPropertiesEventsHandler<IEnumerable<IUINotification>> _ItemsSourceEventsHandler;
        /// <summary>
        /// Mirror of ItemsSource that the items container actually shows. A removal reaches it only
        /// after the remove animation completes, so it can briefly hold items the source no longer
        /// has.
        /// </summary>
        private ObservableCollection<IUINotification> _InternalItemCollection;

        #region Public properties

        /// <summary>
        /// Gets or sets an action, that will be executed for each new item after 5 seconds delay. If no action is
        /// defined, than item will be deleted automatically.
        /// </summary>
        [Category(nameof(UI))]
        [Description("Gets or sets an action, that will be executed for each new item after 5 " +
                     "seconds delay. If no action is defined, than item will be deleted " +
                     "automatically.")]
        public Action<IUINotification> ExpiredItemAction
        {
            get => (Action<IUINotification>) GetValue(ExpiredItemActionProperty);
            set => SetValue(ExpiredItemActionProperty, value);
        }

        /// <summary>
        /// Gets or sets, if the list should be animated when items are added or removed from list.
        /// </summary>
        public bool IsAnimated
        {
            get => (bool) GetValue(IsAnimatedProperty);
            set => SetValue(IsAnimatedProperty, value);
        }

        #endregion Public properties

        #region Dependency properties

        /// <summary>
        /// Defaults to null. While it is null, SetupTimer starts no timer, so no item is acted on
        /// or removed by expiry.
        /// </summary>
        public static readonly DependencyProperty ExpiredItemActionProperty =
            DependencyProperty.Register(nameof(ExpiredItemAction), typeof(Action<IUINotification>),
                typeof(UINotificationToastList), new PropertyMetadata(null));

        /// <summary>
        /// Defaults to true and invalidates arrange when changed; Initialize binds the panel's own
        /// IsAnimated to it.
        /// </summary>
        public static readonly DependencyProperty IsAnimatedProperty = DependencyProperty.Register(
            nameof(IsAnimated), typeof(bool), typeof(UINotificationToastList),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsArrange));

        #endregion Dependency properties

        #region Static constructor

        static UINotificationToastList()
        {
            _ExpirationDelay = new TimeSpan(0, 0, 5);
            // For a UINotificationToastList value, this converter produces an action that removes
            // the item from an IList ItemsSource, which matches the type of ExpiredItemAction.
            DefaultExpiredItemActionCreator = new DefaultExpiredItemActionCreatorInt();
            // Makes the control look up a style keyed by its own type rather than by its base
            // type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UINotificationToastList),
                new FrameworkPropertyMetadata(typeof(UINotificationToastList)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UINotificationToastList"/> class.
        /// </summary>
        public UINotificationToastList()
        {
            // Prev moves toward reverse index 0, the top row. It can run only while Variable1 on
            // the container (the panel's first visible reverse index) is above 0. The panel is
            // searched in the container's visual tree on every run, so nothing happens before one
            // has been generated.
            _ScrollButtonPrevCommand = new RelayCommand<ItemsControl>(itemsControl =>
            {
                var panel = itemsControl.FindVisualChildren<UINotificationToastListPanel>().FirstOrDefault();
                panel?.ScrollDown();
            }, itemsControl => UISettings.GetVariable1(itemsControl) is int variable1 && variable1 > 0);
            // Next moves to higher reverse indexes while first index < item count − visible count,
            // the same test as the panel's CanScrollUp. Example: with 8 items, 3 visible and first
            // index 5, the test 5 < 5 is false, because the last row is already in view.
            _ScrollButtonNextCommand = new RelayCommand<ItemsControl>(itemsControl =>
            {
                var panel = itemsControl.FindVisualChildren<UINotificationToastListPanel>().FirstOrDefault();
                panel?.ScrollUp();
            }, itemsControl =>
            {
                return UISettings.GetVariable1(itemsControl) is int variable1
                       && UISettings.GetVariable2(itemsControl) is int variable2
                       && UISettings.GetVariable3(itemsControl) is int variable3
                       && variable1 < variable2 - variable3;
            });
        }

        #endregion Static constructor

        #region Protected methods

        /// <summary>
        /// Wires the template parts and the container. Each block is guarded by a null check, so a
        /// repeated call leaves parts that already exist alone, and Release nulls those fields so
        /// the next call rebuilds them.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            var itemsContainer = GetItemsContainer();
            
            if(itemsContainer != null)
            {
                // Whatever ItemsPanel the template supplies is replaced by the toast panel, unless
                // the template already uses it.
                if(itemsContainer.ItemsPanel?.VisualTree?.Type != typeof(UINotificationToastListPanel))
                {
                    var factory = new FrameworkElementFactory(typeof(UINotificationToastListPanel));
                    // Padding and IsAnimated flow from this control into the panel.
                    factory.SetBinding(UINotificationToastListPanel.PaddingProperty,
                        new Binding {Source = this, Path = new PropertyPath(PaddingProperty)});
                    factory.SetBinding(UINotificationToastListPanel.IsAnimatedProperty,
                        new Binding {Source = this, Path = new PropertyPath(IsAnimatedProperty)});
                    // The three counters flow the other way. OneWayToSource copies the panel's
                    // first visible reverse index, item count and visible count into UISettings
                    // Variable1, Variable2 and Variable3 on the container, where the commands and
                    // the button bindings read them.
                    factory.SetBinding(UINotificationToastListPanel.FirstVisibleItemReverseIndexProperty,
                        new Binding
                        {
                            Source = itemsContainer, Path = new PropertyPath(UISettings.Variable1Property),
                            Mode = BindingMode.OneWayToSource,
                        });
                    factory.SetBinding(UINotificationToastListPanel.ItemsCountProperty, new Binding
                    {
                        Source = itemsContainer, Path = new PropertyPath(UISettings.Variable2Property),
                        Mode = BindingMode.OneWayToSource,
                    });
                    factory.SetBinding(UINotificationToastListPanel.VisibleItemsCountProperty, new Binding
                    {
                        Source = itemsContainer, Path = new PropertyPath(UISettings.Variable3Property),
                        Mode = BindingMode.OneWayToSource,
                    });
                    itemsContainer.ItemsPanel = new ItemsPanelTemplate(factory);
                }
            }

            // The mirror is built only while the container has no ItemsSource or selector of its
            // own, and only once until Release. When ItemsSource is still null here,
            // OnItemsSourceChanged builds the mirror later.
            if(_InternalItemCollection == null && itemsContainer != null && itemsContainer.ItemsSource == null &&
               itemsContainer.ItemTemplateSelector == null && ItemsSource != null)
            {
                _InternalItemCollection = new ObservableCollection<IUINotification>(ItemsSource);
                // Every item gets the same DataTemplate, the one keyed by typeof(IUINotification)
                // in the container's resources.
                itemsContainer.ItemTemplateSelector = new ItemsDataTemplateSelector(itemsContainer);
                itemsContainer.ItemsSource = _InternalItemCollection;
            }

            // The handler sends target changes to OnItemsSourceTargetChanged and collection events
            // to OnItemsSourceCollectionChanged. Its Target is set here only if a source already
            // exists; otherwise OnItemsSourceChanged sets it.
            if(_ItemsSourceEventsHandler == null)
            {
                _ItemsSourceEventsHandler =
                    ((IUIWeakEventListenerServiceExt)new UIWeakEventListenerService())
                        .CreateWeakCollectionAndPropertiesEventsHandler<IEnumerable<IUINotification>,
                            IUINotification>(OnItemsSourceTargetChanged, OnItemsSourceCollectionChanged);
                if(ItemsSource != null)
                    _ItemsSourceEventsHandler.Target = ItemsSource;
            }


            if(_ScrollButtonPrev == null)
            {
                _ScrollButtonPrev = GetTemplateChild<Button>(SCROLL_BUTTON_PREV_NAME);
                // The items container is the command parameter, because that is where the commands
                // look for the panel and the UISettings variables.
                _ScrollButtonPrev.CommandParameter = itemsContainer;
                _ScrollButtonPrev.Command = _ScrollButtonPrevCommand;

                // The button's own Variable1 combines the container's Variable3 (visible count)
                // and Variable2 (item count) through the IsSmallerThan converter.
                BindingOperations.SetBinding(_ScrollButtonPrev, UISettings.Variable1Property, new MultiBinding
                {
                    Converter = IsSmallerThan.Instance,
                    Bindings =
                    {
                        new Binding
                        {
                            Source = itemsContainer, Path = new PropertyPath(UISettings.Variable3Property),
                        },
                        new Binding
                        {
                            Source = itemsContainer, Path = new PropertyPath(UISettings.Variable2Property),
                        },
                    },
                });

                // The button's Variable2 joins that result, through LogicalAnd, with the visible
                // count passed through IsGreaterThanParameter against 0; this flag drives the
                // button's visibility.
                BindingOperations.SetBinding(_ScrollButtonPrev, UISettings.Variable2Property, new MultiBinding
                {
                    Converter = LogicalAnd.Instance,
                    Bindings =
                    {
                        new Binding
                        {
                            RelativeSource = RelativeSource.Self, Path = new PropertyPath(UISettings.Variable1Property),
                        },
                        new Binding
                        {
                            Source = itemsContainer, Path = new PropertyPath(UISettings.Variable3Property),
                            Converter = IsGreaterThanParameter.Instance, ConverterParameter = 0,
                        },
                    },
                });


                // The flag in the button's Variable2 becomes the prev button's Visibility through
                // BoolToVisibilityHidden.
                BindingOperations.SetBinding(_ScrollButtonPrev, VisibilityProperty, new Binding
                {
                    RelativeSource = RelativeSource.Self, Path = new PropertyPath(UISettings.Variable2Property),
                    Converter = BoolToVisibilityHidden.Instance,
                });
            }

            if(_ScrollButtonNext == null)
            {
                _ScrollButtonNext = GetTemplateChild<Button>(SCROLL_BUTTON_NEXT_NAME);
                _ScrollButtonNext.CommandParameter = itemsContainer;
                _ScrollButtonNext.Command = _ScrollButtonNextCommand;

                // The next button copies the prev button's Visibility, so both buttons show or
                // hide together. This relies on _ScrollButtonPrev having been set by the block
                // above.
                BindingOperations.SetBinding(_ScrollButtonNext, VisibilityProperty, new Binding
                {
                    Source = _ScrollButtonPrev, Path = new PropertyPath(VisibilityProperty),
                });
            }
        }

        /// <summary>
        /// Detaches what Initialize attached and nulls the fields, so the null checks in the next
        /// Initialize rebuild each part.
        /// </summary>
        protected override void Release()
        {
            if(_ScrollButtonPrev != null)
            {
                BindingOperations.ClearBinding(_ScrollButtonPrev, UISettings.Variable1Property);
                BindingOperations.ClearBinding(_ScrollButtonPrev, VisibilityProperty);
                _ScrollButtonPrev.Command = null;
                _ScrollButtonPrev.CommandParameter = null;
                _ScrollButtonPrev = null;
            }

            if(_ScrollButtonNext != null)
            {
                BindingOperations.ClearBinding(_ScrollButtonNext, VisibilityProperty);
                _ScrollButtonNext.Command = null;
                _ScrollButtonNext.CommandParameter = null;
                _ScrollButtonNext = null;
            }

            _ItemsSourceEventsHandler?.Dispose();
            _ItemsSourceEventsHandler = null;

            var itemsContainer = GetItemsContainer();

            if(itemsContainer != null)
            {
                // Clearing ItemsSource and the selector returns the container to the empty state
                // that the mirror-building checks in Initialize and OnItemsSourceChanged require.
                itemsContainer.ItemsSource = null;
                itemsContainer.ItemTemplateSelector = null;
            }

            _InternalItemCollection = null;

            base.Release();
        }

        /// <summary>
        /// Acts only after Initialize has created the handler. The method builds the mirror if it
        /// is still missing, then retargets the handler to the new source; a mirror that already
        /// exists is kept as it is.
        /// </summary>
        protected override void OnItemsSourceChanged(IEnumerable<IUINotification> oldValue,
            IEnumerable<IUINotification> newValue)
        {
            if(_ItemsSourceEventsHandler != null)
            {
                var itemsContainer = GetItemsContainer();

                if(_InternalItemCollection == null && itemsContainer != null && itemsContainer.ItemsSource == null &&
                   itemsContainer.ItemTemplateSelector == null && newValue != null)
                {
                    _InternalItemCollection = new ObservableCollection<IUINotification>(newValue);
                    itemsContainer.ItemTemplateSelector = new ItemsDataTemplateSelector(itemsContainer);
                    itemsContainer.ItemsSource = _InternalItemCollection;
                }

                _ItemsSourceEventsHandler.Target = newValue;
            }
        }

        /// <summary>
        /// These hooks return null for the items, ItemsSource, ItemTemplate and selector; this
        /// class sets the container's ItemsSource and ItemTemplateSelector itself.
        /// </summary>
        protected override IList GetItemsContainerItems()
        {
            return null;
        }

        protected override DependencyProperty GetItemsContainerItemsSource()
        {
            return null;
        }

        protected override DependencyProperty GetItemsContainerItemTemplate()
        {
            return null;
        }

        protected override DependencyProperty GetItemsContainerItemTemplateSelector()
        {
            return null;
        }

        /// <summary>
        /// Wheel down (negative Delta) calls ScrollUp toward higher reverse indexes, and wheel up
        /// calls ScrollDown toward the top row. Afterwards the CanExecute of both commands is
        /// raised again so the buttons follow the new position.
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);

            // The panel is used without a null check, so a wheel event needs the panel to exist in
            // the container's visual tree.
            var panel = GetPanel();

            if(e.Delta < 0)
            {
                if(panel.CanScrollUp())
                    panel.ScrollUp();
            }
            else
            {
                if(panel.CanScrollDown())
                    panel.ScrollDown();
            }

            ((RelayCommand<ItemsControl>) _ScrollButtonNextCommand).RaiseCanExecuteChanged();
            ((RelayCommand<ItemsControl>) _ScrollButtonPrevCommand).RaiseCanExecuteChanged();
        }

        #endregion Protected methods

        #region Private methods

        /// <summary>
        /// When the handler receives a new source, every item in it gets an expiry timer. The timer
        /// holds the items through weak references, so it does not keep notifications alive on its
        /// own.
        /// </summary>
        private void OnItemsSourceTargetChanged(IEnumerable<IUINotification> oldValue,
            IEnumerable<IUINotification> newValue)
        {
            if(newValue != null)
                SetupTimer(newValue.Select(item => new WeakReference<IUINotification>(item)).ToList());
        }

        /// <summary>
        /// Replays source changes onto the mirror. Only Reset, Remove and Add are handled; Replace,
        /// Move and argument objects of any other type are ignored.
        /// </summary>
        private void OnItemsSourceCollectionChanged(IEnumerable<IUINotification> target, object args)
        {
            if(!(args is NotifyCollectionChangedEventArgs notifyArgs))
                return;

            var itemsContainer = GetItemsContainer();

            // On Reset, the items still in the source get new timers and the mirror is emptied; no
            // items are copied back into it here.
            if(notifyArgs.Action == NotifyCollectionChangedAction.Reset)
            {
                SetupTimer(target?.Select(item => new WeakReference<IUINotification>(item)).ToList());
                _InternalItemCollection.Clear();
            }
            else if(notifyArgs.Action == NotifyCollectionChangedAction.Remove && notifyArgs.OldItems != null)
            {
                // The removed items travel with their old start index, so HandleItemRemoval can
                // work out their rows in the panel.
                var oldItems = notifyArgs.OldItems.Cast<IUINotification>().ToList();

                HandleItemRemoval(oldItems, itemsContainer, notifyArgs.OldStartingIndex);
            }
            else if(notifyArgs.Action == NotifyCollectionChangedAction.Add && notifyArgs.NewItems != null)
            {
                // Added items are wrapped in weak references before HandleItemAdd, which both
                // starts their timer and inserts them.
                var newItems = notifyArgs.NewItems.Cast<IUINotification>()
                    .Select(item => new WeakReference<IUINotification>(item)).ToList();

                HandleItemAdd(newItems, notifyArgs.NewStartingIndex);
            }
        }

        /// <summary>
        /// Inserts each added item into the mirror at its source index. From the item's reverse
        /// index it then chooses to queue an add animation, to shift the scroll position, or, when
        /// IsAnimated is false, to do neither.
        /// </summary>
        private void HandleItemAdd(List<WeakReference<IUINotification>> newItems, int startIndex)
        {
            SetupTimer(newItems);

            var panel = GetPanel();
            var currentIndex = startIndex;

            foreach(var weakReference in newItems)
            {
                if(weakReference.TryGetTarget(out var notification))
                {
                    var panelStartIndex = currentIndex + 1;

                    _InternalItemCollection.Insert(currentIndex, notification);

                    // The reverse index counts from the end of the mirror, which is the item's row
                    // from the top in the panel: Count − index − 1. Example: inserting at index 5
                    // into 5 items gives Count 6 and |6 − 6| = 0, the top row.
                    var reverseIndex = Math.Abs(panelStartIndex - _InternalItemCollection.Count);

                    // An item that lands inside the window, from the first visible index through
                    // first + visible count, is queued for the panel's add animation, which starts
                    // on a later arrange pass.
                    if(panel != null && IsAnimated && reverseIndex >= panel.FirstVisibleItemReverseIndex &&
                       reverseIndex <= panel.FirstVisibleItemReverseIndex + panel.VisibleItemsCount)
                    {
                        panel.AnimateAddOrRemove(
                            new ManipulationAnimationSettings(notification, AnimationType.Add, null));
                    }
                    else if(IsAnimated && panel != null && reverseIndex < panel.FirstVisibleItemReverseIndex)
                    {
                        // An item inserted above the window pushes the visible rows down by one.
                        // The index is raised to keep them in place, and ScrollDown then steps one
                        // row back with the offset animation.
                        panel.FirstVisibleItemReverseIndex++;
                        panel.ScrollDown();
                    }
                }

                // The index advances even when a weak reference has lost its target, so the items
                // after it keep their source positions.
                currentIndex++;
            }
        }

        /// <summary>
        /// Removes each old item from the mirror, either at once or through the panel's remove
        /// animation, and adjusts the scroll position when a row disappears above the window.
        /// </summary>
        private void HandleItemRemoval(IEnumerable<IUINotification> oldItems, ItemsControl itemsContainer,
            int startIndex)
        {
            var panel = GetPanel();
            // Because panelStartIndex is one past the source index, |panelStartIndex − Count|,
            // taken against the mirror before it shrinks, is the item's reverse index. Example:
            // removing index 5 of 6 gives |6 − 6| = 0.
            var panelStartIndex = startIndex + 1;

            foreach(var notification in oldItems)
            {
                var container = itemsContainer.ItemContainerGenerator.ContainerFromItem(notification);
                var reverseIndex = Math.Abs(panelStartIndex - _InternalItemCollection.Count);

                // Removal is immediate unless animation is on and the container is a visible
                // FrameworkElement at full opacity; rows that are hidden or partly faded skip the
                // animation.
                if(!IsAnimated ||
                   !(container is FrameworkElement containerElement) ||
                   !containerElement.IsVisible ||
                   DoubleFloatHelpers.Compare(containerElement.Opacity, 1) != 0 ||
                   reverseIndex < panel.FirstVisibleItemReverseIndex &&
                   reverseIndex > panel.FirstVisibleItemReverseIndex + panel.VisibleItemsCount)
                {
                    _InternalItemCollection.Remove(notification);

                    // Removing a row above the window lifts the visible rows by one, so the index
                    // is lowered and ScrollUp steps forward one row with animation.
                    if(IsAnimated && reverseIndex < panel.FirstVisibleItemReverseIndex)
                    {
                        panel.FirstVisibleItemReverseIndex--;
                        panel.ScrollUp();
                    }
                }
                else
                {
                    // The item stays in the mirror until the remove storyboard completes and its
                    // after-action removes it. InvalidateArrange makes the next arrange pass start
                    // that storyboard.
                    panel.AnimateAddOrRemove(new ManipulationAnimationSettings(notification,
                        AnimationType.Remove, item => _InternalItemCollection.Remove(item)));
                    panel.InvalidateArrange();


                    // Here the mirror still holds the item, so raising the start index keeps the
                    // next reverse index right. Example: removing source indexes 2 and 3 of 6
                    // gives reverse index 3 and then |4 − 6| = 2; the immediate branch reaches the
                    // same 2 through |3 − 5|.
                    panelStartIndex++;
                }
            }
        }

        /// <summary>
        /// Finds the toast panel in the container's visual tree; the result is null when the panel
        /// has not been generated.
        /// </summary>
        private UINotificationToastListPanel GetPanel()
        {
            var itemsContainer = GetItemsContainer();
            return itemsContainer.FindVisualChildren<UINotificationToastListPanel>().FirstOrDefault();
        }

        /// <summary>
        /// Starts one DispatcherTimer per batch, and only if the batch is non-empty and
        /// ExpiredItemAction is set when this method is called.
        /// </summary>
        private void SetupTimer(IList<WeakReference<IUINotification>> weakReferences)
        {
            if(weakReferences?.Count > 0 && ExpiredItemAction != null)
            {
                // The variable is declared before it is assigned so that the tick lambda can
                // capture the timer; each timer ticks once and then stops itself.
                DispatcherTimer timer = null;
                
                // Passing the control's Dispatcher with DispatcherPriority.Send runs the tick on
                // the control's thread at the highest dispatcher priority.
                timer = new DispatcherTimer(_ExpirationDelay, DispatcherPriority.Send,
                    (sender, eventArgs) =>
                    {
                        // ExpiredItemAction and ItemsSource are read again at tick time. Only
                        // items that are still alive and still contained in the source are passed
                        // on, so items removed within the five seconds are skipped.
                        if(ExpiredItemAction != null && ItemsSource != null)
                        {
                            foreach(var weakReference in weakReferences)
                            {
                                if(weakReference.TryGetTarget(out var notification) &&
                                   ItemsSource.Contains(notification))
                                    ExpiredItemAction.Invoke(notification);
                            }

                        }

                        timer.Stop();
                    }, Dispatcher);

                timer.Start();
            }
        }

        /// <summary>
        /// Removes the item only when ItemsSource is an IList; any other source type is left
        /// unchanged. If the source raises collection events, the removal comes back through
        /// OnItemsSourceCollectionChanged and is animated out of the mirror.
        /// </summary>
        private void DefaultExpiredItemAction(IUINotification item)
        {
            if(ItemsSource is IList itemsSource)
                itemsSource.Remove(item);
        }

        #endregion Private methods

        #region Default methods

        /// <summary>
        /// Convert turns a UINotificationToastList into an action that calls
        /// DefaultExpiredItemAction on that instance; any other value yields null.
        /// </summary>
        public static IValueConverter DefaultExpiredItemActionCreator { get; }

        #endregion Default methods

        #region Helper subclasses

        /// <summary>
        /// Returns the same template for every item: the DataTemplate stored under
        /// typeof(IUINotification) in the container's resources, or null when that entry is missing
        /// or is not a DataTemplate.
        /// </summary>
        private class ItemsDataTemplateSelector : DataTemplateSelector
        {
            private readonly ItemsControl _Parent;

            public ItemsDataTemplateSelector(ItemsControl parent)
            {
                _Parent = parent;
            }

            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                return _Parent.Resources[typeof(IUINotification)] as DataTemplate;
            }
        }

        private class DefaultExpiredItemActionCreatorInt : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // The returned action captures this control instance, so it always removes items
                // from that control's ItemsSource.
                if(value != DependencyProperty.UnsetValue && value is UINotificationToastList control)
                    return (Action<IUINotification>) (item => { control.DefaultExpiredItemAction(item); });

                return null;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Only the one-way direction is supported.
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Record of one queued add or remove animation, shared between the add and removal
        /// handlers and the panel. DesiredHeight keeps the row's measured height when the animation
        /// starts, and neighbor fade values are measured against it.
        /// </summary>
        private class ManipulationAnimationSettings
        {
            private bool _IgnoreOnce = true;

            public ManipulationAnimationSettings(IUINotification item, AnimationType animationType,
                Action<IUINotification> afterAnimationAction)
            {
                Item = item;
                AnimationType = animationType;
                AfterAnimationAction = afterAnimationAction;
            }

            /// <summary>
            /// Returns true on the first call only. The panel calls it when it meets a queued add
            /// during arrange, which makes it skip that pass and start the animation on the next
            /// one.
            /// </summary>
            public bool IgnoreOnce()
            {
                if(_IgnoreOnce)
                {
                    _IgnoreOnce = false;
                    return true;
                }

                return false;
            }

            #region Public properties

            public double DesiredHeight { get; set; }
            /// <summary>
            /// Runs when the storyboard completes; removals pass an action that drops the item from
            /// the mirror, and adds pass null.
            /// </summary>
            public Action<IUINotification> AfterAnimationAction { get; }
            public IUINotification Item { get; }
            public AnimationType AnimationType { get; }

            #endregion
        }

        /// <summary>
        /// Stacks the item containers top to bottom in reverse collection order and shows a window
        /// that starts at FirstVisibleItemReverseIndex. Scrolling and some removals are animated
        /// through VerticalOffset, and add and remove animations wait in _AnimatedItems until an
        /// arrange pass meets their row.
        /// </summary>
        private class UINotificationToastListPanel : Panel
        {
            /// <summary>
            /// Shared scroll animation that runs from a From set on each call to 0 over 250 ms; the
            /// constructor wires its completion.
            /// </summary>
            private readonly DoubleAnimation _VerticalOffsetAnimation;
            /// <summary>
            /// While these are true, the coerce callbacks pin VisibleItemsCount and ItemsCount to
            /// their current values. SetVisibleItemsCount and SetItemsCount lift the lock only
            /// around their own SetValue.
            /// </summary>
            private bool _VisibleItemsCountLocked = true;
            private bool _ItemsCountLocked = true;
            /// <summary>
            /// True from the start of a remove storyboard until it completes. ArrangeOverride uses
            /// it to choose the height for scroll fades and to shift the rows that follow a removed
            /// row.
            /// </summary>
            private bool _IsAnimatingRemove = false;
            /// <summary>
            /// Queued animations, matched to rows by Item in StartAddOrRemoveAnimation and taken
            /// off the queue when their storyboard starts.
            /// </summary>
            private readonly List<ManipulationAnimationSettings> _AnimatedItems = new List<ManipulationAnimationSettings>();

            #region Dependency properties

            /// <summary>
            /// Reverse index of the top visible row: 0 shows the last collection item first, and
            /// larger values move down the list. Changing it re-arranges the panel.
            /// </summary>
            public static readonly DependencyProperty FirstVisibleItemReverseIndexProperty =
                DependencyProperty.RegisterAttached(nameof(FirstVisibleItemReverseIndex), typeof(int),
                    typeof(UINotificationToastListPanel),
                    new FrameworkPropertyMetadata(0,
                        FrameworkPropertyMetadataOptions.AffectsArrange));

            public int FirstVisibleItemReverseIndex
            {
                get => (int) GetValue(FirstVisibleItemReverseIndexProperty);
                set => SetValue(FirstVisibleItemReverseIndexProperty, value);
            }

            public static readonly DependencyProperty IsAnimatedProperty =
                DependencyProperty.Register(nameof(IsAnimated), typeof(bool), typeof(UINotificationToastListPanel),
                    new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsArrange,
                        (o, args) =>
                        {
                            ((UINotificationToastListPanel) o).OnIsAnimatedChanged((bool) args.OldValue,
                                (bool) args.NewValue);
                        }));

            public bool IsAnimated
            {
                get => (bool) GetValue(IsAnimatedProperty);
                set => SetValue(IsAnimatedProperty, value);
            }

            /// <summary>
            /// Coercion keeps the current value while the lock is on, so outside values cannot
            /// change the count; while unlocked, a value that is not an int becomes 0.
            /// </summary>
            public static readonly DependencyProperty ItemsCountProperty =
                DependencyProperty.Register(nameof(ItemsCount), typeof(int), typeof(UINotificationToastListPanel),
                    new FrameworkPropertyMetadata(0,
                        FrameworkPropertyMetadataOptions.None, null,
                        (o, value) => ((UINotificationToastListPanel) o)._ItemsCountLocked
                            ? ((UINotificationToastListPanel) o).ItemsCount
                            : value is int ? value : 0));

            public int ItemsCount
            {
                get => (int) GetValue(ItemsCountProperty);
                // The setter throws; only SetItemsCount, called from MeasureOverride, changes this
                // value.
                set => throw new Exception("An attempt to modify read-only property ItemsCount");
            }

            public static readonly DependencyProperty PaddingProperty = DependencyProperty.RegisterAttached(
                nameof(Padding), typeof(Thickness), typeof(UINotificationToastListPanel),
                new FrameworkPropertyMetadata(new Thickness(0),
                    FrameworkPropertyMetadataOptions.AffectsArrange));

            public Thickness Padding
            {
                get => (Thickness) GetValue(PaddingProperty);
                set => SetValue(PaddingProperty, value);
            }

            /// <summary>
            /// Vertical shift added to every row's position and to the measured height. It is
            /// animated while scrolling and returned to 0 after each animation.
            /// </summary>
            private static readonly DependencyProperty VerticalOffsetProperty =
                DependencyProperty.RegisterAttached(nameof(VerticalOffset), typeof(double),
                    typeof(UINotificationToastListPanel),
                    new FrameworkPropertyMetadata(0d,
                        FrameworkPropertyMetadataOptions.AffectsArrange));

            private double VerticalOffset
            {
                get => (double) GetValue(VerticalOffsetProperty);
                set => SetValue(VerticalOffsetProperty, value);
            }

            public static readonly DependencyProperty VisibleItemsCountProperty =
                DependencyProperty.Register(nameof(VisibleItemsCount), typeof(int),
                    typeof(UINotificationToastListPanel),
                    new FrameworkPropertyMetadata(0,
                        FrameworkPropertyMetadataOptions.None, null,
                        (o, value) => ((UINotificationToastListPanel) o)._VisibleItemsCountLocked
                            ? ((UINotificationToastListPanel) o).VisibleItemsCount
                            : value is int ? value : 0));

            public int VisibleItemsCount
            {
                get => (int) GetValue(VisibleItemsCountProperty);
                set => throw new Exception("An attempt to modify read-only property VisibleItemsCount");
            }

            #endregion Dependency properties

            #region Constructor

            public UINotificationToastListPanel()
            {
                _VerticalOffsetAnimation = new DoubleAnimation
                {
                    Duration = new TimeSpan(0, 0, 0, 0, 250),
                    EasingFunction = new QuarticEase {EasingMode = EasingMode.EaseOut},
                    To = 0,
                };

                // Clearing the animation first drops its held end value, so the local 0 takes
                // effect and later direct assignments are not masked by the finished animation.
                _VerticalOffsetAnimation.Completed += (sender, args) =>
                {
                    BeginAnimation(VerticalOffsetProperty, null);
                    VerticalOffset = 0;
                };
            }

            #endregion Constructor

            #region Public methods

            /// <summary>
            /// Moves one row toward higher reverse indexes. The index goes up first; the offset
            /// then starts at the height of internalChildren[index − 1] and eases to 0, so the rows
            /// begin where they just were and slide up. Without animation only the index changes.
            /// </summary>
            public void ScrollUp()
            {
                if(!CanScrollUp())
                    return;

                var internalChildren = GetInternalChildren();

                if(FirstVisibleItemReverseIndex >= 0 && FirstVisibleItemReverseIndex + 1 < internalChildren.Count)
                {
                    FirstVisibleItemReverseIndex++;

                    if(IsAnimated)
                    {
                        // Stopping the running animation first lets a new scroll replace one that
                        // is still in progress.
                        BeginAnimation(VerticalOffsetProperty, null);
                        _VerticalOffsetAnimation.From =
                            internalChildren[FirstVisibleItemReverseIndex - 1].DesiredSize.Height;
                        BeginAnimation(VerticalOffsetProperty, _VerticalOffsetAnimation,
                            HandoffBehavior.SnapshotAndReplace);
                        return;
                    }
                }
            }

            /// <summary>
            /// True while rows remain below the window: index &lt; Children.Count −
            /// VisibleItemsCount. Example: with 6 children and 3 visible, index 2 gives true and
            /// index 3 gives false.
            /// </summary>
            public bool CanScrollUp()
            {
                return FirstVisibleItemReverseIndex < Children.Count - VisibleItemsCount;
            }

            /// <summary>
            /// Moves one row toward the top row. From is the negative height of internalChildren at
            /// the new index, so the rows start one row higher and slide down into place.
            /// </summary>
            public void ScrollDown()
            {
                if(!CanScrollDown())
                    return;

                var internalChildren = GetInternalChildren();

                if(FirstVisibleItemReverseIndex - 1 >= 0 && FirstVisibleItemReverseIndex - 1 < internalChildren.Count)
                {
                    FirstVisibleItemReverseIndex--;

                    if(IsAnimated)
                    {
                        BeginAnimation(VerticalOffsetProperty, null);
                        _VerticalOffsetAnimation.From =
                            -internalChildren[FirstVisibleItemReverseIndex].DesiredSize.Height;
                        BeginAnimation(VerticalOffsetProperty, _VerticalOffsetAnimation,
                            HandoffBehavior.SnapshotAndReplace);
                        return;
                    }
                }
            }

            /// <summary>
            /// True whenever the window does not start at the top row.
            /// </summary>
            public bool CanScrollDown()
            {
                return FirstVisibleItemReverseIndex > 0;
            }

            /// <summary>
            /// Only queues the settings; the animation starts when ArrangeOverride meets the
            /// matching row.
            /// </summary>
            public void AnimateAddOrRemove(ManipulationAnimationSettings addAnimationSettings)
            {
                _AnimatedItems.Add(addAnimationSettings);
            }

            #endregion Public methods

            #region Protected methods

            /// <summary>
            /// Measures each child against the available size, with negative values clamped to 0.
            /// The desired width is the widest child plus horizontal padding; the height is
            /// vertical padding plus VerticalOffset plus all child heights, capped at a finite
            /// available height. Example: padding 4 and 4, heights 40, 40, 40 give 128, or 100 when
            /// 100 is available.
            /// </summary>
            protected override Size MeasureOverride(Size availableSize)
            {
                var constraint = new Size(DoubleFloatHelpers.Compare(availableSize.Width, 0) > 0 ? availableSize.Width : 0,
                    DoubleFloatHelpers.Compare(availableSize.Height, 0) > 0 ? availableSize.Height : 0);
                var desiredWidth = double.MinValue;

                var internalChildren = GetInternalChildren();

                // The item count is published on every measure pass.
                SetItemsCount(internalChildren.Count);

                var @delta = Padding.Top + Padding.Bottom + VerticalOffset;

                foreach(var child in internalChildren)
                {
                    child.Measure(constraint);

                    if(DoubleFloatHelpers.Compare(child.DesiredSize.Width, desiredWidth) > 0)
                        desiredWidth = child.DesiredSize.Width;

                    @delta += child.DesiredSize.Height;
                }

                // With no children, desiredWidth stays near double.MinValue, and the check below
                // turns it into 0.
                desiredWidth += Padding.Left + Padding.Right;

                var realAvailableHeight =
                    double.IsInfinity(availableSize.Height) ? @delta : availableSize.Height;

                @delta = Math.Min(realAvailableHeight, @delta);

                return new Size(DoubleFloatHelpers.Compare(desiredWidth, 0) > 0 ? desiredWidth : 0,
                    @delta);
            }

            /// <summary>
            /// Collapses every child when there is no room inside the padding.
            /// </summary>
            private static readonly Rect _ZeroRect =
                new Rect(new Point(0, 0), new Size(0, 0));

            /// <summary>
            /// Positions every row, visible or not, and sets the opacity of each row without a Tag;
            /// rows that carry animation settings in Tag are left to their storyboard.
            /// </summary>
            protected override Size ArrangeOverride(Size finalSize)
            {
                var internalChildren = GetInternalChildren();
                var topPadding = Padding.Top;
                var bottomPadding = Padding.Bottom;

                if(DoubleFloatHelpers.Compare(finalSize.Width, Padding.Left + Padding.Right) > 0
                   && DoubleFloatHelpers.Compare(finalSize.Height, topPadding + bottomPadding) > 0)
                {
                    // Reversed so that index 0 is the last collection item, matching
                    // FirstVisibleItemReverseIndex.
                    var internalChildrenReverse = internalChildren.Reverse().ToList();
                    // An index out of range falls back to 0 for positioning; later calculations in
                    // this method still read the property itself.
                    var firstVisibleItemReverseIndex =
                        FirstVisibleItemReverseIndex >= 0 && FirstVisibleItemReverseIndex < internalChildrenReverse.Count
                            ? FirstVisibleItemReverseIndex
                            : 0;
                    var delta = VerticalOffset;
                    var leftOffset = Padding.Left;
                    var availableWidth = finalSize.Width - Padding.Left - Padding.Right;
                    // The start y places the first visible row at the top padding, with the rows
                    // before it above the top edge. Example: top padding 4, offset 0, first index
                    // 2, earlier heights 40 and 30: y starts at 4 − 70 = −66.
                    var yOffset = topPadding + delta - internalChildrenReverse.Take(firstVisibleItemReverseIndex)
                                      .Sum(item => item.DesiredSize.Height);
                    // Counts the whole rows, from the first visible one, that fit in the inner
                    // height; zero-height rows count without using space. Example: 100 inner
                    // height with rows of 40, 40, 40 fits 2.
                    var fittedItemsCount = GetFittedSizes(finalSize.Height - topPadding - bottomPadding, false,
                        internalChildrenReverse.Skip(firstVisibleItemReverseIndex)
                            .Select(item => item.DesiredSize.Height)).Count;
                    var minVisibleHeight = topPadding;
                    var maxVisibleHeight = finalSize.Height - bottomPadding;
                    // These are the rows partly in view during a scroll. With a negative offset
                    // they are the first visible row and the row at first + fitted; otherwise they
                    // are the row before the first and the last fitted row.
                    var beforeFirstVisibleItemIndex = DoubleFloatHelpers.Compare(delta, 0) < 0
                        ? firstVisibleItemReverseIndex
                        : firstVisibleItemReverseIndex - 1;
                    var afterLastVisibleItemIndex = DoubleFloatHelpers.Compare(delta, 0) < 0
                        ? firstVisibleItemReverseIndex + fittedItemsCount
                        : firstVisibleItemReverseIndex + fittedItemsCount - 1;
                    // Fade values produced by animating rows and used, largest first, by the
                    // untagged rows placed after them.
                    var opacityToFadeIn = new SortedSet<double>();
                    var opacityToFadeOut = new SortedSet<double>();
                    var lastCurrentlyVisibleItemIndex = FirstVisibleItemReverseIndex + fittedItemsCount - 1;
                    // True when the window already reaches the last row while rows before the
                    // window are scrolled out at the top; a removal then scrolls the panel instead
                    // of shrinking the row.
                    var areThereNoInvisibleItemsAtTheEnd = lastCurrentlyVisibleItemIndex ==
                                                           internalChildrenReverse.Count - 1 &&
                                                           FirstVisibleItemReverseIndex > 0;

                    for(var index = 0; index < internalChildrenReverse.Count; index++)
                    {
                        var item = internalChildrenReverse[index];
                        double desiredOpacity = 0;
                        var arrangeRect = new Rect(new Point(leftOffset, yOffset),
                            new Size(availableWidth, item.DesiredSize.Height));

                        item.Arrange(arrangeRect);

                        // A true result means a queued add is skipped or started on this pass. The
                        // row then keeps its opacity and adds nothing to yOffset, so the rows
                        // after it are placed as if it were absent.
                        if(!StartAddOrRemoveAnimation(item, lastCurrentlyVisibleItemIndex, internalChildrenReverse,
                            opacityToFadeOut, areThereNoInvisibleItemsAtTheEnd))
                        {
                            // A fully visible row that is animating turns its progress into fade
                            // values for the rows after it. During a remove with no hidden rows at
                            // the end, it also takes the offset back out of yOffset for those
                            // rows.
                            if(yOffset >= minVisibleHeight && yOffset + arrangeRect.Height < maxVisibleHeight &&
                               item.Tag is ManipulationAnimationSettings settings)
                            {
                                CalculateOpacityForRemovedOrAddedItem(settings, item, opacityToFadeIn,
                                    opacityToFadeOut);
                                yOffset += areThereNoInvisibleItemsAtTheEnd && _IsAnimatingRemove
                                    ? -delta
                                    : 0;
                            }

                            // An untagged row takes a waiting fade-in value while below full
                            // opacity. Otherwise it takes a fade-out value while between 0 and 1,
                            // then 1 when it lies wholly inside the padding, then a scroll fade
                            // when the offset is non-zero, and 0 in all other cases.
                            if(opacityToFadeIn.Any() && item.Tag == null && DoubleFloatHelpers.Compare(item.Opacity, 1) < 0)
                            {
                                desiredOpacity = opacityToFadeIn.Last();
                                opacityToFadeIn.Remove(desiredOpacity);
                            }
                            else if(opacityToFadeOut.Any() && item.Tag == null && item.Opacity < 1 && item.Opacity > 0)
                            {
                                desiredOpacity = opacityToFadeOut.Last();
                                opacityToFadeOut.Remove(desiredOpacity);
                            }
                            else if(DoubleFloatHelpers.Compare(arrangeRect.Y, minVisibleHeight) >= 0
                                    && DoubleFloatHelpers.Compare(arrangeRect.Y + arrangeRect.Height, maxVisibleHeight) <= 0)
                            {
                                desiredOpacity = 1;
                            }
                            else if(!DoubleFloatHelpers.Equals(delta, 0))
                            {
                                // Handling scroll calculations
                                var oldHeight = _VerticalOffsetAnimation.From ?? 0;
                                // During a remove, the scroll fade is measured against the height
                                // of internalChildren[FirstVisibleItemReverseIndex]; otherwise it
                                // uses the From of the last scroll animation.
                                var itemHeight = _IsAnimatingRemove
                                    ? internalChildren[FirstVisibleItemReverseIndex].DesiredSize.Height
                                    : oldHeight;

                                desiredOpacity = CalculateScrollOpacityForFirstOrLastInvisibleItem(index,
                                    desiredOpacity,
                                    delta, itemHeight, beforeFirstVisibleItemIndex,
                                    afterLastVisibleItemIndex);
                            }

                            // Rows with a Tag keep the opacity their storyboard sets.
                            if(item.Tag == null)
                                item.Opacity = desiredOpacity;

                            yOffset += item.DesiredSize.Height;
                        }
                    }

                    // The fitted count is published as VisibleItemsCount after every arrange pass
                    // that has room; without room it is set to 0.
                    SetVisibleItemsCount(fittedItemsCount);
                }
                else
                {
                    foreach(var child in internalChildren)
                    {
                        child.Arrange(_ZeroRect);
                        child.Opacity = 0;
                    }

                    SetVisibleItemsCount(0);
                }

                return finalSize;
            }

            /// <summary>
            /// Looks up a queued animation for the row's notification. A queued add returns true
            /// both on the pass it is skipped and on the pass it starts; a queued remove starts its
            /// storyboard and returns false, so the row is still laid out.
            /// </summary>
            private bool StartAddOrRemoveAnimation(FrameworkElement item, int lastCurrentlyVisibleItemIndex,
                List<FrameworkElement> internalChildrenReverse, SortedSet<double> opacityToFadeOut, bool areThereNoInvisibleItemsAtTheEnd)
            {
                if(item is ContentPresenter contentPresenter &&
                   contentPresenter.Content is IUINotification notification)
                {

                    var animationSettings =
                        _AnimatedItems.FirstOrDefault(ai => ai.Item == notification);

                    if(animationSettings != null && animationSettings.AnimationType == AnimationType.Add)
                    {
                        if(animationSettings.IgnoreOnce())
                            return true;

                        StartAddAnimation(animationSettings, item, lastCurrentlyVisibleItemIndex,
                            internalChildrenReverse, opacityToFadeOut);
                        return true;
                    }
                    else if(animationSettings?.AnimationType == AnimationType.Remove)
                    {
                        StartRemoveAnimation(animationSettings, item, areThereNoInvisibleItemsAtTheEnd);
                    }
                }

                return false;
            }

            #endregion Protected methods

            #region Private methods

            /// <summary>
            /// Turns an animating row's progress into a fade value for the next row. Remove: 1 −
            /// ActualHeight / DesiredHeight − 0.01, so 30 of 40 gives 0.24, rising as the row
            /// shrinks. Add: 1 − max(0.01, min(DesiredHeight, ActualHeight)) / DesiredHeight, so 10
            /// of 40 gives 0.75, falling as the row grows.
            /// </summary>
            private static void CalculateOpacityForRemovedOrAddedItem(ManipulationAnimationSettings settings,
                FrameworkElement item, SortedSet<double> opacityToFadeIn, SortedSet<double> opacityToFadeOut)
            {
                if(settings.AnimationType == AnimationType.Remove)
                {
                    var desiredOpacity = 1 - 1 /
                        settings.DesiredHeight * item.ActualHeight - 0.01;

                    opacityToFadeIn.Add(desiredOpacity);
                }
                else if(settings.AnimationType == AnimationType.Add)
                {
                    var actualHeight = Math.Min(settings.DesiredHeight, item.ActualHeight);
                    const double maxOpacityLimit = 0.01;
                    var desiredMaxOpacity = 1 - 1 /
                        settings.DesiredHeight *
                        Math.Max(maxOpacityLimit, actualHeight);

                    opacityToFadeOut.Add(desiredMaxOpacity);
                }
            }

            /// <summary>
            /// Only the two edge rows get a value: 1 or 0 minus the fraction itemOffset /
            /// itemHeight, returned as an absolute value; any other index returns the opacity
            /// passed in. Example: height 40 and offset 10 give the row before the first |0 − 0.25|
            /// = 0.25 and the row after the last |1 − 0.25| = 0.75.
            /// </summary>
            private double CalculateScrollOpacityForFirstOrLastInvisibleItem(int index, double opacity, double itemOffset, double itemHeight,
                int beforeFirstVisibleItemIndex, int afterLastVisibleItemIndex)
            {
                if(index == beforeFirstVisibleItemIndex)
                {
                    var opacityBase = itemHeight < 0 ? 1 : 0;

                    opacity = opacityBase - Math.Abs(1 / itemHeight * itemOffset);
                }
                else if(index == afterLastVisibleItemIndex)
                {
                    var opacityBase = itemHeight >= 0 ? 1 : 0;

                    opacity = opacityBase - Math.Abs(1 / itemHeight * itemOffset);
                }

                return Math.Abs(opacity);
            }

            private void StartAddAnimation(ManipulationAnimationSettings animatedItem, FrameworkElement item,
                int lastCurrentlyVisibleItemIndex, List<FrameworkElement> internalChildrenReverse,
                SortedSet<double> opacityToFadeOut)
            {
                // Taken off the queue first so later passes do not start it again; the Tag then
                // marks the row as animating until the storyboard finishes.
                _AnimatedItems.Remove(animatedItem);

                // The storyboard is built before Height is set to 0, so its target height is the
                // row's measured height.
                var storyboard = CreateAddAnimation(item);

                // On completion the row returns to full opacity and automatic height (NaN) and the
                // after-action, if any, runs.
                storyboard.Completed += (_1, _2) =>
                {
                    item.Tag = null;
                    item.Opacity = 1;
                    item.Height = double.NaN;
                    animatedItem.AfterAnimationAction?.Invoke(animatedItem.Item);
                };

                animatedItem.DesiredHeight = item.DesiredSize.Height;
                // Height and opacity start as local values of 0 underneath the running animations.
                item.Opacity = 0;
                item.Height = 0;
                item.Tag = animatedItem;
                storyboard.Begin();

                // Fix for case when last before last item is still shown after newly added item
                var newOpacity = 0.99;

                // The row at lastCurrentlyVisibleItemIndex is set to 0.99, and the same value is
                // queued for fade-out, so the arrange code treats that row as partly faded instead
                // of setting it to 1.
                if(lastCurrentlyVisibleItemIndex < internalChildrenReverse.Count)
                {
                    internalChildrenReverse[lastCurrentlyVisibleItemIndex].Opacity = newOpacity;
                    opacityToFadeOut.Add(newOpacity);
                }
            }

            /// <summary>
            /// Height grows from 0 to the measured height over 250 ms, then opacity rises from 0 to
            /// 1 over the next 250 ms. Each child animation removes itself on completion so that
            /// the local values set afterwards show through.
            /// </summary>
            private static Storyboard CreateAddAnimation(FrameworkElement animationTarget)
            {
                var opacityAnimationDuration =
                    TimeSpan.FromMilliseconds(250);
                var opacityAnimationBeginTime =
                    TimeSpan.FromMilliseconds(250);
                var storeBoard = new Storyboard();
                var fadeAnimation = new DoubleAnimation(0, animationTarget.DesiredSize.Height,
                    new Duration(opacityAnimationDuration))
                {
                    EasingFunction = new QuadraticEase
                    {
                        EasingMode = EasingMode.EaseInOut,
                    },
                };

                fadeAnimation.Completed += (_1, _2) =>
                {
                    animationTarget.BeginAnimation(HeightProperty, null);
                };

                Storyboard.SetTargetProperty(fadeAnimation, new PropertyPath(HeightProperty));
                Storyboard.SetTarget(fadeAnimation, animationTarget);

                var showAnimation = new DoubleAnimation(0, 1, new Duration(opacityAnimationDuration))
                {
                    BeginTime = opacityAnimationBeginTime,
                    EasingFunction = new QuadraticEase
                    {
                        EasingMode = EasingMode.EaseOut,
                    },
                };

                showAnimation.Completed += (_1, _2) =>
                {
                    animationTarget.BeginAnimation(OpacityProperty, null);
                };

                Storyboard.SetTargetProperty(showAnimation, new PropertyPath(OpacityProperty));
                Storyboard.SetTarget(showAnimation, animationTarget);
                storeBoard.Children.Add(fadeAnimation);
                storeBoard.Children.Add(showAnimation);
                return storeBoard;
            }

            /// <summary>
            /// _IsAnimatingRemove and the Tag are set before the storyboard starts, so the arrange
            /// passes during it produce fades and offsets for the nearby rows. Completion clears
            /// both and runs the after-action that removes the item from the mirror.
            /// </summary>
            private void StartRemoveAnimation(ManipulationAnimationSettings animatedItem, FrameworkElement item, bool noInvisibleItemsAtTheEnd)
            {
                _AnimatedItems.Remove(animatedItem);

                var storyboard = CreateRemoveAnimation(item, noInvisibleItemsAtTheEnd);

                storyboard.Completed += (_1, _2) =>
                {
                    _IsAnimatingRemove = false;
                    item.Tag = null;
                    animatedItem.AfterAnimationAction?.Invoke(animatedItem.Item);
                };

                animatedItem.DesiredHeight = item.DesiredSize.Height;
                item.Tag = animatedItem;
                _IsAnimatingRemove = true;
                storyboard.Begin();
            }

            /// <summary>
            /// Fades the row out over 150 ms, then does one of two things over 250 ms. When the
            /// window shows the last row and can move back, it scrolls the panel by the height of
            /// internalChildren[FirstVisibleItemReverseIndex]; otherwise it shrinks the row's
            /// height to 0.
            /// </summary>
            private Storyboard CreateRemoveAnimation(FrameworkElement animationTarget, bool noInvisibleItemsAtTheEnd)
            {
                var opacityAnimationDuration =
                    TimeSpan.FromMilliseconds(150);
                var animationDuration =
                    TimeSpan.FromMilliseconds(250);
                var storeBoard = new Storyboard();

                var hideAnimation = new DoubleAnimation(1, 0,
                    new Duration(opacityAnimationDuration))
                {
                    EasingFunction = new QuadraticEase
                    {
                        EasingMode = EasingMode.EaseOut,
                    },
                };

                Storyboard.SetTargetProperty(hideAnimation,
                    new PropertyPath(OpacityProperty));
                Storyboard.SetTarget(hideAnimation, animationTarget);
                storeBoard.Children.Add(hideAnimation);

                // Used only when there are not enough items to fill whole space
                if(noInvisibleItemsAtTheEnd && FirstVisibleItemReverseIndex - 1 >= 0)
                {
                    var internalChildren = GetInternalChildren();
                    var scrollAnimation = new DoubleAnimation
                    {
                        BeginTime = opacityAnimationDuration,
                        Duration = new TimeSpan(0, 0, 0, 0, 250),
                        EasingFunction = new QuarticEase {EasingMode = EasingMode.EaseInOut,},
                        To = internalChildren[FirstVisibleItemReverseIndex].DesiredSize.Height,
                    };

                    // After the scroll, the offset is reset and the index is lowered by one, so
                    // the window then starts one row nearer the top.
                    scrollAnimation.Completed += (sender, args) =>
                    {
                        BeginAnimation(VerticalOffsetProperty, null);
                        VerticalOffset = 0;
                        FirstVisibleItemReverseIndex--;
                    };
                    // "From" cannot be set beforehand inside a storyboard, so the offset is set directly here
                    VerticalOffset = internalChildren[FirstVisibleItemReverseIndex].DesiredSize.Height;
                    scrollAnimation.From = 0;

                    Storyboard.SetTargetProperty(scrollAnimation, new PropertyPath(VerticalOffsetProperty));
                    Storyboard.SetTarget(scrollAnimation, this); // Panel
                    storeBoard.Children.Add(scrollAnimation);
                }
                else
                {
                    var deflateAnimation = new DoubleAnimation(animationTarget.ActualHeight, 0,
                        new Duration(animationDuration))
                    {
                        BeginTime = opacityAnimationDuration,
                        EasingFunction = new QuadraticEase
                        {
                            EasingMode = EasingMode.EaseInOut,
                        },
                    };

                    Storyboard.SetTargetProperty(deflateAnimation,
                        new PropertyPath(HeightProperty));
                    Storyboard.SetTarget(deflateAnimation, animationTarget);
                    storeBoard.Children.Add(deflateAnimation);
                }

                return storeBoard;
            }

            /// <summary>
            /// Takes the sizes in order while they fit into availableSize and stops at the first
            /// that does not; with isPartiallyFitted, the leftover space is added as a last partial
            /// entry. Example: 100 with 40, 40, 40 gives [40, 40], or [40, 40, 20] when partial.
            /// </summary>
            private static IList<double> GetFittedSizes(double availableSize, bool isPartiallyFitted,
                IEnumerable<double> sizes)
            {
                var fittedSizes = new List<double>();

                foreach(var size in sizes)
                {
                    if(DoubleFloatHelpers.Equals(size, 0))
                    {
                        fittedSizes.Add(size);
                    }
                    else if(DoubleFloatHelpers.Compare(availableSize, size) >= 0)
                    {
                        fittedSizes.Add(size);
                        availableSize -= size;
                    }
                    else
                    {
                        if(!isPartiallyFitted || DoubleFloatHelpers.Compare(availableSize, 0) <= 0)
                            break;

                        fittedSizes.Add(availableSize);

                        break;
                    }
                }

                return fittedSizes;
            }

            /// <summary>
            /// Lifting and restoring the lock around SetValue is the only way past the coerce
            /// callback; the new value then reaches the container through the OneWayToSource
            /// binding.
            /// </summary>
            private void SetVisibleItemsCount(int value)
            {
                _VisibleItemsCountLocked = false;
                SetValue(VisibleItemsCountProperty, value);
                _VisibleItemsCountLocked = true;
            }

            private void SetItemsCount(int value)
            {
                _ItemsCountLocked = false;
                SetValue(ItemsCountProperty, value);
                _ItemsCountLocked = true;
            }

            /// <summary>
            /// Turning animation off stops any scroll animation and resets the offset, so the rows
            /// are not left shifted.
            /// </summary>
            private void OnIsAnimatedChanged(bool oldValue, bool newValue)
            {
                if(oldValue != newValue && !newValue)
                {
                    BeginAnimation(VerticalOffsetProperty, null);
                    VerticalOffset = 0;
                }
            }

            /// <summary>
            /// Snapshot of the children in collection order, not reversed. The Cast requires every
            /// child to be a FrameworkElement.
            /// </summary>
            private IList<FrameworkElement> GetInternalChildren()
            {
                return InternalChildren.Cast<FrameworkElement>()
                    .Where(element => element != null).ToList();
            }

            #endregion Private methods
        }

        /// <summary>
        /// Kind of queued animation; it decides whether StartAddOrRemoveAnimation skips or starts a
        /// row.
        /// </summary>
        private enum AnimationType
        {
            Add,
            Remove
        }

        public enum LayerDefault
        {
            ScrollButtonsBgStroke,
            ScrollButtonsBgFill,
            ScrollButtonsIcn
        }

        public enum Spacing
        {
            ToastMargin
        }

        #endregion Helper subclasses
    }
}
