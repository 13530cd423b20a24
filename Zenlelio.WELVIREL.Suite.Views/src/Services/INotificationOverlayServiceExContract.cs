using System.Windows;
using Zenlelio.WELVIREL.Suite.Common.Services;

namespace Zenlelio.WELVIREL.Suite.Views.Services
{
    /// <summary>
    /// Overlay service that must be attached to a window before it can show notifications over it.
    /// </summary>
    public interface INotificationOverlayServiceExContract : INotificationOverlayServiceContract
    {
        #region Methods

        /// <summary>
        /// Initializes a service instance as an overlay to a certain window.
        /// </summary>
        /// <param name="owner">window to overlay.</param>
        void InitializeOverlay(Window owner);

        #endregion
    }
}
