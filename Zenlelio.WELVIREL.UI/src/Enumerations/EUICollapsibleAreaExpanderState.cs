namespace Zenlelio.WELVIREL.UI.Enumerations
{
    /// <summary>
    /// How the expander of a collapsible area (and of accordion items, guide groups, explorer areas) may
    /// change its state: TwoWay lets the user expand and collapse, One keeps it expanded; the other members
    /// are the header states of those areas.
    /// </summary>
    public enum EUICollapsibleAreaExpanderState
    {
        TwoWay,
        One,
        Expanded,
        RegularHeader,
        MouseOver,
        Idle
    }
}
