/*
 * Gives a WPF Grid a self-arranging layout: each child gets its own column or row, and that
 * definition is sized from the child's toolbar spacing data or set to Auto. Setting Orientation
 * clears the existing definitions and hooks the grid's SizeChanged once. Each size change, and
 * each ItemsCount change, picks a horizontal or vertical arranger and reruns the arrangement. The
 * arranger matches the definition count to the child count by adding or removing definitions at
 * the end, places children by index, and binds sizes through WeightToGridLengthConverter. It keeps
 * at least one star definition to take up leftover space, and ForceSpacing gives every child
 * weight 1.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class GridOrientationBehaviour
    {
        /// <summary>
        /// When true, every child's definition is bound to weight 1 whatever its own Weight is, and
        /// a trailing star definition always counts as a real definition rather than as filler.
        /// </summary>
        public static readonly DependencyProperty ForceSpacingProperty =
            DependencyProperty.RegisterAttached("ForceSpacing",
                typeof(bool),
                typeof(GridOrientationBehaviour),
                new FrameworkPropertyMetadata(false, OnForceSpacingPropertyChanged));

        /// <summary>
        /// Null means unset; the size-changed handler then arranges horizontally. Every change
        /// resets the grid's definitions.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.RegisterAttached("Orientation",
                typeof(Orientation?),
                typeof(GridOrientationBehaviour),
                new FrameworkPropertyMetadata(null, OnOrientationPropertyChanged));

        /// <summary>
        /// Any change reruns the arrangement at once, with null event args, so a change in item
        /// count rearranges the grid without a resize. The target must be a Grid, because the
        /// handler casts it.
        /// </summary>
        public static readonly DependencyProperty ItemsCountProperty =
            DependencyProperty.RegisterAttached("ItemsCount",
                typeof(int),
                typeof(GridOrientationBehaviour),
            new PropertyMetadata(0, (d, e) => OnGridOnSizeChanged(d, null)));

        internal static bool GetForceSpacing(DependencyObject element)
        {
            return (bool)element.GetValue(ForceSpacingProperty);
        }

        internal static void SetForceSpacing(DependencyObject element, bool value)
        {
            element.SetValue(ForceSpacingProperty, value);
        }

        internal static int GetItemsCount(DependencyObject element)
        {
            return (int)(element.GetValue(ItemsCountProperty));
        }

        internal static void SetItemsCount(DependencyObject element, int value)
        {
            element.SetValue(ItemsCountProperty, value);
        }

        internal static Orientation? GetOrientation(DependencyObject element)
        {
            return (Orientation?)element.GetValue(OrientationProperty);
        }

        internal static void SetOrientation(DependencyObject element, Orientation? value)
        {
            element.SetValue(OrientationProperty, value);
        }

        /// <summary>
        /// Only asks WPF for a layout pass on a Grid and does not call an arranger directly;
        /// non-Grid targets are ignored.
        /// </summary>
        internal static void OnForceSpacingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = d as Grid;
            grid?.UpdateLayout();
        }

        private static void OnOrientationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Unlike the ForceSpacing handler, this cast throws InvalidCastException when the
            // property is set on anything other than a Grid.
            Grid grid = (Grid)d;

            // Detaches the MultiBindings that UpdatePositions put on the old definitions. The
            // arranger then rebuilds every definition from an empty collection on the new axis.
            foreach (ColumnDefinition column in grid.ColumnDefinitions)
            {
                BindingOperations.ClearBinding(column, ColumnDefinition.WidthProperty);
            }

            grid.ColumnDefinitions.Clear();

            foreach (RowDefinition row in grid.RowDefinitions)
            {
                BindingOperations.ClearBinding(row, RowDefinition.HeightProperty);
            }
                
            grid.RowDefinitions.Clear();

            // Tag serves as a marker so that repeated Orientation changes subscribe SizeChanged
            // only once. Any earlier Tag value is overwritten, and if other code changes Tag
            // later, the next Orientation change adds a second subscription.
            if (grid.Tag as string != "LayoutUpdated")
            {
                grid.Tag = "LayoutUpdated";
                grid.SizeChanged += OnGridOnSizeChanged;
            }
        }

        /// <summary>
        /// Also called from the ItemsCount callback with e set to null; e is never read, so that is
        /// allowed.
        /// </summary>
        private static void OnGridOnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var grid = (Grid)sender;

            GridArranger arranger;
            // A null orientation counts as Horizontal, and any value other than Horizontal selects
            // the vertical arranger. A new arranger is made on each call because arrangers keep no
            // state.
            switch (GetOrientation(grid) ?? Orientation.Horizontal)
            {
                case Orientation.Horizontal:
                    arranger = new HorizontalGridArranger();
                    break;
                default:
                    arranger = new VerticalGridArranger();
                    break;
            }

            arranger.UpdateLayout(grid);
        }

        /// <summary>
        /// Turns a uint weight (values[0]) and a Visibility (values[1]) into a GridLength for a
        /// column width or row height.
        /// </summary>
        internal class WeightToGridLengthConverter : IMultiValueConverter
        {
            #region Singleton
            /// <summary>
            /// Created on first access, then shared by every MultiBinding the arrangers build.
            /// </summary>
            private static WeightToGridLengthConverter _Instance;

            public static WeightToGridLengthConverter Instance => _Instance ?? (_Instance = new WeightToGridLengthConverter());
            #endregion

            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                // Missing or mistyped inputs give UnsetValue, so WPF falls back to the binding's
                // FallbackValue or the property default.
                if (values == null || values.Length < 2 || !(values[0] is uint) || !(values[1] is Visibility))
                {
                    return DependencyProperty.UnsetValue;
                }

                var weight = (uint?)values[0];
                var visibility = (Visibility)values[1];
                // For example, weight 3 with Visible gives 3*, and weight 0 or Collapsed gives 0
                // pixels. Hidden is not Collapsed, so a hidden weight still takes star space.
                return weight == 0 || visibility == Visibility.Collapsed ?
                            new GridLength(0, GridUnitType.Pixel) :
                            new GridLength(weight.Value, GridUnitType.Star);
            }

            public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
            {
                if (value == null)
                {
                    return new object[] { DependencyProperty.UnsetValue };
                }

                var definition = (GridLength)value;
                // A length within a tiny tolerance of zero maps back to weight 0 and Collapsed.
                // Otherwise the uint cast drops the fraction and ignores the unit type, so 2.7*
                // gives weight 2 and a 40-pixel length gives weight 40.
                return !(Math.Abs(definition.Value) < 2.220446049250313E-16)
                    ? new object[] { (uint)definition.Value, Visibility.Visible }
                    : new object[] { 0u, Visibility.Collapsed };
            }
        }

        /// <summary>
        /// Holds the axis-neutral arrangement logic; subclasses map "definition" and "position" to
        /// columns or to rows.
        /// </summary>
        internal abstract class GridArranger
        {
            protected abstract int GetDefinitionsCount(Grid grid);
            protected abstract bool IsLastDefinitionStart(Grid grid);
            protected abstract void UpdateDefinitionCount(Grid grid, int definitionsToAdd);
            protected abstract void SetPosition(DependencyObject item, int index);
            protected abstract void SetDefinitionBinding(Grid grid, BindingBase binding, int index);
            protected abstract void SetDefinitionValue(Grid grid, GridLength value, int index);
            protected abstract void AddFinalDefinition(Grid grid);

            public void UpdateLayout(Grid grid)
            {
                if (grid == null)
                {
                    throw new ArgumentNullException(nameof(grid), "A valid Grid instance must be passed in order to process the arrangement.");
                }

                // Example: 3 children and 4 columns, the last of them star, with no visible
                // spacing item. CalculateDefinitionsCount returns 3, so delta is 0.
                var delta = grid.Children.Count - CalculateDefinitionsCount(grid);
                // Also rearranges when any UIElement child's Grid.Column equals its index among
                // the children. This test reads Grid.Column even in the vertical arranger.
                if (delta != 0 ||
                    grid.Children.OfType<UIElement>().Where((c, i) => Grid.GetColumn(c) == i).Any())
                {
                    UpdateDefinitionCount(grid, delta);
                    UpdatePositions(grid);
                }

                // Runs even when nothing was rearranged; once any star definition exists it does
                // nothing.
                AddFinalDefinition(grid);
            }

            private int CalculateDefinitionsCount(Grid grid)
            {
                var forceSpacing = GetForceSpacing(grid);
                var definitions = GetDefinitionsCount(grid);
                var hasDefinitions = definitions > 0;
                // True when any child is a spacing item that is not hidden, whether directly or as
                // the Content of a ContentPresenter or ContentControl. The predicate form of
                // LastOrDefault returns non-null as soon as one such item exists.
                var hasLastSpacing = hasDefinitions && grid.Children.Count >= 1 &&
                                     !forceSpacing &&
                                     grid.Children.OfType<FrameworkElement>().Select(c => c as IUIToolBarSpacingItem ?? ((c as ContentPresenter)?.Content as IUIToolBarSpacingItem ?? (c as ContentControl)?.Content as IUIToolBarSpacingItem)).LastOrDefault(item => item != null && !item.IsHidden) != null;
                var lastIsDefinitionStart = IsLastDefinitionStart(grid);
                // A trailing star definition is counted as filler and left out only when spacing
                // is not forced and no visible spacing item exists. Such a star would have come
                // from AddFinalDefinition rather than from a child.
                var lastAutoSpacingCount = hasDefinitions && grid.Children.Count >= 1 &&
                                           !forceSpacing &&
                                           !hasLastSpacing && lastIsDefinitionStart
                    ? 1
                    : 0;
                return definitions - lastAutoSpacingCount;
            }

            /// <summary>
            /// Needs at least as many definitions as children. After UpdateDefinitionCount the
            /// count is the child count plus the filler left out by CalculateDefinitionsCount, so
            /// indexing by child position stays in range.
            /// </summary>
            private void UpdatePositions(Grid grid)
            {
                var hasMappedItem = false;
                var forceSpacing = GetForceSpacing(grid);
                for (var i = 0; i < grid.Children.Count; i++)
                {
                    var item = grid.Children[i];
                    // Child i always goes into definition i, which replaces any row or column the
                    // child already had.
                    SetPosition(item, i);

                    if (forceSpacing)
                    {
                        //
                        // Equal distribution of content with Weight="1"
                        //
                        var spacingItem = item as IUIToolBarItem ?? (item as ContentPresenter)?.Content as IUIToolBarItem ?? (item as ContentControl)?.Content as IUIToolBarItem;
                        var multiBinding = new MultiBinding { Converter = WeightToGridLengthConverter.Instance };
                        // A Binding with a Source and no Path yields the source itself, here the
                        // constant uint 1, which is what the converter's weight slot requires.
                        multiBinding.Bindings.Add(new Binding() { Source = (uint)1 });
                        // Feeds the converter's Visibility slot from IsHidden, so a definition can
                        // collapse to 0 pixels when its item is hidden.
                        multiBinding.Bindings.Add(new Binding
                        {
                            Source = spacingItem,
                            Path = new PropertyPath("IsHidden"),
                            Converter = BoolToVisibilityCollapsed.Instance,
                            ConverterParameter = "negate"
                        });
                        SetDefinitionBinding(grid, multiBinding, i);
                        hasMappedItem = true;
                    }
                    else
                    {
                        // Check whether the item has a custom weight
                        var spacingItem = item as IUIToolBarSpacingItem ?? (item as ContentPresenter)?.Content as IUIToolBarSpacingItem ?? (item as ContentControl)?.Content as IUIToolBarSpacingItem;
                        // Children that are not spacing items get an Auto definition and size to
                        // their content.
                        if (spacingItem != null)
                        {
                            var multiBinding = new MultiBinding { Converter = WeightToGridLengthConverter.Instance };
                            multiBinding.Bindings.Add(new Binding
                            {
                                Source = spacingItem,
                                Path = new PropertyPath("Weight"),
                                FallbackValue = 1
                            });
                            multiBinding.Bindings.Add(new Binding
                            {
                                Source = spacingItem,
                                Path = new PropertyPath("IsHidden"),
                                Converter = BoolToVisibilityCollapsed.Instance,
                                ConverterParameter = "negate"
                            });
                            SetDefinitionBinding(grid, multiBinding, i);
                            hasMappedItem = true;
                        }
                        else
                        {
                            SetDefinitionValue(grid, GridLength.Auto, i);
                        }
                    }
                }

                // If no definition was bound, a star filler is added so the leftover space has
                // somewhere to go; UpdateLayout calls AddFinalDefinition again, but by then it
                // finds the star and does nothing.
                if (!hasMappedItem)
                {
                    AddFinalDefinition(grid);
                }
            }
        }

        internal class HorizontalGridArranger : GridArranger
        {
            protected override int GetDefinitionsCount(Grid grid)
            {
                return grid.ColumnDefinitions.Count;
            }

            protected override bool IsLastDefinitionStart(Grid grid)
            {
                // Returns false when there are no columns, so an empty grid never has a filler
                // left out of its count.
                var definition = grid.ColumnDefinitions.LastOrDefault();
                if (definition == null)
                {
                    return false;
                }

                return definition.Width.GridUnitType == GridUnitType.Star;
            }

            protected override void UpdateDefinitionCount(Grid grid, int definitionsToAdd)
            {
                // Positive values add definitions at the end. For example, 2 appends two
                // auto-sized star columns, which is the default ColumnDefinition width.
                for (var i = 0; i < definitionsToAdd; i++)
                {
                    grid.ColumnDefinitions.Add(new ColumnDefinition());
                }

                // Negative values remove from the end. For example, -2 runs for i = -2 and i = -1
                // and removes the last two columns.
                for (var i = definitionsToAdd; i < 0; i++)
                {
                    grid.ColumnDefinitions.RemoveAt(grid.ColumnDefinitions.Count - 1);
                }
            }

            protected override void AddFinalDefinition(Grid grid)
            {
                // Adds a 1* column only when there are children, at least one column, and no star
                // column yet. This keeps the auto-sized children packed at the start.
                if (grid.Children.Count > 0 && grid.ColumnDefinitions.Count > 0 &&
                    grid.ColumnDefinitions.All(c => !c.Width.IsStar))
                {
                    grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                }
            }

            protected override void SetPosition(DependencyObject item, int index)
            {
                item.SetValue(Grid.ColumnProperty, index);
            }

            protected override void SetDefinitionBinding(Grid grid, BindingBase binding, int index)
            {
                // The indexer throws when index is at or past the column count, which
                // UpdatePositions avoids by the count rule above.
                var column = grid.ColumnDefinitions[index];
                BindingOperations.SetBinding(column, ColumnDefinition.WidthProperty, binding);
            }

            protected override void SetDefinitionValue(Grid grid, GridLength value, int index)
            {
                var column = grid.ColumnDefinitions[index];
                column.Width = value;
            }
        }

        internal class VerticalGridArranger : GridArranger
        {
            protected override int GetDefinitionsCount(Grid grid)
            {
                return grid.RowDefinitions.Count;
            }

            protected override bool IsLastDefinitionStart(Grid grid)
            {
                // Mirrors the horizontal check using RowDefinition.Height.
                var definition = grid.RowDefinitions.LastOrDefault();
                if (definition == null)
                {
                    return false;
                }

                return definition.Height.GridUnitType == GridUnitType.Star;
            }

            protected override void UpdateDefinitionCount(Grid grid, int definitionsToAdd)
            {
                for (var i = 0; i < definitionsToAdd; i++)
                {
                    grid.RowDefinitions.Add(new RowDefinition());
                }

                // For example, -1 removes only the last row.
                for (var i = definitionsToAdd; i < 0; i++)
                {
                    grid.RowDefinitions.RemoveAt(grid.RowDefinitions.Count - 1);
                }
            }

            protected override void AddFinalDefinition(Grid grid)
            {
                // Adds a 1* row only when there are children, at least one row, and no star row
                // yet.
                if (grid.Children.Count > 0 && grid.RowDefinitions.Count > 0 &&
                    grid.RowDefinitions.All(c => !c.Height.IsStar))
                {
                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                }
            }

            protected override void SetPosition(DependencyObject item, int index)
            {
                item.SetValue(Grid.RowProperty, index);
            }

            protected override void SetDefinitionBinding(Grid grid, BindingBase binding, int index)
            {
                // The row at index takes the binding, replacing any fixed Height set by
                // SetDefinitionValue.
                var column = grid.RowDefinitions[index];
                BindingOperations.SetBinding(column, RowDefinition.HeightProperty, binding);
            }

            protected override void SetDefinitionValue(Grid grid, GridLength value, int index)
            {
                var column = grid.RowDefinitions[index];
                column.Height = value;
            }
        }
    }
}
