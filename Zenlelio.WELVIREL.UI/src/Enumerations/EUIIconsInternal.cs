namespace Zenlelio.WELVIREL.UI.Enumerations
{
    /// <summary>
    /// Icons that ship with the UI library.
    /// </summary>
    public enum EUIIconsInternal
    {
        Unknown,
        NoType,
        Default,
        MissingIcon,
        TransparentIcon,
        Information,
        Question,
        Warning,
        Error,
        Success,
        Save,
        Trash,
        DropDown,
        ListItemGeneric,
        expand_more_24_px,

    } // enum EUIIconsInternal

} // namespace Zenlelio.WELVIREL.UI.Enumerations
