using System;

namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    /// <summary>
    /// Read-only view of a registry key, shaped like Microsoft.Win32.RegistryKey.
    /// </summary>
    public interface IReadOnlyRegistryKey : IDisposable
    {
        #region Properties

        /// <summary>
        /// Full name of the key, starting with its root (e.g. HKEY_CURRENT_USER\SOFTWARE).
        /// </summary>
        string Name { get; }

        #endregion Properties
        #region Methods

        object GetValue(string name);

        object GetValue(string name, object defaultValue);

        /// <summary>
        /// Reads a value of the sub key at <paramref name="subPath"/>; returns defaultValue when the
        /// sub key or value is missing.
        /// </summary>
        object GetValue(string subPath, string name, object defaultValue = null);

        string[] GetSubKeyNames();

        string[] GetValueNames();

        /// <summary>
        /// Returns null when the sub key does not exist.
        /// </summary>
        IReadOnlyRegistryKey OpenSubKey(string name);

        IReadOnlyRegistryKey OpenSubKey(string name, bool writable);

        #endregion Methods
    }
}
