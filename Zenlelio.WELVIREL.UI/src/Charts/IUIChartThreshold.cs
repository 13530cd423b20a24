/*
 * Defines a chart threshold as a single read-only float value.
 */
namespace Zenlelio.WELVIREL.UI.Charts
{
    public interface IUIChartThreshold
    {
        float Value
        {
            get;
        }

    } // interface IUIChartThreshold
} // namespace Zenlelio.WELVIREL.UI.Charts
