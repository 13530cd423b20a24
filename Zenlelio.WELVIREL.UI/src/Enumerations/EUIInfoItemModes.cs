namespace Zenlelio.WELVIREL.UI.Enumerations
{
    /// <summary>
    /// Modes of an info item.
    /// </summary>
    public enum EUIInfoItemModes
    {
        Normal,

    } // enum EUIInfoItemModes

} // namespace Zenlelio.WELVIREL.UI.Enumerations
