/*
 * Declares callbacks for color-scale tick collisions and edits, geometry panel arrangement, table
 * selection, user-input validation, and the weak handler that forwards collection and property
 * changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Zenlelio.WELVIREL.UI.Enumerations;

namespace Zenlelio.WELVIREL.UI
{

    /// <summary>
    /// Gets two tick values, each with a flag saying whether it was generated, and returns how the
    /// collision is resolved.
    /// </summary>
    public delegate UIColorScaleExTicksCollisionFilterResult UIColorScaleExTicksCollisionFilter(double firstValue, bool isFirstValueGenerated, double secondValue, bool isSecondValueGenerated);

    /// <summary>
    /// Gets the blocks above and below the tick, the requested value and a corrected value, and
    /// returns a bool.
    /// </summary>
    public delegate bool UIColorScaleExTicksEditFilter(IUIColorScaleExItem maxBlock, IUIColorScaleExItem minBlock, double value, double correctedValue);

    public delegate bool UIGeometryPanelArrangeFilter(double x, double y, double radius);

    public delegate EUITableSelectionActions UITableSelectionFilter(object item, bool selectionAction);

    public delegate IUIUserInputFilterResult UIUserInputFilter(string input);

    public delegate void WeakCollectionAndPropertiesEventsHandlerCollectionChangedAction<in TTarget>(TTarget target, object args)
        where TTarget : class;

    /// <summary>
    /// The out parameters supply the items to watch and the property names to watch on those items.
    /// </summary>
    public delegate void WeakCollectionAndPropertiesEventsHandlerObserveDataProvider<in TTarget, TItem>(TTarget target, out IEnumerable<TItem> items, out IEnumerable<string> propertyNames)
        where TTarget : class;

    public delegate void WeakCollectionAndPropertiesEventsHandlerPropertyChangedAction<in TTarget, in TItem>(TTarget target, TItem item, PropertyChangedEventArgs args)
        where TTarget : class;

    /// <summary>
    /// Receives the previous and the new target when the forwarded source is replaced.
    /// </summary>
    public delegate void WeakCollectionAndPropertiesEventsHandlerTargetChangedAction<in TTarget>(TTarget oldValue, TTarget newValue)
        where TTarget : class;

} // namespace Zenlelio.WELVIREL.UI
