namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    /// <summary>
    /// Defines how the application is started automatically
    /// </summary>
    [Serializable]
    public enum AutostartType
    {
        /// <summary>
        /// SystemTray is the zero member, so an unset value selects SystemTray, not None.
        /// </summary>
        SystemTray,
        Window,
        None
    }
}
