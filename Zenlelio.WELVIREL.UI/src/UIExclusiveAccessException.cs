/*
 * Exception for code that touches an object while another thread holds exclusive access to it. It
 * only builds a message from the object name plus either an optional description or both thread
 * ids.
 */
using System;

namespace Zenlelio.WELVIREL.UI
{
    public class UIExclusiveAccessException : Exception
    {
        /// <summary>
        /// A null or whitespace description gives the bare message; otherwise the description
        /// follows it after a space.
        /// </summary>
        public UIExclusiveAccessException([JetBrains.Annotations.NotNull] string objectName, [JetBrains.Annotations.CanBeNull] string description = null)
            : base(string.IsNullOrWhiteSpace(description) ? "Attempt to access " + objectName + " exclusively accessed by other thread."
                                                          : "Attempt to access " + objectName + " exclusively accessed by other thread. " + description)
        {
        }

        public UIExclusiveAccessException([JetBrains.Annotations.NotNull] string objectName, long accessorId, long ownerId)
            : base($"Attempt to access thread id={accessorId} {objectName} exclusively accessed by other thread id={ownerId}.")
        {
        }
    }
}
