namespace Zenlelio.WELVIREL.UI.Enumerations
{
    /// <summary>
    /// State of a signal light.
    /// </summary>
    public enum EUISignalLightState
    {

    } // enum EUISignalLightState

} // namespace Zenlelio.WELVIREL.UI.Enumerations
