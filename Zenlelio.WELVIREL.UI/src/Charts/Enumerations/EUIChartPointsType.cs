namespace Zenlelio.WELVIREL.UI.Charts.Enumerations
{
    /// <summary>
    /// How the points of a chart series are joined.
    /// </summary>
    public enum EUIChartPointsType
    {
        Polyline,
        CubicBezierCurve,
        QuadraticBezierCurve,

    } // enum EUIChartPointsType

} // namespace Zenlelio.WELVIREL.UI.Charts.Enumerations
