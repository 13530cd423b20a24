namespace Zenlelio.WELVIREL.UI.Enumerations
{
    /// <summary>
    /// Categories an icon can be listed under.
    /// </summary>
    public enum EUIIconCategory
    {

    } // enum EUIIconCategory

} // namespace Zenlelio.WELVIREL.UI.Enumerations
