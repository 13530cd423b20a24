/*
 * Describes a color-scale overlay for the main area. It gives the scale bounds, the blocks that
 * make up the scale, the tick precision, an optional extra tick label and an optional filter that
 * decides tick collisions.
 */
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Zenlelio.WELVIREL.UI
{

    public interface IUIColorScaleMainAreaOverlay : IUIMainAreaOverlay
    {
        double Maximum { get; }

        double Minimum { get; }

        /// <summary>
        /// Marked as never null, so consumers may enumerate it without a null check.
        /// </summary>
        [NotNull]
        IEnumerable<IUIColorScaleExItem> ItemsSource { get; }

        byte TickPrecision { get; }

        [CanBeNull]
        object TicksAdditionalLabel { get; }

        [CanBeNull]
        UIColorScaleExTicksCollisionFilter TicksCollisionFilter { get; }

    } // interface IUIColorScaleMainAreaOverlay

} // namespace Zenlelio.WELVIREL.UI
