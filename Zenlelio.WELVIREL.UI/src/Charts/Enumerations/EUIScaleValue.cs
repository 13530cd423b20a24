namespace Zenlelio.WELVIREL.UI.Charts.Enumerations
{
    /// <summary>
    /// Which axes of a chart are scaled; Both and XAndY are the same value.
    /// </summary>
    public enum EUIScaleValue
    {
        X = 1,
        Y = 2,
        XAndY = X | Y,
        Both = XAndY,

    } // enum EUIScaleValue

} // namespace Zenlelio.WELVIREL.UI.Charts.Enumerations
