using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// This class contains the settings required to calculates the margin of any item in a ItemsControl.
    /// </summary>
    /// <typeparam name="T">Required. The type of the items contained in the ItemsControl</typeparam>
    internal class ItemToThicknessSettings<T>
    {
        /// <summary>
        /// Delegate validates if in the conditions to use the left <see cref="TargetThickness"/>.
        /// </summary>
        /// <param name="item">One of the <paramref name="visibleItems"/> to validate.</param>
        /// <param name="visibleItems">The collection containing the visibles items.</param>
        /// <param name="itemIndex">Index of the parameter <paramref name="item"/> in the collection <paramref name="visibleItems"/>.</param>
        /// <returns>A value that indicates if will use the left <see cref="TargetThickness"/>.</returns>
        internal delegate bool TargetThicknessPredicate<S>(S item, IList<S> visibleItems, int itemIndex);

        /// <summary>
        /// These predicates may be null. The Use*TargetThickness methods then return false, which
        /// leaves the side decision to the neighbour and position checks.
        /// </summary>
        private readonly TargetThicknessPredicate<T> _UseLeftTargetThickness;
        private readonly TargetThicknessPredicate<T> _UseRightTargetThickness;

        /// <summary>
        /// Creates an instance of the settings.
        /// </summary>
        /// <param name="item">The item from the ItemsControl that will use the margin.</param>
        /// <param name="items">The ItemsControl.</param>
        /// <param name="targetThickness">The main margin to be used.</param>
        /// <param name="defaultThickness">The margin to be used when the main margin cannot be used.</param>
        public ItemToThicknessSettings(T item, ItemCollection items, Thickness targetThickness, Thickness defaultThickness, TargetThicknessPredicate<T> useLeftTargetThickness, TargetThicknessPredicate<T> useRightTargetThickness)
        {
            // The arguments are stored as given. Null checks on Items happen in
            // ItemToThicknessHelper.ToThickness, not here.
            Item = item;
            Items = items;
            TargetThickness = targetThickness;
            DefaultThickness = defaultThickness;
            _UseLeftTargetThickness = useLeftTargetThickness;
            _UseRightTargetThickness = useRightTargetThickness;
        }

        /// <summary>
        /// Validate if item will use <see cref="TargetThickness"/> at left side.
        /// </summary>
        /// <param name="visibleItems">The collection containing the visibles items.</param>
        /// <param name="itemIndex">Index of the item that is being altered in the collection.</param>
        /// <returns><see langword="True"/> if will use the left <see cref="TargetThickness"/>, otherwise <see langword="False"/>.</returns>
        public bool UseLeftTargetThickness(IList<T> visibleItems, int itemIndex)
        {
            // A null predicate answers false, which makes this side fall back to the default
            // unless the item's position or its neighbour selects the target.
            return _UseLeftTargetThickness != null && _UseLeftTargetThickness.Invoke(Item, visibleItems, itemIndex);
        }

        /// <summary>
        /// Validate if item will use <see cref="TargetThickness"/> at rigth side.
        /// </summary>
        /// <param name="visibleItems">The collection containing the visibles items.</param>
        /// <param name="itemIndex">Index of the item that is being altered in the collection.</param>
        /// <returns><see langword="True"/> if will use the right <see cref="TargetThickness"/>, otherwise <see langword="False"/>.</returns>
        public bool UseRightTargetThickness(IList<T> visibleItems, int itemIndex)
        {
            // The same null handling as the left predicate. The stored Item is passed as the first
            // argument to the predicate.
            return _UseRightTargetThickness != null && _UseRightTargetThickness.Invoke(Item, visibleItems, itemIndex);
        }

        /// <summary>
        /// Gets the item from the ItemsControl that will use the margin.
        /// </summary>
        public T Item { get; }

        /// <summary>
        /// Gets the ItemsControl.
        /// </summary>
        public ItemCollection Items { get; }

        /// <summary>
        /// Gets the main margin to be used.
        /// </summary>
        public Thickness TargetThickness { get; }

        /// <summary>
        /// Gets the default margin to be used when <see cref="TargetThickness"/> cannot be used.
        /// </summary>
        public Thickness DefaultThickness { get; }
    }
}
