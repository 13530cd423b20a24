namespace Zenlelio.WELVIREL.UI.Enumerations
{
    /// <summary>
    /// Axis of a 2D coordinate system.
    /// </summary>
    public enum EUICoordinateSystem2DAxis
    {
        X,

    } // enum EUICoordinateSystem2DAxis

} // namespace Zenlelio.WELVIREL.UI.Enumerations
