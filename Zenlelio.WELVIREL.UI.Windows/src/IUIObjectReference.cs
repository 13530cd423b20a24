using System;

namespace Zenlelio.WELVIREL.UI.Windows
{
    /// <summary>
    /// The UI ObjectReference interface.
    /// </summary>
    public interface IUIObjectReference : IDisposable
    {
        /// <summary>
        /// Gets the reference.
        /// </summary>
        /// <value>The reference.</value>
        object Reference { get; }
    }

    /// <summary>
    /// This adds a setter so that internal code can retarget the reference; public callers can only
    /// read it.
    /// </summary>
    internal interface IUIObjectReferenceInt : IUIObjectReference
    {
        /// <summary>
        /// Gets or sets the reference.
        /// </summary>
        /// <value>The reference.</value>
        new object Reference { get; set; }
    }
}
