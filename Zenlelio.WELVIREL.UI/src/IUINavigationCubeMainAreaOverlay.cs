using System.ComponentModel;
using System.Numerics;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using Zenlelio.WELVIREL.UI.Enumerations;

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// Overlay showing a navigation cube that follows the camera.
    /// </summary>
    public interface IUINavigationCubeMainAreaOverlay : IUIMainAreaOverlay, INotifyPropertyChanged
    {
        // View orientation of camera.
        Quaternion Rotation
        {
            get;
            set;
        }

        /// <summary>
        /// Set-only target orientation for a pending turn; null means no turn is pending.
        /// </summary>
        Quaternion? RotationChangingTo
        {
            set;
        }

        // View direction vector of camera.
        Vector3 LookDirection
        {
            get;
        }

        // "Up" direction vector of camera.
        Vector3 UpDirection
        {
            get;
        }

        /// <summary>
        /// True when rendering for print.
        /// </summary>
        bool IsInPrintMode
        {
            get;
        }

        EUIMainAreaNavigationCubePosition Position
        {
            get;
        }

    } // interface IUINavigationCubeMainAreaOverlay

} // namespace Zenlelio.WELVIREL.UI
