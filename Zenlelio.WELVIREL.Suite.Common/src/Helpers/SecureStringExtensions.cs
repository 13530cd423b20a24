using System.Runtime.InteropServices;
using System.Security;

namespace Zenlelio.WELVIREL.Suite.Common.Helpers
{
    /// <summary>
    /// Conversion of plain text to a <see cref="SecureString"/>.
    /// </summary>
    public static class SecureStringExtensions
    {
        /// <summary>
        /// Copies the text into a new read-only <see cref="SecureString"/>; null gives an empty one.
        /// </summary>
        public static SecureString ToSecureString(this string value)
        {
            SecureString secureString = new();
            foreach (char c in value ?? string.Empty)
            {
                secureString.AppendChar(c);
            }

            secureString.MakeReadOnly();
            return secureString;
        }

        /// <summary>
        /// Hands the plain text to <paramref name="func"/> and clears the unmanaged copy afterwards.
        /// </summary>
        public static TResult Use<TResult>(this SecureString secureString, Func<string, TResult> func)
        {
            IntPtr unmanagedCopy = Marshal.SecureStringToGlobalAllocUnicode(secureString);
            try
            {
                return func(Marshal.PtrToStringUni(unmanagedCopy));
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(unmanagedCopy);
            }
        }

        /// <summary>
        /// Hands the plain text to <paramref name="action"/> and clears the unmanaged copy afterwards.
        /// </summary>
        public static void Use(this SecureString secureString, Action<string> action)
        {
            secureString.Use<object>(text =>
            {
                action(text);
                return null;
            });
        }
    }
}
