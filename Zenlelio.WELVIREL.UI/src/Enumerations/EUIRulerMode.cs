namespace Zenlelio.WELVIREL.UI.Enumerations
{
    /// <summary>
    /// Mode of a ruler.
    /// </summary>
    public enum EUIRulerMode
    {

    } // enum EUIRulerMode

} // namespace Zenlelio.WELVIREL.UI.Enumerations
