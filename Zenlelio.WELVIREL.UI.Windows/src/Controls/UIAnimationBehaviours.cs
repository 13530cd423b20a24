using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Defines the base of the animation behaviours which an element can have.
    /// </summary>
    /// <seealso cref="DependencyObject" />
    public abstract class UIAnimationBehaviours : DependencyObject
    {
        /// <summary>
        /// The completed callback property.
        /// </summary>
        [SuppressMessage("Design", "CA1062:Überprüfen Sie Argumente für öffentliche Methoden", Justification = "<Ausstehend>, DependencyProperty ")]
        public static readonly DependencyProperty CompletedCallbackProperty = DependencyProperty.RegisterAttached("CompletedCallback", typeof(Action<string>), typeof(UIAnimationBehaviours), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// The is automatically locked on start property.
        /// </summary>
        [SuppressMessage("Design", "CA1062:Überprüfen Sie Argumente für öffentliche Methoden", Justification = "<Ausstehend>, DependencyProperty ")]
        public static readonly DependencyProperty IsAutoLockedOnStartProperty = DependencyProperty.RegisterAttached("IsAutoLockedOnStart", typeof(bool), typeof(UIAnimationBehaviours), new FrameworkPropertyMetadata(false, OnIsAutoLockedOnStartChanged));

        /// <summary>
        /// The is locked property.
        /// </summary>
        [SuppressMessage("Design", "CA1062:Überprüfen Sie Argumente für öffentliche Methoden", Justification = "<Ausstehend>, DependencyProperty ")]
        public static readonly DependencyProperty IsLockedProperty = DependencyProperty.RegisterAttached("IsLocked", typeof(bool), typeof(UIAnimationBehaviours), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// The is locked forced property.
        /// </summary>
        [SuppressMessage("Design", "CA1062:Überprüfen Sie Argumente für öffentliche Methoden", Justification = "<Ausstehend>, DependencyProperty ")]
        public static readonly DependencyProperty IsLockedForcedProperty = DependencyProperty.RegisterAttached("IsLockedForced", typeof(bool), typeof(UIAnimationBehaviours), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// The manager property.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private static readonly DependencyProperty ManagerProperty = DependencyProperty.RegisterAttached("Manager", typeof(UIAnimationBehaviours), typeof(UIAnimationBehaviours), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// The name property.
        /// </summary>
        [SuppressMessage("Design", "CA1062:Überprüfen Sie Argumente für öffentliche Methoden", Justification = "<Ausstehend>, DependencyProperty ")]
        public static readonly DependencyProperty NameProperty = DependencyProperty.RegisterAttached("Name", typeof(string), typeof(UIAnimationBehaviours), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// The elements which will be observed by the event mechanism when the IsAutoLocked-Property is registered
        /// </summary>
        [SuppressMessage("ReSharper", "CollectionNeverQueried.Local", Justification = "Backreference for garbage collection process")]
        [SuppressMessage("ReSharper", "StaticMemberInGenericType", Justification = "<Ausstehend>")]
        private static readonly List<Pair<WeakReference<FrameworkElement>, DependencyPropertyChangedNotifier<Control, ControlTemplate>>> _ByAutoLockObservedElements = new List<Pair<WeakReference<FrameworkElement>, DependencyPropertyChangedNotifier<Control, ControlTemplate>>>();

        /// <summary>
        /// The collection of alive indexes of relevant properties which uses weak references of its target element. Can be null.
        /// </summary>
        private static IReadOnlyList<IPair<WeakReference<FrameworkElement>, IReadOnlyCollection<int>>> _ManagerRelevantProperties;

        /// <summary>
        /// Gets the element.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [SuppressMessage("Design", "CA1051:Keine sichtbaren Instanzfelder deklarieren")]
        protected readonly FrameworkElement _Element;

        /// <summary>
        /// Start the animation.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected abstract void Start();

        /// <summary>
        /// Stops the animation.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected abstract void Stop();

        /// <summary>
        /// Updates the animation.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected abstract void Update();

        /// <summary>
        /// Gets the callback action of animation completion.
        /// </summary>
        /// <param name="element">The element.</param>
        [CategoryAttribute("UI")]
        [DescriptionAttribute("Gets a callback action of animation completion.")]
        [SuppressMessage("Design", "CA1062:Überprüfen Sie Argumente für öffentliche Methoden", Justification = "<Ausstehend>")]
        public static Action<string> GetCompletedCallback(FrameworkElement element)
        {
            // Attached-property accessors throw on a null element rather than returning the
            // default value, so callers must pass a real element.
            if (element is null)
                throw new ArgumentNullException(nameof(element));

            return (Action<string>) element.GetValue(CompletedCallbackProperty);
        }

        /// <summary>
        /// Sets the callback action of animation completion.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        [CategoryAttribute("UI")]
        [DescriptionAttribute("Sets a callback action of animation completion.")]
        [SuppressMessage("Design", "CA1062:Überprüfen Sie Argumente für öffentliche Methoden", Justification = "<Ausstehend>")]
        public static void SetCompletedCallback(FrameworkElement element, Action<string> value)
        {
            if (element is null)
                throw new ArgumentNullException(nameof(element));

            element.SetValue(CompletedCallbackProperty, value);
        }

        /// <summary>
        /// Gets the value that indicates whether the animation is automatically locked at startup and unlocked in the afterward.
        /// </summary>
        /// <param name="element">The element.</param>
        [CategoryAttribute("UI")]
        [DescriptionAttribute("Gets a value that indicates whether the animation is automatically locked at startup and unlocked in the afterward.")]
        [SuppressMessage("Design", "CA1062:Überprüfen Sie Argumente für öffentliche Methoden", Justification = "<Ausstehend>")]
        public static bool GetIsAutoLockedOnStart(FrameworkElement element)
        {
            if (element is null)
                throw new ArgumentNullException(nameof(element));

            return (bool) element.GetValue(IsAutoLockedOnStartProperty);
        }

        /// <summary>
        /// Sets the value that indicates whether the animation is automatically locked at startup and unlocked in the afterward.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        [CategoryAttribute("UI")]
        [DescriptionAttribute("Sets a value that indicates whether the animation is automatically locked at startup and unlocked in the afterward.")]
        [SuppressMessage("Design", "CA1062:Überprüfen Sie Argumente für öffentliche Methoden", Justification = "<Ausstehend>")]
        public static void SetIsAutoLockedOnStart(FrameworkElement element, bool value)
        {
            if (element is null)
                throw new ArgumentNullException(nameof(element));

            element.SetValue(IsAutoLockedOnStartProperty, value);
        }

        /// <summary>
        /// Gets the value that indicates whether the animation is locked or not.
        /// </summary>
        /// <param name="element">The element.</param>
        [CategoryAttribute("UI")]
        [DescriptionAttribute("Gets a value that indicates whether the animation is locked or not.")]
        [SuppressMessage("Design", "CA1062:Überprüfen Sie Argumente für öffentliche Methoden", Justification = "<Ausstehend>")]
        public static bool GetIsLocked(FrameworkElement element)
        {
            // IsLockedForced takes precedence: while it is true the element reads as locked
            // whatever IsLocked holds, and IsLocked keeps its own value so clearing the force
            // restores it.
            if (element is null)
                throw new ArgumentNullException(nameof(element));

            // ReSharper disable once InvertIf
            if ((bool) element.GetValue(IsLockedForcedProperty))
                return true;

            return (bool) element.GetValue(IsLockedProperty);
        }

        /// <summary>
        /// Sets the value that indicates whether the animation is locked or not.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        [CategoryAttribute("UI")]
        [DescriptionAttribute("Sets a value that indicates whether the animation is locked or not.")]
        [SuppressMessage("Design", "CA1062:Überprüfen Sie Argumente für öffentliche Methoden", Justification = "<Ausstehend>")]
        public static void SetIsLocked(FrameworkElement element, bool value)
        {
            if (element is null)
                throw new ArgumentNullException(nameof(element));

            element.SetValue(IsLockedProperty, value);
        }

        /// <summary>
        /// Gets the value that indicates whether the IsLockedProperty will return true instead of its actual value.
        /// </summary>
        /// <param name="element">The element.</param>
        [CategoryAttribute("UI")]
        [DescriptionAttribute("Gets a value that indicates whether the IsLockedProperty will return true instead of its actual value.")]
        [SuppressMessage("Design", "CA1062:Überprüfen Sie Argumente für öffentliche Methoden", Justification = "<Ausstehend>")]
        public static bool GetIsLockedForced(FrameworkElement element)
        {
            if (element is null)
                throw new ArgumentNullException(nameof(element));

            return (bool) element.GetValue(IsLockedForcedProperty);
        }

        /// <summary>
        /// Sets the value that indicates whether the IsLockedProperty will return true instead of its actual value.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        [CategoryAttribute("UI")]
        [DescriptionAttribute("Sets a value that indicates whether the IsLockedProperty will return true instead of its actual value.")]
        [SuppressMessage("Design", "CA1062:Überprüfen Sie Argumente für öffentliche Methoden", Justification = "<Ausstehend>")]
        public static void SetIsLockedForced(FrameworkElement element, bool value)
        {
            if (element is null)
                throw new ArgumentNullException(nameof(element));

            element.SetValue(IsLockedForcedProperty, value);
        }

        /// <summary>
        /// Gets an UIAnimationBehaviours object.
        /// </summary>
        /// <param name="element">The element.</param>
        [SuppressMessage("Design", "CA1062:Überprüfen Sie Argumente für öffentliche Methoden", Justification = "<Ausstehend>")]
        private static UIAnimationBehaviours GetManager(FrameworkElement element)
        {
            if (element is null)
                throw new ArgumentNullException(nameof(element));

            return (UIAnimationBehaviours) element.GetValue(ManagerProperty);
        }

        /// <summary>
        /// Sets an UIAnimationBehaviours object.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [SuppressMessage("Design", "CA1062:Überprüfen Sie Argumente für öffentliche Methoden", Justification = "<Ausstehend>")]
        private static void SetManager(FrameworkElement element, UIAnimationBehaviours value)
        {
            if (element is null)
                throw new ArgumentNullException(nameof(element));

            element.SetValue(ManagerProperty, value);
        }

        /// <summary>
        /// Gets the behaviour name.
        /// </summary>
        /// <param name="element">The element.</param>
        [CategoryAttribute("UI")]
        [DescriptionAttribute("Gets the behaviour name.")]
        [SuppressMessage("Design", "CA1062:Überprüfen Sie Argumente für öffentliche Methoden", Justification = "<Ausstehend>")]
        public static string GetName(FrameworkElement element)
        {
            if (element is null)
                throw new ArgumentNullException(nameof(element));

            return (string) element.GetValue(NameProperty);
        }

        /// <summary>
        /// Sets the behaviour name.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The value.</param>
        [CategoryAttribute("UI")]
        [DescriptionAttribute("Sets the behaviour name.")]
        [SuppressMessage("Design", "CA1062:Überprüfen Sie Argumente für öffentliche Methoden", Justification = "<Ausstehend>")]
        public static void SetName(FrameworkElement element, string value)
        {
            if (element is null)
                throw new ArgumentNullException(nameof(element));

            element.SetValue(NameProperty, value);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UIAnimationBehaviours"/> class.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <exception cref="ArgumentNullException">Is thrown when <paramref name="element"/> is null.</exception>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected UIAnimationBehaviours(FrameworkElement element)
        {
            _Element = element ?? throw new ArgumentNullException(nameof(element));

            // Only bind Name to the element's own x:Name when nothing else has set it; a local
            // value, style or inherited value counts as set and is left untouched.
            if (DependencyPropertyHelper.GetValueSource(element, NameProperty).BaseValueSource == BaseValueSource.Default)
            {
                // The binding follows later renames of the element, so completion callbacks
                // receive the current FrameworkElement.Name.
                BindingOperations.SetBinding(element, NameProperty, new Binding
                {
                    Source = element,
                    Path = new PropertyPath(FrameworkElement.NameProperty)
                });
            }
        }

        /// <summary>
        /// Returns null when the element has no behaviour attached.
        /// </summary>
        public static Type GetTypeOfDefined(FrameworkElement element)
        {
            return GetManager(element)?.GetType();
        }

        /// <summary>
        /// Gets the <see cref="UIAnimationBehaviours"/> object of the <paramref name="element" />
        /// </summary>
        /// <typeparam name="T">The <see cref="UIAnimationBehaviours"/> type</typeparam>
        /// <param name="element">The element.</param>
        /// <returns>The <paramref name="T"/> object, otherwise null.</returns>
        protected static T GetManager<T>(FrameworkElement element) where T : UIAnimationBehaviours
        {
            if (element is null)
                throw new ArgumentNullException(nameof(element));

            return element.GetValue(ManagerProperty) as T;
        }

        /// <summary>
        /// Creates or updates an <see cref="UIAnimationBehaviours"/> object owned by the <paramref name="element" />.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="property">The property which is relevant for the animation.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected static void UpdateManager(FrameworkElement element, DependencyProperty property)
        {
            // A Default base value source means the relevant property was cleared or never set on
            // this element, which is read as the property being removed from the behaviour.
            var baseValueSource = DependencyPropertyHelper.GetValueSource(element, property).BaseValueSource;

            var isNewManager = true;

            var newReferences = new List<Pair<FrameworkElement, IReadOnlyCollection<int>>>();

            // Update already stored references
            if (_ManagerRelevantProperties != null)
            {
                // The list is rebuilt from scratch each call; entries whose element has been
                // collected are simply not copied over, which is how dead weak references get
                // pruned.
                foreach (var pair in _ManagerRelevantProperties)
                {
                    if (pair.First.TryGetTarget(out var target))
                    {
                        if (target == element)
                        {
                            isNewManager = false;

                            if (baseValueSource == BaseValueSource.Default)
                            {
                                // Drops this property's index; if it was not present the
                                // collection is unchanged and the element keeps its behaviour.
                                IReadOnlyCollection<int> remainingIndexes = pair.Second.Where(index => index != property.GlobalIndex).ToArray();

                                // When the last relevant property goes away the behaviour is
                                // stopped and detached, and the element is left out of the rebuilt
                                // list.
                                if (remainingIndexes.Count == 0)
                                {
                                    GetManager(element).Stop();
                                    SetManager(element, null);
                                }
                                else
                                {
                                    newReferences.Add(Pair.Create(target, remainingIndexes));
                                }
                            }
                            else
                            {
                                // The set deduplicates, so setting the same property twice does
                                // not grow the index collection or trigger a second Update.
                                IReadOnlyCollection<int> extendedIndexes = new HashSet<int>(pair.Second) { property.GlobalIndex };

                                // A changed count means the property is newly relevant for this
                                // element, so the existing animation is rebuilt; otherwise only
                                // the old entry is carried over.
                                if (pair.Second.Count != extendedIndexes.Count)
                                {
                                    newReferences.Add(Pair.Create(target, extendedIndexes));
                                    GetManager(element).Update();
                                }
                                else
                                {
                                    newReferences.Add(Pair.Create(target, pair.Second));
                                }
                            }
                        }
                        else
                        {
                            newReferences.Add(Pair.Create(target, pair.Second));
                        }
                    }
                }
            }

            // Create a new behaviour
            if (isNewManager && Activator.CreateInstance(property.OwnerType, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { element }, CultureInfo.CurrentUICulture) is UIAnimationBehaviours behaviour)
            {
                // A new behaviour starts with exactly one relevant property, the one whose change
                // caused its creation.
                newReferences.Add(Pair.Create<FrameworkElement, IReadOnlyCollection<int>>(element, new[] { property.GlobalIndex }));

                SetManager(element, behaviour);

                // Update runs after SetManager so the behaviour can already be found through the
                // element while it builds its animation.
                behaviour.Update();
            }

            // Save changes
            _ManagerRelevantProperties = (from references in newReferences
                                          select Pair.CreateReadOnly(new WeakReference<FrameworkElement>(references.First), references.Second)).ToArray();
        }

        /// <summary>
        /// Called when storyboard was completed.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual void OnStoryboardCompleted(object o, EventArgs args)
        {
            // A locked element never reports completion to the callback.
            if (!GetIsLocked(_Element))
            {
                GetCompletedCallback(_Element)?.Invoke(GetName(_Element));
            }
        }

        /// <summary>
        /// Returns the global indexes of the relevant properties collection or an empty collection.
        /// </summary>
        /// <returns>A collection of global indexes</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected IReadOnlyCollection<int> GetRelevantPropertiesGlobalIndexes()
        {
            // Returns an empty collection when there is no registry yet or this element is not
            // recorded in it.
            return _ManagerRelevantProperties?.FirstOrDefault(pair => pair.First.TryGetTarget(out FrameworkElement element) && element == _Element)?.Second ?? Array.Empty<int>();
        }

        /// <summary>
        /// Called when IsAutoLockedOnStart property value has changed.
        /// </summary>
        /// <param name="o">The DependencyObject the property is associated with.</param>
        /// <param name="args">A sent event.</param>
        /// <remarks>The WeakEvent pattern is applied to the event if it is relevant.</remarks>
        private static void OnIsAutoLockedOnStartChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            if (o is FrameworkElement element)
            {
                var toRemove = new List<int>();
                // A single pass both finds this element's entry and collects the positions of
                // entries whose element has been collected.
                var itemWithIndex = _ByAutoLockObservedElements.Select((pair, index) =>
                    {
                        if (!pair.First.TryGetTarget(out var obj))
                        {
                            toRemove.Add(index);
                        }

                        return new
                        {
                            index,
                            source = obj,
                            notifier = pair.Second
                        };
                    })
                    .SingleOrDefault(d => Equals(d.source, element));

                // A non-bool new value is treated as false and unregisters the element.
                if ((args.NewValue as bool?).GetValueOrDefault())
                {
                    // Registers only when the element is not observed yet, so setting true twice
                    // does not add duplicate handlers.
                    if (itemWithIndex is null)
                    {
                        // Starts locked; the Loaded handler unlocks it later.
                        SetIsLocked(element, true);

                        element.DataContextChanged += OnAutoLockedElementDataContextChanged;
                        element.Loaded += OnAutoLockedElementLoaded;
                        element.Unloaded += OnAutoLockedElementUnloaded;

                        // Only a Control has a Template, so other FrameworkElements are observed
                        // without a template notifier.
                        var notifier = element is Control control ? new DependencyPropertyChangedNotifier<Control, ControlTemplate>(control, Control.TemplateProperty) : null;
                        if (!(notifier is null))
                        {
                            // ReSharper disable once AssignNullToNotNullAttribute
                            notifier.ValueChanged += OnAutoLockedElementTemplateChanged;
                        }

                        _ByAutoLockObservedElements.Add(new Pair<WeakReference<FrameworkElement>, DependencyPropertyChangedNotifier<Control, ControlTemplate>>(new WeakReference<FrameworkElement>(element), notifier));
                    }
                }
                else if (itemWithIndex != null)
                {
                    element.DataContextChanged -= OnAutoLockedElementDataContextChanged;
                    element.Loaded -= OnAutoLockedElementLoaded;
                    element.Unloaded -= OnAutoLockedElementUnloaded;

                    if (!(itemWithIndex.notifier is null))
                    {
                        itemWithIndex.notifier.ValueChanged -= OnAutoLockedElementTemplateChanged;
                        itemWithIndex.notifier.Dispose();
                    }

                    // The element's own entry is removed together with the dead entries in the
                    // loop below.
                    toRemove.Add(itemWithIndex.index);
                }

                // Indexes are removed from highest to lowest so each RemoveAt leaves the remaining
                // positions valid.
                toRemove.OrderByDescending(index => index).ToList().ForEach(index =>
                {
                    _ByAutoLockObservedElements[index]?.Second?.Dispose();
                    _ByAutoLockObservedElements.RemoveAt(index);
                });
            }
        }

        /// <summary>
        /// Called when auto locked element has been loaded.
        /// </summary>
        /// <param name="sender">The origin of the sent event.</param>
        /// <param name="args">Provides additional information about the sent event.</param>
        /// <remarks>The WeakEvent pattern is applied to the event if it is relevant.</remarks>
        [SuppressMessage("Globalization", "CA1305:Geben Sie IFormatProvider an.")]
        private static void OnAutoLockedElementLoaded(object sender, RoutedEventArgs args)
        {
            if (sender is FrameworkElement element)
            {
                // Unlocking is deferred to ContextIdle priority so layout and data binding of the
                // freshly loaded element finish while animations are still locked.
                element.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                {
                    SetIsLocked(element, false);
                }));
            }
        }

        /// <summary>
        /// Called when auto locked element has been unloaded.
        /// </summary>
        /// <param name="sender">The origin of the sent event.</param>
        /// <param name="args">Provides additional information about the sent event.</param>
        /// <remarks>The WeakEvent pattern is applied to the event if it is relevant.</remarks>
        private static void OnAutoLockedElementUnloaded(object sender, RoutedEventArgs args)
        {
            if (sender is FrameworkElement element)
            {
                // Stays locked until the next Loaded queues an unlock.
                SetIsLocked(element, true);
            }
        }

        /// <summary>
        /// Called when the DataContext property value of an auto locked element has changed.
        /// </summary>
        /// <param name="sender">The origin of the sent event.</param>
        /// <param name="args">Provides additional information about the sent event.</param>
        /// <remarks>The WeakEvent pattern is applied to the event if it is relevant.</remarks>
        [SuppressMessage("Globalization", "CA1305:Geben Sie IFormatProvider an.")]
        private static void OnAutoLockedElementDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            if (sender is FrameworkElement element)
            {
                // Locks immediately so the new data does not animate, then unlocks once the
                // dispatcher reaches ContextIdle.
                SetIsLocked(element, true);

                element.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                {
                    SetIsLocked(element, false);
                }));
            }
        }

        /// <summary>
        /// Called when the Template property value of an auto locked element has changed.
        /// </summary>
        /// <param name="sender">The origin of the sent event.</param>
        /// <param name="args">Provides additional information about the sent event.</param>
        private static void OnAutoLockedElementTemplateChanged(object sender, EventArgs args)
        {
            // Locks immediately, and the lock stays until another DataContext change or Loaded
            // unlocks the element.
            if (sender is FrameworkElement element)
            {
                SetIsLocked(element, true);
            }
        }
    }
}
