/*
 * Lets a user recolor the selected items of an ordered color scale as one solid color, as a
 * gradient between two colors, or as a run of flat steps. It does this through two color choosers,
 * two radio buttons and a check box taken from the control template. UpdateView reads the selected
 * items, sorted into their order in ItemsSource, and sets the parts to match. UpdateViewModel
 * reads the parts and writes new start and end colors back into the items. Two lock flags stop
 * each direction from triggering the other while it runs. User edits are written back only once
 * both choosers have raised Loaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;
using Zenlelio.WELVIREL.UI.Windows.Helpers.Exceptions;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    using System.Linq;
    /// <summary>
    /// Represents a control for editing the colors of the selected items of a color scale as a solid color, a gradient or steps.
    /// </summary>
    /// <seealso cref="System.Windows.Controls.Control" />
    /// <seealso cref="System.IDisposable" />
    [TemplatePart(Name = StartColorChooserName, Type = typeof(UIColorChooser))]
    [TemplatePart(Name = EndColorChooserName, Type = typeof(UIColorChooser))]
    [TemplatePart(Name = SolidColorRadioButtonName, Type = typeof(RadioButton))]
    [TemplatePart(Name = GradientColorRadioButtonName, Type = typeof(RadioButton))]
    [TemplatePart(Name = StepsCheckBoxName, Type = typeof(CheckBox))]
    public class UIColorScaleColorsEditor : Control, IDisposable
    {
        #region Nested Types

        #region Enums

        /// <summary>
        /// Defines the spacings of the control.
        /// </summary>
        public enum Spacing
        {
            /// <summary>
            /// The margin between the left and the right chooser.
            /// </summary>
            ChooserMargin
        }

        #endregion

        /// <summary>
        /// Adds nothing to FrameworkElementAutomationPeer; OnCreateAutomationPeer returns it so the
        /// control has a peer of its own type.
        /// </summary>
        private class UIColorScaleColorsEditorAutomationPeer : FrameworkElementAutomationPeer
        {
            public UIColorScaleColorsEditorAutomationPeer(FrameworkElement owner)
                : base(owner)
            { }
        }
        #endregion

        #region Fields

        #region Constant Fields
        #region Public

        /// <summary>
        /// The name of the StartColorChooser part
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string StartColorChooserName = "PART_StartColorChooser";

        /// <summary>
        /// The name of the EndColorChooser part
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string EndColorChooserName = "PART_EndColorChooser";

        /// <summary>
        /// The name of the SolidColorRadioButton part.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string SolidColorRadioButtonName = "PART_SolidColorRadioButton";

        /// <summary>The name of the GradientColorRadioButton part.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string GradientColorRadioButtonName = "PART_GradientColorRadioButton";

        /// <summary>The name of the StepsCheckBox part.</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string StepsCheckBoxName = "PART_StepsCheckBox";
        #endregion // Public

        #region Internal

        /// <summary>
        /// Automation IDs that OnApplyTemplate assigns to the start chooser, the end chooser and
        /// the steps check box, so UI automation can locate those parts.
        /// </summary>
        internal const string AUTOMATIONID_START_CHOOSER = "UIColorScaleCoorsEditorStartColorChooser";

        internal const string AUTOMATIONID_END_CHOOSER = "UIColorScaleCoorsEditorEndColorChooser";

        internal const string AUTOMATIONID_STEPS = "UIColorScaleCoorsEditorStepsCheckBox";

        #endregion // Internal
        #endregion // Constant Fields

        #region Non-Constant Fields
        #region Private

        /// <summary>
        /// Read once in the constructor. In design mode OnApplyTemplate stops before looking up
        /// parts, so every part field stays null and both UpdateView and UpdateViewModel return at
        /// once.
        /// </summary>
        private readonly bool _IsInDesignMode;

        /// <summary>
        /// Template parts, null until OnApplyTemplate finds them. On each template reapply they are
        /// unhooked and then replaced. UpdateView and UpdateViewModel use _StartColorChooser being
        /// null as the sign that no parts are present.
        /// </summary>
        private UIColorChooser _StartColorChooser;
        private UIColorChooser _EndColorChooser;
        private RadioButton _SolidColorRadioButton;
        private RadioButton _GradientColorRadioButton;
        private CheckBox _StepsCheckBox;

        /// <summary>
        /// Reentrancy locks. UpdateView sets _IsLockUpdateViewModel so that chooser and
        /// radio-button events raised by its own assignments do not write back into the items.
        /// UpdateViewModel sets both flags so that item PropertyChanged events and chooser events
        /// raised by its writes do not recurse.
        /// </summary>
        private bool _IsLockUpdateViewModel;
        private bool _IsLockUpdateView;

        /// <summary>
        /// Only ever set to true here, by each chooser's Loaded handler. The selection,
        /// radio-button and steps handlers write to the items only when both flags are true.
        /// </summary>
        private bool _IsStartColorChooserLoaded;
        private bool _IsEndColorChooserLoaded;

        #endregion // Private
        #endregion // Non-Constant Fields
        #endregion // Fields

        #region Constructors

        static UIColorScaleColorsEditor()
        {
            // Points the default style key at this type, so the theme style and template for
            // UIColorScaleColorsEditor apply to it instead of those for Control.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UIColorScaleColorsEditor), new FrameworkPropertyMetadata(typeof(UIColorScaleColorsEditor)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UIColorScaleColorsEditor" /> class.
        /// </summary>
        public UIColorScaleColorsEditor()
        {
            // OnUnloaded is an empty virtual hook; Dispose removes this subscription and calls the
            // hook once itself.
            Unloaded += OnUnloaded;
            _IsInDesignMode = DesignerProperties.GetIsInDesignMode(this);

            // Assigned per instance, so each editor fills its own list rather than sharing one. It
            // holds the default standard items followed by one collapsed, fully transparent
            // solid-brush entry.
            StandardColorsSource = new List<IUIGradientChooserBrushItem>();
            foreach (var item in UIColorChooserHelpers.DefaultStandardItems)
                ((IList<IUIGradientChooserBrushItem>)StandardColorsSource).Add(item);
            ((IList<IUIGradientChooserBrushItem>)StandardColorsSource).Add(new UIBrushChooserItem
            {
                Brush = new UISolidColorBrushData(UIColorData.Transparent, 1).ToBrush(),
                Visibility = Visibility.Collapsed,
            });
        }
        #endregion // Constructors

        #region Instance Methods

        #region Protected
        /// <summary>
        /// <see cref="E:System.Windows.Controls.Control.Unloaded" /> event handler.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
        {
        }
        #endregion // Protected

        #region Public
        /// <summary>
        /// Runs synchronously on the control's dispatcher thread and is skipped when Dispatcher is
        /// null. It calls OnUnloaded with null event arguments, so overrides must not read e.
        /// </summary>
        public void Dispose()
        {
            Dispatcher?.Invoke(() =>
             {
                 Unloaded -= OnUnloaded;
                 OnUnloaded(this, null);
             });
        }

        /// <summary>
        /// Invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Detaches handlers from parts of the previous template, so that old parts left over
            // after a reapply can no longer call into this control.
            if (_StartColorChooser != null)
            {
                _StartColorChooser.Loaded -= OnStartColorChooserLoaded;
                _StartColorChooser.SelectionChanged -= OnColorChooserSelectionChanged;
                _StartColorChooser = null;
            }
            if (_EndColorChooser != null)
            {
                _EndColorChooser.Loaded -= OnEndColorChooserLoaded;
                _EndColorChooser.SelectionChanged -= OnColorChooserSelectionChanged;
                _EndColorChooser = null;
            }
            if (_SolidColorRadioButton != null)
            {
                _SolidColorRadioButton.Checked -= OnRadioButtonChecked;
                _SolidColorRadioButton = null;
            }
            if (_GradientColorRadioButton != null)
            {
                _GradientColorRadioButton.Checked -= OnRadioButtonChecked;
                _GradientColorRadioButton = null;
            }
            if (_StepsCheckBox != null)
            {
                _StepsCheckBox.Click -= OnStepsCheckBoxChecked;
                _StepsCheckBox = null;
            }
            base.OnApplyTemplate();

            // In design mode no parts are looked up or hooked, so the editor stays inert.
            if (_IsInDesignMode)
                return;

            ApplyTemplate();

            // Each of the five parts is required. A missing part, or one of the wrong type, ends
            // in the template-key exception from UIExceptions, naming the part and the expected
            // type.
            _StartColorChooser = GetTemplateChild(StartColorChooserName) as UIColorChooser;
            if (_StartColorChooser == null)
                throw UIExceptions.ThrowUITemplateKeyException(StartColorChooserName, typeof(UIColorChooser), null);
            _EndColorChooser = GetTemplateChild(EndColorChooserName) as UIColorChooser;
            if (_EndColorChooser == null)
                throw UIExceptions.ThrowUITemplateKeyException(EndColorChooserName, typeof(UIColorChooser), null);
            _SolidColorRadioButton = GetTemplateChild(SolidColorRadioButtonName) as RadioButton;
            if (_SolidColorRadioButton == null)
                throw UIExceptions.ThrowUITemplateKeyException(SolidColorRadioButtonName, typeof(RadioButton), null);
            _GradientColorRadioButton = GetTemplateChild(GradientColorRadioButtonName) as RadioButton;
            if (_GradientColorRadioButton == null)
                throw UIExceptions.ThrowUITemplateKeyException(GradientColorRadioButtonName, typeof(RadioButton), null);
            _StepsCheckBox = GetTemplateChild(StepsCheckBoxName) as CheckBox;
            if (_StepsCheckBox == null)
                throw UIExceptions.ThrowUITemplateKeyException(StepsCheckBoxName, typeof(CheckBox), null);

            // Both choosers share one SelectionChanged handler. The steps box listens to Click
            // rather than Checked, so UpdateView can set IsChecked without starting a write-back.
            // The radio buttons use Checked, so their programmatic changes in UpdateView reach
            // OnRadioButtonChecked and are stopped there by _IsLockUpdateViewModel.
            _StartColorChooser.Loaded += OnStartColorChooserLoaded;
            _StartColorChooser.SelectionChanged += OnColorChooserSelectionChanged;
            AutomationProperties.SetAutomationId(_StartColorChooser, AUTOMATIONID_START_CHOOSER);
            _EndColorChooser.Loaded += OnEndColorChooserLoaded;
            _EndColorChooser.SelectionChanged += OnColorChooserSelectionChanged;
            AutomationProperties.SetAutomationId(_EndColorChooser, AUTOMATIONID_END_CHOOSER);
            _SolidColorRadioButton.Checked += OnRadioButtonChecked;
            _GradientColorRadioButton.Checked += OnRadioButtonChecked;
            _StepsCheckBox.Click += OnStepsCheckBoxChecked;
            AutomationProperties.SetAutomationId(_StepsCheckBox, AUTOMATIONID_STEPS);

            // Syncs the freshly found parts with the current items. If the choosers have not
            // loaded yet, user edits are still ignored until both Loaded events arrive.
            UpdateView();
        }

        /// <summary>
        /// Returns class-specific <see cref="T:System.Windows.Automation.Peers.AutomationPeer" /> subclass to be used by the <see cref="T:System.Windows.Automation.Peers.AutomationPeer" /> infrastructure.
        /// </summary>
        /// <returns>
        /// The class-specific subclass of <see cref="T:System.Windows.Automation.Peers.AutomationPeer" />.
        /// </returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new UIColorScaleColorsEditorAutomationPeer(this);
        }
        #endregion // Public
        #region Internal

        /// <summary>
        /// True when every item has matching start and end colors and the first start matches the
        /// last end. The list must be non-empty, because element 0 is read even when All succeeds.
        /// </summary>
        internal static bool IsSolid(IEnumerable<IUIColorScaleExItem> items)
        {
            var itemList = items as IList<IUIColorScaleExItem> ?? items.ToList();
            return itemList.All(item => Equals(item.StartColor, item.EndColor))
                   && Equals(itemList[0].StartColor, itemList[itemList.Count - 1].EndColor);
        }

        /// <summary>
        /// Builds the gradient that runs from the first item's start color to the last item's end
        /// color, weighted by each item's Range. It then checks that item i starts at boundary i
        /// and ends at boundary i + 1, within the one-per-channel tolerance of Equals. Requires a
        /// non-empty list.
        /// </summary>
        internal static bool IsGradient(IEnumerable<IUIColorScaleExItem> items)
        {
            var itemList = items as IList<IUIColorScaleExItem> ?? items.ToList();
            var colors = GradientColors(itemList[0].StartColor.ToColor(), itemList[itemList.Count - 1].EndColor.ToColor(), itemList.Select((item) => item.Range).ToArray());
            return itemList.Count == colors.Length - 1 && !itemList.Where((item, index) => !Equals(item.StartColor.ToColor(), colors[index]) || !Equals(item.EndColor.ToColor(), colors[index + 1])).Any();
        }

        /// <summary>
        /// Builds the step colors from the first start and last end. It then checks that each item
        /// is flat: its start and end both match the color at its own index. With a single item
        /// StepsColors returns two colors, so the count test fails.
        /// </summary>
        internal static bool IsSteps(IEnumerable<IUIColorScaleExItem> items)
        {
            var itemList = items as IList<IUIColorScaleExItem> ?? items.ToList();
            var colors = StepsColors(itemList[0].StartColor.ToColor(), itemList[itemList.Count - 1].EndColor.ToColor(), itemList.Select((item) => item.Range).ToArray());
            return itemList.Count == colors.Length && !itemList.Where((item, index) => !Equals(item.StartColor.ToColor(), colors[index]) || !Equals(item.EndColor.ToColor(), colors[index])).Any();
        }

        /// <summary>
        /// Returns weights.Length + 1 boundary colors from start to end. Each channel advances in
        /// proportion to the running sum of weights, and infinite weights are left out of both the
        /// total and the running sum. Example: R from 0 to 200 with weights [1, 3] has a total of 4
        /// and 50 per unit, giving R values 0, 50 and 200. With weights [inf, 2, 2] and R from 0 to
        /// 100 the result is 0, 0, 50 and 100.
        /// </summary>
        internal static Color[] GradientColors(Color start, Color end, Double[] weights)
        {
            var sum = weights.Aggregate((acc, weight) => double.IsInfinity(acc) ? weight : double.IsInfinity(weight) ? acc : acc + weight);
            var a = (end.A - start.A) / sum;
            var r = (end.R - start.R) / sum;
            var g = (end.G - start.G) / sum;
            var b = (end.B - start.B) / sum;
            double weightSum = 0;
            // The start color comes first, then one color per weight. The lambda updates the
            // captured weightSum as it goes, so the result is correct only because ToArray
            // enumerates the weights once and in order.
            return new[] { start }.Concat(weights.Select((weight) =>
            {
                weightSum = double.IsInfinity(weight) ? weightSum : weightSum + weight;
                return Color.FromArgb((byte)Math.Round(start.A + a * weightSum),
                                      (byte)Math.Round(start.R + r * weightSum),
                                      (byte)Math.Round(start.G + g * weightSum),
                                      (byte)Math.Round(start.B + b * weightSum));
            })).ToArray();
        }

        /// <summary>
        /// Returns one flat color per weight when there are more than two weights. It builds a
        /// gradient over the inner weights, leaving out the first and the last, takes the midpoints
        /// of neighboring gradient colors, and brackets them with start and end. Example: four
        /// weights of 1 with R from 0 to 120 give the gradient 0, 60, 120, the midpoints 30 and 90,
        /// and the result 0, 30, 90, 120.
        /// </summary>
        internal static Color[] StepsColors(Color start, Color end, double[] weights)
        {
            if (weights.Length > 2)
            {
                var steps = new List<Color> { start };
                var gradientColors = GradientColors(start, end, weights.Where((d, i) => (i != 0) && (i != weights.Length - 1)).ToArray());
                for (var i = 0; i < gradientColors.Length - 1; ++i)
                    steps.Add(Color.FromArgb((byte)Math.Round((gradientColors[i].A + gradientColors[i + 1].A) / 2d), (byte)Math.Round((gradientColors[i].R + gradientColors[i + 1].R) / 2d), (byte)Math.Round((gradientColors[i].G + gradientColors[i + 1].G) / 2d), (byte)Math.Round((gradientColors[i].B + gradientColors[i + 1].B) / 2d)));
                return steps.Concat(new[] { end }).ToArray();
            }
            // With two weights the result is start and end, one per item. With a single weight it
            // still returns two colors.
            return new[] { start, end };
        }
        #endregion // Internal

        #region Private

        /// <summary>
        /// Whichever chooser loads second triggers the first full UpdateView, once both choosers
        /// can take a selected color.
        /// </summary>
        private void OnStartColorChooserLoaded(object sender, RoutedEventArgs e)
        {
            _IsStartColorChooserLoaded = true;
            if (_IsEndColorChooserLoaded)
                UpdateView();
        }

        private void OnEndColorChooserLoaded(object sender, RoutedEventArgs e)
        {
            _IsEndColorChooserLoaded = true;
            if (_IsStartColorChooserLoaded)
                UpdateView();
        }

        /// <summary>
        /// User changes are ignored until both choosers have loaded. During UpdateView, and during
        /// UpdateViewModel itself, _IsLockUpdateViewModel stops the write-back.
        /// </summary>
        private void OnColorChooserSelectionChanged(object sender, EventArgs e)
        {
            if (_IsStartColorChooserLoaded && _IsEndColorChooserLoaded)
                UpdateViewModel();
        }

        private void OnRadioButtonChecked(object sender, RoutedEventArgs args)
        {
            if (_IsStartColorChooserLoaded && _IsEndColorChooserLoaded)
                UpdateViewModel();
        }

        private void OnStepsCheckBoxChecked(object sender, RoutedEventArgs args)
        {
            if (_IsStartColorChooserLoaded && _IsEndColorChooserLoaded)
                UpdateViewModel();
        }

        /// <summary>
        /// Moves the CollectionChanged subscription from the old source to the new one. It then
        /// refreshes through a synthetic Reset. Items of ItemsSource get no PropertyChanged
        /// subscription; only selected items do.
        /// </summary>
        private void OnItemsSourceChanged(IEnumerable<IUIColorScaleExItem> oldValue, IEnumerable<IUIColorScaleExItem> newValue)
        {
            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= OnItemsSourceCollectionChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += OnItemsSourceCollectionChanged;
            OnItemsSourceCollectionChanged(ItemsSource, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            UpdateView();
        }

        /// <summary>
        /// Moves the collection subscription and the per-item PropertyChanged subscriptions from
        /// the old selection to the new one. The synthetic Reset that follows carries null OldItems
        /// and NewItems, so the handler only calls UpdateView.
        /// </summary>
        private void OnSelectedItemsChanged(IEnumerable<IUIColorScaleExItem> oldValue, IEnumerable<IUIColorScaleExItem> newValue)
        {
            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= OnSelectedItemsCollectionChanged;
            if (oldValue != null)
                foreach (var item in oldValue)
                    item.PropertyChanged -= OnSelectedItemPropertyChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += OnSelectedItemsCollectionChanged;
            if (newValue != null)
                foreach (var item in newValue)
                    item.PropertyChanged += OnSelectedItemPropertyChanged;
            OnSelectedItemsCollectionChanged(SelectedItems, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Keeps the PropertyChanged subscriptions in step with items added to or removed from the
        /// selection, then refreshes the parts.
        /// </summary>
        private void OnSelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (args.OldItems != null)
                foreach (IUIColorScaleExItem item in args.OldItems)
                    item.PropertyChanged -= OnSelectedItemPropertyChanged;
            if (args.NewItems != null)
                foreach (IUIColorScaleExItem item in args.NewItems)
                    item.PropertyChanged += OnSelectedItemPropertyChanged;
            UpdateView();
        }

        /// <summary>
        /// Any property change on a selected item refreshes the parts. This is blocked while
        /// UpdateViewModel is writing colors.
        /// </summary>
        private void OnSelectedItemPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            UpdateView();
        }

        /// <summary>
        /// Pushes the item colors into the parts and chooses between solid, gradient and steps. It
        /// holds _IsLockUpdateViewModel for its whole run so that its own assignments are not
        /// written back.
        /// </summary>
        private void UpdateView()
        {
            if (_IsLockUpdateView || _StartColorChooser == null)
                return;

            _IsLockUpdateViewModel = true;
            // The whole control is disabled unless both sources are non-null and non-empty. When
            // it is disabled, the last block below resets both choosers.
            IsEnabled = ItemsSource != null && SelectedItems != null && ItemsSource.Any() && SelectedItems.Any();
            if (IsEnabled)
            {
                var itemsList = ItemsSource.ToList();
                var selectedItems = SelectedItems.ToList();
                // Sorts the selection into ItemsSource order. The comparer never returns 0, and
                // items missing from ItemsSource have index -1, so they sort first.
                selectedItems.Sort((x, y) => itemsList.IndexOf(x) < itemsList.IndexOf(y) ? -1 : 1);
                var isSolid = IsSolid(selectedItems);

                if (selectedItems.Count == 1)
                {
                    // A single item can be shown as a gradient only when its Range is finite.
                    // Steps make no sense for one item, so the box is cleared and disabled.
                    _GradientColorRadioButton.IsEnabled = !double.IsInfinity(selectedItems[0].Range);
                    _StepsCheckBox.IsChecked = false;
                    _StepsCheckBox.IsEnabled = false;
                    _StartColorChooser.SelectedColor = selectedItems[0].StartColor.ToColor();
                    _EndColorChooser.SelectedColor = selectedItems[0].EndColor.ToColor();
                    if (Equals(selectedItems[0].StartColor, selectedItems[0].EndColor))
                        _SolidColorRadioButton.IsChecked = true;
                    else
                        _GradientColorRadioButton.IsChecked = true;
                }
                else if (selectedItems.Count > 1)
                {
                    // True only when the selection is one unbroken run of ItemsSource. For such a
                    // run the choosers show the first item's start and the last item's end, and
                    // the mode is detected from the colors.
                    var sequential = IsSequential(selectedItems, ItemsSource);
                    if (sequential)
                    {
                        if (isSolid)
                        {
                            _SolidColorRadioButton.IsChecked = true;
                            _StepsCheckBox.IsChecked = false;
                            _StepsCheckBox.IsEnabled = false;
                        }
                        else
                        {
                            _SolidColorRadioButton.IsChecked = false;
                            if (IsGradient(selectedItems))
                            {
                                _GradientColorRadioButton.IsChecked = true;
                                _StepsCheckBox.IsChecked = false;
                                _StepsCheckBox.IsEnabled = true;
                            }
                            else if (IsSteps(selectedItems))
                            {
                                _GradientColorRadioButton.IsChecked = true;
                                _StepsCheckBox.IsChecked = true;
                                _StepsCheckBox.IsEnabled = true;
                            }
                            else
                            {
                                // The colors fit none of the three patterns, so no mode is
                                // checked. The block after the if then resets both choosers to the
                                // default color.
                                _GradientColorRadioButton.IsChecked = false;
                                _StepsCheckBox.IsChecked = false;
                                _StepsCheckBox.IsEnabled = false;
                            }
                        }
                        _GradientColorRadioButton.IsEnabled = true;
                        _StartColorChooser.SelectedColor = selectedItems[0].StartColor.ToColor();
                        _EndColorChooser.SelectedColor = selectedItems[selectedItems.Count - 1].EndColor.ToColor();
                    }
                    else
                    {
                        // A scattered selection cannot be a gradient or steps. Both choosers show
                        // the first item's start color, and solid is checked only if all colors
                        // match.
                        _SolidColorRadioButton.IsChecked = isSolid;
                        _GradientColorRadioButton.IsChecked = false;
                        _GradientColorRadioButton.IsEnabled = false;
                        _StepsCheckBox.IsChecked = false;
                        _StepsCheckBox.IsEnabled = false;
                        _StartColorChooser.SelectedColor = selectedItems[0].StartColor.ToColor();
                        _EndColorChooser.SelectedColor = selectedItems[0].StartColor.ToColor();
                    }
                }
            }
            // Runs when the control is disabled or neither radio button is checked (IsChecked
            // false, with null counted as checked). In either case both choosers show
            // UIColorChooser.DefaultColor instead of item colors.
            if (!(IsEnabled && (_SolidColorRadioButton.IsChecked != false || _GradientColorRadioButton.IsChecked != false)))
            {
                _StartColorChooser.SelectedColor = UIColorChooser.DefaultColor;
                _EndColorChooser.SelectedColor = UIColorChooser.DefaultColor;
            }
            _IsLockUpdateViewModel = false;
        }

        /// <summary>
        /// Writes the state of the parts back into the selected items. It holds both locks so that
        /// item PropertyChanged events and chooser events raised by these writes do not call back
        /// in.
        /// </summary>
        private void UpdateViewModel()
        {
            if (_IsLockUpdateViewModel || _StartColorChooser == null)
                return;
            _IsLockUpdateView = true;
            _IsLockUpdateViewModel = true;


            var itemsList = ItemsSource.ToList();
            var selectedItems = SelectedItems.ToList();
            // Releases both locks before returning early; otherwise later view and view-model
            // updates would stay blocked.
            if (selectedItems.Count == 0)
            {
                _IsLockUpdateViewModel = false;
                _IsLockUpdateView = false;
                return;
            }
            if (selectedItems.Count > 1)
            {
                var temp = SelectedItems.ToList();
                temp.Sort((x, y) => itemsList.IndexOf(x) < itemsList.IndexOf(y) ? -1 : 1);
                selectedItems = temp;
            }
            // Maps chooser values to item colors. Transparent in a chooser keeps the item's own
            // color (the first start or the last end). DefaultColor becomes Transparent. Any other
            // color is used as is. Example: a start chooser showing Transparent over a red first
            // item yields red.
            var startColor = _StartColorChooser.SelectedColor == Colors.Transparent ? selectedItems[0].StartColor.ToColor() : (_StartColorChooser.SelectedColor == UIColorChooser.DefaultColor ? Colors.Transparent : _StartColorChooser.SelectedColor);
            var endColor = _EndColorChooser.SelectedColor == Colors.Transparent ? selectedItems[selectedItems.Count - 1].EndColor.ToColor() : (_EndColorChooser.SelectedColor == UIColorChooser.DefaultColor ? Colors.Transparent : _EndColorChooser.SelectedColor);

            if (_SolidColorRadioButton.IsChecked == true)
            {
                foreach (var item in SelectedItems)
                {
                    // Every selected item becomes one flat color. endColor is set to startColor so
                    // that the end chooser shows the same color afterwards. The order of
                    // SelectedItems does not matter here.
                    item.StartColor = item.EndColor = (endColor = startColor).ToUIColorData();
                }
                _StepsCheckBox.IsEnabled = false;
            }
            else if (_GradientColorRadioButton.IsChecked == true)
            {
                if (_StepsCheckBox.IsChecked == true)
                {
                    // StepsColors yields at least as many colors as there are items: two for one
                    // or two items, and one per item beyond that. Each item is set flat to its own
                    // step.
                    var steps = StepsColors(startColor, endColor, selectedItems.Select((item) => item.Range).ToArray());
                    for (var i = 0; i < selectedItems.Count; ++i)
                    {
                        selectedItems[i].StartColor = selectedItems[i].EndColor = steps[i].ToUIColorData();
                    }
                }
                else
                {
                    // Gives count + 1 boundaries, and item i spans boundary i to i + 1, so
                    // neighboring items share a color at their joint and the scale stays
                    // continuous.
                    var colors = GradientColors(startColor, endColor, selectedItems.Select((item) => item.Range).ToArray());
                    for (var i = 0; i < selectedItems.Count; ++i)
                    {
                        selectedItems[i].StartColor = colors[i].ToUIColorData();
                        selectedItems[i].EndColor = colors[i + 1].ToUIColorData();
                    }
                }
                // Steps are offered only for a gradient over more than one item. A single item
                // with infinite Range leaves the gradient button disabled, and the box with it.
                _StepsCheckBox.IsEnabled = _GradientColorRadioButton.IsEnabled && selectedItems.Count > 1;
            }
            // Shows the resolved colors in the choosers. The SelectionChanged events this raises
            // are stopped by _IsLockUpdateViewModel.
            _StartColorChooser.SelectedColor = startColor;
            _EndColorChooser.SelectedColor = endColor;

            _IsLockUpdateViewModel = false;
            _IsLockUpdateView = false;
        }

        /// <summary>
        /// True when set appears in superSet as one consecutive run in the same order. Example:
        /// with superSet A, B, C, D, the set B, C matches; the set B, D stops at C and returns
        /// false. set must be non-empty, because setList[0] is read for the first superSet element.
        /// </summary>
        private static bool IsSequential<T>(IEnumerable<T> set, IEnumerable<T> superSet)
        {
            var setList = set as IList<T> ?? set.ToList();

            int j = 0;
            foreach (var item in superSet)
            {
                if (Equals(item, setList[j]))
                {
                    ++j;
                }
                else if (j > 0)
                {
                    break;
                }
                if (j == setList.Count)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Colors count as equal when every channel differs by at most tol. This absorbs the
        /// rounding in GradientColors: an R of 127 matches 128, but 126 does not.
        /// </summary>
        private static bool Equals(Color c1, Color c2, byte tol = 1)
        {
            return (Math.Abs(c1.A - c2.A) <= tol)
                && (Math.Abs(c1.R - c2.R) <= tol)
                && (Math.Abs(c1.G - c2.G) <= tol)
                && (Math.Abs(c1.B - c2.B) <= tol);
        }

        #endregion // Private
        #endregion // Instance Methods

        #region Properties

        #region Dependency Properties
        /// <summary>
        /// Identifies the <see cref="AdvancedColorsVisibility" /> dependency property. 
        /// </summary>
        public static readonly DependencyProperty AdvancedColorsVisibilityProperty = DependencyProperty.Register(
            "AdvancedColorsVisibility",
            typeof(UIColorChooserAdvancedColorsVisibility),
            typeof(UIColorScaleColorsEditor),
            new FrameworkPropertyMetadata(UIColorChooserAdvancedColorsVisibility.Collapsed,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
            );

        /// <summary>
        /// Identifies the <see cref="StandardColorsSource" /> dependency property.
        /// </summary>
        internal static readonly DependencyProperty StandardColorsSourceProperty = DependencyProperty.Register(
           "StandardColorsSource",
           typeof(IEnumerable<IUIGradientChooserBrushItem>),
           typeof(UIColorScaleColorsEditor),
           new FrameworkPropertyMetadata(null)
           );

        /// <summary>
        /// Identifies the <see cref="CustomColorsSource" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty CustomColorsSourceProperty = DependencyProperty.Register(
            "CustomColorsSource",
            typeof(IEnumerable<IUIGradientChooserBrushItem>),
            typeof(UIColorScaleColorsEditor),
            new FrameworkPropertyMetadata(null
                , new PropertyChangedCallback((o, e) =>
                {
                    // Every custom item must have a solid brush whose color is not Transparent;
                    // otherwise an ArgumentException is thrown. UpdateViewModel reads a
                    // Transparent chooser color as "keep the item's color".
                    if (e.NewValue != null && ((IEnumerable<IUIGradientChooserBrushItem>)e.NewValue).Any((i) => !(i.Brush is UISolidColorBrushData sc) || sc.Color.ToColor() == Colors.Transparent))
                       throw new ArgumentException("Transparent is not a valid value for IUIGradientChooserBrushItem in UIColorScaleColorsEditor", nameof(CustomColorsSource));
                })));
        #endregion // Dependency properties


        #region Advanced Colors

        /// <summary>
        /// Gets or sets a <see cref="UIColorChooserAdvancedColorsVisibility" /> value to control the visibility and Expand / Collapse functionality of the Advanced Colors section.
        /// </summary>
        [Description(" Gets or sets a Zenlelio.WELVIREL.UI.Windows.UIColorChooserAdvancedColorsVisibility value to control the visibility and Expand / Collapse functionality of the Advanced Colors section.")]
        [Category("UI")]
        public UIColorChooserAdvancedColorsVisibility AdvancedColorsVisibility
        {
            // Defaults to Collapsed and binds two-way by default.
            get => (UIColorChooserAdvancedColorsVisibility)GetValue(AdvancedColorsVisibilityProperty);
            set => SetValue(AdvancedColorsVisibilityProperty, value);
        }
        #endregion
        #region Color Sources

        /// <summary>
        /// Gets or sets a collection for the standard brushes.
        /// </summary>
        internal IEnumerable<IUIGradientChooserBrushItem> StandardColorsSource
        {
            // Internal. The constructor fills it with the default standard items plus one hidden
            // transparent entry.
            get => (IEnumerable<IUIGradientChooserBrushItem>)GetValue(StandardColorsSourceProperty);
            set => SetValue(StandardColorsSourceProperty, value);
        }

        /// <summary>
        /// Gets or sets a collection for the custom brushes.
        /// </summary>
        [Description("Gets or sets a collection for the custom colors.")]
        [Category("UI")]
        public IEnumerable<IUIGradientChooserBrushItem> CustomColorsSource
        {
            get => (IEnumerable<IUIGradientChooserBrushItem>)GetValue(CustomColorsSourceProperty);
            set => SetValue(CustomColorsSourceProperty, value);
        }
        #endregion

        /// <summary>
        /// Defines collection of items
        /// </summary>
        [Description("Defines collection of items.")]
        [Category("UI")]

        public IEnumerable<IUIColorScaleExItem> ItemsSource
        {
            // Fixes the order used to sort the selection and to test whether it is contiguous.
            // Setting it rehooks CollectionChanged and refreshes the parts.
            get => (IEnumerable<IUIColorScaleExItem>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>   The items source property. </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource",
            typeof(IEnumerable<IUIColorScaleExItem>),
            typeof(UIColorScaleColorsEditor),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsMeasure, (DependencyObject o, DependencyPropertyChangedEventArgs args) =>
                ((UIColorScaleColorsEditor)o).OnItemsSourceChanged(args.OldValue as IEnumerable<IUIColorScaleExItem>, args.NewValue as IEnumerable<IUIColorScaleExItem>))
            );


        /// <summary>   The selected items property. </summary>
        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register(
         "SelectedItems",
         typeof(IEnumerable<IUIColorScaleExItem>),
         typeof(UIColorScaleColorsEditor),
         new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, (DependencyObject o, DependencyPropertyChangedEventArgs args) =>
             ((UIColorScaleColorsEditor)o).OnSelectedItemsChanged(args.OldValue as IEnumerable<IUIColorScaleExItem>, args.NewValue as IEnumerable<IUIColorScaleExItem>))
         );

        /// <summary>
        /// Selected items
        /// </summary>
        [Description("Selected items.")]
        [Category("UI")]

        public IEnumerable<IUIColorScaleExItem> SelectedItems
        {
            // Must hold items that appear in ItemsSource for the sorting and the contiguity test
            // to work. Setting it rehooks the collection and per-item change events and refreshes
            // the parts.
            get => (IEnumerable<IUIColorScaleExItem>)GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }
        #endregion // Properties
    }
}
