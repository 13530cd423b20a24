namespace Zenlelio.WELVIREL.UI.Enumerations
{
    /// <summary>
    /// Material capture images for shading.
    /// </summary>
    public enum EUIMatCaps
    {
        m01,
        m02,
        m03,
        m04,

    } // enum EUIMatCaps

} // namespace Zenlelio.WELVIREL.UI.Enumerations
