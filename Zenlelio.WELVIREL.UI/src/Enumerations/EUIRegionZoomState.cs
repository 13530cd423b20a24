namespace Zenlelio.WELVIREL.UI.Enumerations
{
    /// <summary>
    /// State of a region zoom.
    /// </summary>
    public enum EUIRegionZoomState
    {
        Nothing,
        Inactive,
        SelectionStarted,
        ZoomedByMouseWheel,

    } // enum EUIRegionZoomState

} // namespace Zenlelio.WELVIREL.UI.Enumerations
