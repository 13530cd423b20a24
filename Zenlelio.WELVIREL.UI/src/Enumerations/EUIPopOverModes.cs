namespace Zenlelio.WELVIREL.UI.Enumerations
{
    /// <summary>
    /// Modes of a pop over.
    /// </summary>
    public enum EUIPopOverModes
    {
        Assistant,

    } // enum EUIPopOverModes

} // namespace Zenlelio.WELVIREL.UI.Enumerations
