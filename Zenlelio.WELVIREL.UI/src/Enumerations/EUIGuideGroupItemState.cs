namespace Zenlelio.WELVIREL.UI.Enumerations
{
    /// <summary>
    /// State of a guide group item.
    /// </summary>
    public enum EUIGuideGroupItemState
    {
        Optional,

    } // enum EUIGuideGroupItemState

} // namespace Zenlelio.WELVIREL.UI.Enumerations
