/*
 * Lists the two scalings a chart axis can use, linear or logarithmic.
 */
namespace Zenlelio.WELVIREL.UI.Charts.Enumerations
{

    public enum EUIChartAxisDataType
    {
        Linear = 0,
        Logarithmic = 1,

    } // enum EUIChartAxisDataType

} // namespace Zenlelio.WELVIREL.UI.Charts.Enumerations
