namespace Zenlelio.WELVIREL.UI.Enumerations
{
    /// <summary>
    /// How a menu opens.
    /// </summary>
    public enum EUIMenuMode
    {
        Click,

    } // enum EUIMenuMode

} // namespace Zenlelio.WELVIREL.UI.Enumerations
