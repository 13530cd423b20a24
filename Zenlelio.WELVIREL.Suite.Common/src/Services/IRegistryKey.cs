namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    /// <summary>
    /// Writable registry key, shaped like Microsoft.Win32.RegistryKey.
    /// </summary>
    public interface IRegistryKey : IReadOnlyRegistryKey
    {
        #region Methods

        new IRegistryKey OpenSubKey(string name);

        new IRegistryKey OpenSubKey(string name, bool writable);

        IRegistryKey CreateSubKey(string subkey);

        IRegistryKey CreateSubKey(string subkey, bool writable);

        void DeleteSubKey(string subkey);

        void DeleteSubKey(string subkey, bool throwOnMissingSubKey);

        void DeleteSubKeyTree(string subkey);

        void DeleteSubKeyTree(string subkey, bool throwOnMissingSubKey);

        void DeleteValue(string name);

        void DeleteValue(string name, bool throwOnMissingValue);

        void SetValue(string name, object value);

        /// <summary>
        /// Sets the value <paramref name="name"/> of the sub key at <paramref name="subPath"/>,
        /// creating the sub key when it is missing.
        /// </summary>
        void SetValue(string subPath, string name, object value);

        #endregion Methods
    }
}
