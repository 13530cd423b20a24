using System;

namespace Zenlelio.WELVIREL.UI.Windows
{
    /// <summary>
    /// Service for remote control session.
    /// </summary>
    public interface IRemoteSessionService
    {
        /// <summary>
        /// Event handler when IsRemotelyControlled is changed.
        /// </summary>
        event EventHandler<bool> IsRemotelyControlledChanged;

        /// <summary>
        /// Event handler when IsInRemoteSession is changed.
        /// </summary>
        event EventHandler<bool> IsInRemoteSessionChanged;

        /// <summary>
        /// Gets a value indicating whether this process is remotely controlled.
        /// </summary>
        bool IsRemotelyControlled { get; }

        /// <summary>
        /// Gets a value indicating whether this process is controlled on TeamViewer.
        /// </summary>
        bool IsInRemoteSession { get; }
    }
}
