/*
 * Wraps one RegistryKey behind IReadOnlyRegistryKey so that reads never throw. Each call runs
 * inside try/catch, logs the exception with the key's name and falls back to the caller's default,
 * an empty array or null. OpenSubKey wraps the child key in a new adapter that shares the same
 * logger factory, so a tree of adapters can be walked from one root. Each adapter owns the key it
 * wraps and releases it in Dispose.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Win32;

namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    /// <summary>
    /// Read-only adapter over a <see cref="RegistryKey"/>. Failed reads are logged and give the
    /// default value, an empty name list or a null key instead of throwing.
    /// </summary>
    public class ReadOnlyRegistryKeyAdapter : IReadOnlyRegistryKey
    {
        /// <summary>
        /// May be null. Name then gives null, and every other member hits a NullReferenceException
        /// inside its try block, which is logged and turned into the fallback result.
        /// </summary>
        protected readonly RegistryKey _Key;
        /// <summary>
        /// Kept only so that OpenSubKey can hand child adapters the same factory.
        /// </summary>
        private readonly ILoggerFactory _LoggerFactory;
        private readonly ILogger<ReadOnlyRegistryKeyAdapter> _Logger;

        public ReadOnlyRegistryKeyAdapter(RegistryKey key, ILoggerFactory loggerFactory)
        {
            _Key = key;
            _LoggerFactory = loggerFactory;
            _Logger = new Logger<ReadOnlyRegistryKeyAdapter>(loggerFactory);
        }

        /// <inheritdoc />
        public string Name => _Key?.Name;

        /// <inheritdoc />
        public object GetValue(string name) => GetValue(name, (object)null);

        /// <inheritdoc />
        public object GetValue(string name, object defaultValue)
        {
            try
            {
                // RegistryKey.GetValue already returns defaultValue for a missing value, so the
                // catch only covers failures such as denied access or a disposed key.
                return _Key.GetValue(name, defaultValue);
            }
            catch (Exception ex)
            {
                _Logger.LogError(ex, "Failed to get registry value {name} at registry key {key}", name, _Key?.Name);
                return defaultValue;
            }
        }

        /// <inheritdoc />
        public object GetValue(string subPath, string name, object defaultValue = null)
        {
            try
            {
                // A null or empty sub path reads from this key itself. ReadOnlyRegistryService
                // passes an empty path when the key name holds only a root name.
                if (string.IsNullOrEmpty(subPath))
                {
                    return _Key.GetValue(name, defaultValue);
                }

                using RegistryKey subKey = _Key.OpenSubKey(subPath);
                // A missing sub key comes back as null and yields the default. The using
                // declaration above releases the temporary key after the read.
                return subKey != null ? subKey.GetValue(name, defaultValue) : defaultValue;
            }
            catch (Exception ex)
            {
                _Logger.LogError(ex, "Failed to get registry value {name} at sub path {subPath} of registry key {key}", name, subPath, _Key?.Name);
                return defaultValue;
            }
        }

        /// <inheritdoc />
        public string[] GetSubKeyNames()
        {
            try
            {
                return _Key.GetSubKeyNames();
            }
            catch (Exception ex)
            {
                _Logger.LogError(ex, "Failed to get sub key names of registry key {key}", _Key?.Name);
                return [];
            }
        }

        /// <inheritdoc />
        public string[] GetValueNames()
        {
            try
            {
                return _Key.GetValueNames();
            }
            catch (Exception ex)
            {
                _Logger.LogError(ex, "Failed to get value names of registry key {key}", _Key?.Name);
                return [];
            }
        }

        /// <inheritdoc />
        public virtual IReadOnlyRegistryKey OpenSubKey(string name)
        {
            try
            {
                RegistryKey key = _Key.OpenSubKey(name);
                // The child adapter takes ownership of the opened key, so the caller must dispose
                // it. A missing sub key gives null rather than an empty adapter.
                return key != null ? new ReadOnlyRegistryKeyAdapter(key, _LoggerFactory) : null;
            }
            catch (Exception ex)
            {
                _Logger.LogError(ex, "Failed to open sub key with name {name} at registry key {key}", name, _Key?.Name);
                return null;
            }
        }

        /// <inheritdoc />
        public virtual IReadOnlyRegistryKey OpenSubKey(string name, bool writable)
        {
            try
            {
                // The writable flag only sets how the underlying key is opened; the result is
                // still exposed through the read-only interface. Both overloads are virtual so a
                // derived adapter can return its own key type.
                RegistryKey key = _Key.OpenSubKey(name, writable);
                return key != null ? new ReadOnlyRegistryKeyAdapter(key, _LoggerFactory) : null;
            }
            catch (Exception ex)
            {
                _Logger.LogError(ex, "Failed to open writable ({writable}) sub key with name {name} at registry key {key}", writable, name, _Key?.Name);
                return null;
            }
        }

        public void Dispose()
        {
            // The null check lets an adapter built over a null key be disposed without error.
            _Key?.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
