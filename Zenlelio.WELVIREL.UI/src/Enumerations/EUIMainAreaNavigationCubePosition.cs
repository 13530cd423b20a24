namespace Zenlelio.WELVIREL.UI.Enumerations
{
    /// <summary>
    /// Corner of the main area that holds the navigation cube.
    /// </summary>
    public enum EUIMainAreaNavigationCubePosition
    {
        BottomLeft,
        BottomRight,

    } // enum EUIMainAreaNavigationCubePosition

} // namespace Zenlelio.WELVIREL.UI.Enumerations
