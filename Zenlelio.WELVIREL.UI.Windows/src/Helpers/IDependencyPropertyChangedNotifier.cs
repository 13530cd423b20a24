using System;
using System.Windows;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Used to determine a value and it's changes, that is bound to a dependency property
    /// </summary>
    internal interface IDependencyPropertyChangedNotifier : IDisposable
    {
        /// <summary>
        /// Gets or sets the value of this instance
        /// </summary>
        object Value {get;set;}

        /// <summary>
        /// Gets a value that indicates whether the value was bound and synchronization was successful.
        /// </summary>
        bool HasValue {get;}

        /// <summary>
        /// An event that occurrs if the bound value has changed.
        /// </summary>
        event EventHandler ValueChanged;
    }
}
