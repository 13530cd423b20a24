namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    /// <summary>
    /// Registry access with writing; writes below the local machine root go through the elevated
    /// admin registry tool.
    /// </summary>
    public interface IRegistryServiceContract : IReadOnlyRegistryServiceContract
    {
        #region Methods

        /// <summary>
        /// Sets a value; <paramref name="keyName"/> is the full key path starting with the root name.
        /// </summary>
        void SetValue(string keyName, string valueName, object value);

        /// <summary>
        /// Revokes the admin rights of the admin registry tool process.
        /// </summary>
        void RevokeAdminRights();

        #endregion Methods
        #region Properties

        new IRegistryKey CurrentUser { get; }
        new IRegistryKey LocalMachine { get; }
        new IRegistryKey ClassesRoot { get; }
        new IRegistryKey Users { get; }
        new IRegistryKey PerformanceData { get; }
        new IRegistryKey CurrentConfig { get; }

        #endregion Properties
    }
}
