/*
 * Contract with two parameterless calls that hide or show a notification overlay.
 */
namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    public interface INotificationOverlayServiceContract
    {
        #region Methods

        void HideOverlay();

        void ShowOverlay();

        #endregion Methods
    }
}
