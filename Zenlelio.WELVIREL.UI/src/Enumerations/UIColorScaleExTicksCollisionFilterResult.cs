namespace Zenlelio.WELVIREL.UI.Enumerations
{
    /// <summary>
    /// Which of two colliding ticks is removed.
    /// </summary>
    public enum UIColorScaleExTicksCollisionFilterResult
    {
        FirstValue,
        SecondValue,

    } // enum UIColorScaleExTicksCollisionFilterResult

} // namespace Zenlelio.WELVIREL.UI.Enumerations
