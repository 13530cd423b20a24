/*
 * Ruler overlay contract giving the pixels per unit, a ruler mode and an optional set of unit
 * descriptions.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Zenlelio.WELVIREL.UI.Enumerations;

namespace Zenlelio.WELVIREL.UI
{
    public interface IUIRulerMainAreaOverlay : IUIMainAreaOverlay
    {
        double PixelPerUnit
        {
            get;
        }

        /// <summary>
        /// May be null, so check it before enumerating.
        /// </summary>
        [CanBeNull]
        IEnumerable<IUIUnitDescription> Units
        {
            get;
        }

        EUIRulerMode Mode
        {
            get;
        }

    } // interface IUIRulerMainAreaOverlay

} // namespace Zenlelio.WELVIREL.UI
