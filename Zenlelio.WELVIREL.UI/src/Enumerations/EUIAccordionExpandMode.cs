namespace Zenlelio.WELVIREL.UI.Enumerations
{
    /// <summary>
    /// How many accordion items can be expanded at once.
    /// </summary>
    public enum EUIAccordionExpandMode
    {
        Single,
        Multiple,

    } // enum EUIAccordionExpandMode

} // namespace Zenlelio.WELVIREL.UI.Enumerations
