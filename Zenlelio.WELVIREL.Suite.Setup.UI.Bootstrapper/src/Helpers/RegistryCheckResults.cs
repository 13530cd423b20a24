namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper.Helpers
{
    /// <summary>
    /// Values reported by a registry check for a successful installation.
    /// </summary>
    internal class RegistryCheckResults
    {
        /// <summary>
        /// Registry value for successful installation exists.
        /// </summary>
        public const int VALUE_EXISTS = 1;

        /// <summary>
        /// Registry value for successful installation does not exist.
        /// </summary>
        public const int VALUE_DOS_NOT_EXIST = 0;
    }
}
