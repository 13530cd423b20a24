/*
 * Lets an overlay pick a template or key from the available width and height, the scale factors
 * and the areas already covered. The chosen template reports the areas it covers through the out
 * parameter. MaximumNumberOfInstances sets how many instances of the overlay may exist.
 */
using System.Collections.Generic;

namespace Zenlelio.WELVIREL.UI
{

    public interface IUIMainAreaOverlayInfo
    {
        object GetDefaultTemplateOrKey(double width, double height, double scaleX, double scaleY, IEnumerable<UIRectData> coveredAreas, out IEnumerable<UIRectData> newCoveredAreas);

        /// <summary>
        /// Takes the same inputs as the default variant and returns the alternative choice.
        /// </summary>
        object GetAlternativeTemplateOrKey(double width, double height, double scaleX, double scaleY, IEnumerable<UIRectData> coveredAreas, out IEnumerable<UIRectData> newCoveredAreas);

        uint MaximumNumberOfInstances { get; }

    } // interface IUIMainAreaOverlayInfo

} // namespace Zenlelio.WELVIREL.UI
