namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper
{
    /// <summary>
    /// Enum for defining the update source type.
    /// </summary>
    public enum UpdateSourceType
    {
        /// <summary>
        /// Internet is 0 and so is the default value of the enum.
        /// </summary>
        Internet = 0,
        UserDefinedPath,
        None,
    }
}
